/*
 * A Godot 2D enemy that stays paused until an area parented to a GameCamera overlaps it, then
 * walks toward a chosen body in sight and kills any Wretched or Player touching it. Signal
 * callbacks keep a list of bodies in sight, a list of bodies near by and a lit-up flag. Each
 * physics tick reads these to pick a target, steer toward it and choose the walk animation.
 * CheckIfLitUp runs at the end of the tick and sets whether the next tick waits or moves. Kill
 * emits Killed and puts the armor back where it stood when it became ready.
 */
using Godot;
using Godot.Collections;
using System.Collections.Generic;

public partial class LivingArmor : CharacterBody2D
{
    [Signal]
    public delegate void KilledEventHandler();

    public enum State
    {
        Waiting,
        Moving,
        Attack
    }

    public enum SideFace
    {
        Left,
        Up,
        Right,
        Down
    }

    [Export]
    public SideFace Facing = SideFace.Down;

    [Export]
    public float MovingSpeed = 16f;

    /// <summary>
    /// Every assignment through the setter resets _timeSinceState to zero; the switch branches add
    /// nothing else.
    /// </summary>
    public State CurrentState
    {
        get => _state;
        private set
        {
            _state = value;
            _timeSinceState = 0f;
            switch (_state)
            {
                case State.Waiting:
                    break;
                case State.Moving:
                    break;
                case State.Attack:
                    break;
            }
        }
    }

    private State _state;
    private float _timeSinceState;
    private AnimatedSprite2D _sprite;
    private bool _isLitUp;
    private Node2D _target;
    private Vector2 _respawnPosition;
    /// <summary>
    /// Holds only Wretched, Player or Boss bodies, added by _OnBodyEntered; these are
    /// SearchTarget's candidates.
    /// </summary>
    private readonly List<Node2D> _bodiesInSight = new();
    /// <summary>
    /// Filled without any type check, but only Wretched and Player entries are killed.
    /// </summary>
    private readonly List<Node2D> _bodiesNearBy = new();


    public override void _Ready()
    {
        _sprite = (AnimatedSprite2D)FindChild("AnimatedSprite2D");
        // Captured before any movement so Kill can return the armor here.
        _respawnPosition = Position;
        CurrentState = State.Waiting;
        var animation = "side_walk";
        // Left mirrors side_walk and Right uses it unmirrored; Play then Stop leaves the sprite
        // still on that animation.
        switch (Facing)
        {
            case SideFace.Left:
                _sprite.FlipH = true;
                break;
            case SideFace.Up:
                animation = "up_walk";
                break;
            case SideFace.Down:
                animation = "down_walk";
                break;
        }
        _sprite.Play(animation);
        _sprite.Stop();
    }

    public override void _Process(double delta)
    {
        
    }

    public override void _PhysicsProcess(double delta)
    {
        _timeSinceState += (float)delta;

        switch (_state)
        {
            case State.Waiting:
                _sprite.Pause();
                break;
            case State.Moving:
                // This runs every Moving tick, so a body stays exposed to Kill for as long as it
                // overlaps.
                foreach (var n in _bodiesNearBy)
                {
                    switch (n)
                    {
                        case Wretched wretched:
                            wretched.Kill(this);
                            break;
                        case Player player:
                            player.Kill(this);
                            break;
                    }
                }

                SearchTarget();
                // A dead target is also removed from sight so SearchTarget cannot pick it again on
                // a later tick.
                switch (_target)
                {
                    case Player player:
                        if (!player.Alive)
                        {
                            _bodiesInSight.Remove(_target);
                            _target = null;
                        }

                        break;
                    case Wretched wretched:
                        if (!wretched.IsAlive)
                        {
                            _bodiesInSight.Remove(_target);
                            _target = null;
                        }

                        break;
                }

                if (_target == null)
                {
                    // Setting the field skips the setter, so the timer is not reset, and the
                    // return skips CheckIfLitUp for this tick.
                    _state = State.Waiting;
                    return;
                }
                // Normalizing keeps speed at MovingSpeed at any distance: an offset of (30, 40)
                // gives (0.6, 0.8) * 16 = (9.6, 12.8), so down_walk is kept because |X| < |Y|.
                var direction = (_target.Position - Position).Normalized();
                Velocity = direction * MovingSpeed;
                var animation = "side_walk";
                if (Velocity.Y > 0.001f)
                {
                    animation = "down_walk";
                }
                else if (Velocity.Y < 0.001f)
                {
                    animation = "up_walk";
                }

                // Horizontal wins ties: a velocity of (-12, 12) gives side_walk, mirrored because
                // X is negative.
                if (Mathf.Abs(Velocity.X) >= Mathf.Abs(Velocity.Y))
                {
                    animation = "side_walk";
                }
                _sprite.FlipH = Velocity.X < 0.001f && animation == "side_walk";
                _sprite.Play(animation);
                MoveAndSlide();
                break;
            case State.Attack:
                break;
        }

        CheckIfLitUp();
    }


