/*
 * Runs a claw enemy as a state machine. It waits until Enable, then walks toward the player. When
 * the player enters its area, it winds up for 0.5 s and strikes for 0.25 s. If the player is still
 * inside at the end, the player is killed, and the claw goes back to chasing.
 */
using Godot;

public partial class Claw : CharacterBody2D
{
    public enum State
    {
        Waiting,
        Moving,
        Prepare,
        Attack,
    }

    /// <summary>
    /// The default branch does nothing, so the claw stays still until Enable or the player entering
    /// sets a new state.
    /// </summary>
    private State _state = State.Waiting;
    
    [Export] public float MovingSpeed = 32;
    
    private float _stateTimeout;

    private bool _isPlayerNearBy;

    private AnimatedSprite2D _sprite;
    public override void _Ready()
    {
        _sprite = (AnimatedSprite2D)FindChild("AnimatedSprite2D", true);
    }
    
    public override void _Process(double delta)
    {

    }
    
    public override void _PhysicsProcess(double delta)
    {
        _stateTimeout -= (float)delta;
        switch (_state)
        {
            default:
                break;
            case State.Moving:
                
                var vel = (Player.Instance.Position - Position).Normalized();
                Velocity = vel * MovingSpeed;
                // Any X below 0.001 flips the sprite, including straight up or down movement where
                // X is 0.
                _sprite.FlipH = Velocity.X < 0.001;
                _sprite.Play("default");
                MoveAndSlide();
                break;
            case State.Prepare:
                _sprite.Play("prepare");
                if (_stateTimeout < 0)
                {
                    _state = State.Attack;
                    _stateTimeout = 0.25f;
                }
                break;
            case State.Attack:
                _sprite.Play("attack");

                // The strike only lands if the player is still inside when the 0.25 s runs out, so
                // leaving during the 0.75 s wind-up avoids it.
                if (_stateTimeout < 0)
                {
                    _state = State.Moving;
                    if (_isPlayerNearBy)
                    {
                        Player.Instance.Kill(this);
                    }
                }
                break;
        }
    }

    private void _OnEntered(Node2D body)
    {
        if (body is Player)
        {
            // Entering from any state, even Waiting or mid-strike, restarts the 0.5 s wind-up.
            _state = State.Prepare;
            _isPlayerNearBy = true;
            _stateTimeout = 0.5f;
        }
    }

    private void _OnExited(Node2D body)
    {
        if (body is Player)
        {
            _isPlayerNearBy = false;
        }
    }

    public void Enable(Node2D body)
    {
        GD.Print("Boss enabled");
        // Moving is set directly from any state, including partway through an attack.
        _state = State.Moving;
    }

}
