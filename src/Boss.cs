/*
 * Tracks the boss's hit points: each LivingArmor body passed to _OnAttack costs one point and puts
 * the boss in Injured for a short timeout. Each physics step plays the animation for the current
 * state. Once hit points reach zero, the step switches to Killed and emits Killed a single time.
 */
using Godot;

public partial class Boss : CharacterBody2D
{
    public enum State
    {
        Default,
        Injured,
        Killed
    }

    [Export] public int MaxHp = 6;
    [Signal] public delegate void KilledEventHandler();

    private AnimatedSprite2D _sprite;
    private State _state;
    private int _currentHp;
    /// <summary>
    /// This counts down every physics step in every state, and _OnAttack resets it, so Injured
    /// lasts about BossInjureTimeout seconds after the latest hit.
    /// </summary>
    private float _injureTimeout = Constants.BossInjureTimeout;

    public override void _Ready()
    {
        _sprite = (AnimatedSprite2D)FindChild("AnimatedSprite2D", true);
        _currentHp = MaxHp;
    }

    public override void _Process(double delta)
    {
    }

    public override void _PhysicsProcess(double delta)
    {
        _injureTimeout -= (float)delta;
        switch (_state)
        {
            case State.Default:
                _sprite.Play("default");
                break;
            case State.Injured:
                _sprite.Play("injured");
                if (_injureTimeout < 0)
                {
                    _state = State.Default;
                }

                break;
            case State.Killed:
                break;
        }

        // Setting Killed makes this emit only once.
        if (_state != State.Killed && _currentHp <= 0)
        {
            _state = State.Killed;
            EmitSignal(SignalName.Killed);
        }
    }

    private void _OnAttack(Node2D body)
    {
        // Hits are ignored after death, so hit points stop falling and no more armors are killed.
        if (_state == State.Killed)
        {
            return;
        }

        if (body is LivingArmor armor)
        {
            _currentHp -= 1;
            _state = State.Injured;
            _injureTimeout = Constants.BossInjureTimeout;
            armor.Kill(this);
            // With MaxHp 6, the sixth armor takes _currentHp to 0; the Killed signal waits for the
            // next physics step.
            if (_currentHp <= 0)
            {
                GD.Print($"{Name} was killed.");
            }
        }
    }
}