    /// <summary>
    /// The previous target is kept unless replaced, and priority runs Boss, then the nearest
    /// Wretched, then Player. A Boss always takes over. shortestDistance of -1 means no Wretched
    /// has been seen yet in this pass, so the first Wretched replaces even an older, farther
    /// Wretched target.
    /// </summary>
    private void SearchTarget()
    {
        var shortestDistance = -1f;

        foreach (var node in _bodiesInSight)
        {
            var distance = (node.Position - Position).Length();
            switch (node)
            {
                case Boss:
                    _target = node;
                    break;
                case Wretched:
                {
                    if (_target is Boss || (shortestDistance >= 0.0f && shortestDistance <= distance)) continue;
                    shortestDistance = distance;
                    _target = node;
                }
                    break;
                case Player:
                {
                    if (_target is not Wretched && _target is not Boss)
                        _target = node;
                }
                    break;
            }
        }
    }

    private void _OnLightEntered(Area2D area)
    {
        // Only an area whose parent is a GameCamera counts as light.
        if (area.GetParentOrNull<GameCamera>() == null) return;
        _isLitUp = true;
    }

    private void _OnPlayerCollision(Node2D body)
    {
        _bodiesNearBy.Add(body);
    }

    private void _OnLightExited(Area2D area)
    {
        if (area.GetParentOrNull<GameCamera>() == null) return;
        _isLitUp = false;
    }

    private void _OnPlayerCollisionExited(Node2D body)
    {
        _bodiesNearBy.Remove(body);
    }
    /// <summary>
    /// While unlit the state is forced to Waiting every tick; once lit, only Waiting changes to
    /// Moving.
    /// </summary>
    private void CheckIfLitUp()
    {
        if (!_isLitUp)
        {
            CurrentState = State.Waiting;
            return;
        }

        switch (CurrentState)
        {
            case State.Moving:
            case State.Attack:
                break;
            default:
                CurrentState = State.Moving;
                break;
        }
    }

    private void _OnBodyEntered(Node2D body)
    {
        if (body is not Wretched && body is not Player && body is not Boss) return;
        GD.Print($"{body.Name} Entered");
        _bodiesInSight.Add(body);
    }


    private void _OnBodyExited(Node2D body)
    {
        if (body is not Wretched && body is not Player && body is not Boss) return;
        // Dropping the target as it leaves sight stops the chase unless another body is chosen.
        if (body == _target)
        {
            _target = null;
        }

        _bodiesInSight.Remove(body);
    }
    /// <summary>
    /// Only the position is reset here; state, target and both lists remain as they were.
    /// </summary>
    public void Kill(Node2D killer)
    {
        GD.Print($"{Name} was killed by {killer.Name}");
        EmitSignal(SignalName.Killed);
        Position = _respawnPosition;
    }

}
