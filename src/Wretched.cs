/*
 * Enemy that stands still until _OnLightEntered receives an Area2D whose parent is a GameCamera,
 * then chases the player and kills them on contact. _OnLightEntered sets a flag that nothing here
 * clears, and on every physics frame CheckIfLitUp turns that flag into the Moving state. While
 * Moving, it heads straight at Player.Instance and picks a facing animation from its velocity.
 * Kill stops all processing through IsAlive, emits Killed and frees the node.
 */
using Godot;

public partial class Wretched : CharacterBody2D
{
	[Signal]
	public delegate void KilledEventHandler();

	public enum State
	{
		Waiting,
		Moving,
		Attack
	}

	public State CurrentState
	{
		get
		{
			return _state;
		}
		private set
		{
			_state = value;
			_timeSinceState = 0;
			
			switch(_state)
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

	public enum SideFace
	{
		Left,
		Up,
		Right,
		Down
	}

	[Export]
	public SideFace Facing = SideFace.Down;
	
	[Export] // Value in pixels. Not Godot units.
	public float MovingSpeed = 32;

	[Export]
	public bool IsAlive = true;

	private State _state = State.Waiting;
	private float _timeSinceState = 0; //Elapsed since last state transition.
	private AnimatedSprite2D _sprite;
	private bool _isActivated;

	public override void _Ready()
	{
		 _sprite = (AnimatedSprite2D)FindChild("AnimatedSprite2D", recursive: true);

		 CurrentState = State.Waiting;

		// SideFace enum matches up with the sprite names.
		var animationName = "NonActivatedSide";
		// Right has no case, so it keeps NonActivatedSide unflipped, while Left reuses that
		// animation mirrored.
		switch(Facing)
		{
			case SideFace.Left:
				_sprite.FlipH = true;
				break;
			case SideFace.Up:
				animationName = "NonActivatedUp";
				break;
			case SideFace.Down:
				animationName = "NonActivatedDown";
				break;
		}

		_sprite.Play(name: animationName); // Run for a single frame then stop so we see the first frame.
		_sprite.Stop();
	}
	
	public override void _Process(double delta)
	{
	}

	public override void _PhysicsProcess(double delta)
	{
		if(IsAlive == false)
		{
			return;
		}

		_timeSinceState += (float)delta;

		switch(_state)
		{
			case State.Waiting:
				break;
			case State.Moving:

				var direction = (Player.Instance.Position - Position).Normalized();
				Velocity = direction * MovingSpeed;

				var animationName = "ActivatedSide";
				// The vertical sign picks Down or Up, then Side overrides whenever horizontal
				// speed is at least vertical; for example, velocity (20, -25) gives ActivatedUp,
				// while (30, 10) gives ActivatedSide.
				if(Velocity.Y > 0.001f)
				{
					animationName = "ActivatedDown";
				}
				else if(Velocity.Y < 0.001f)
				{
					animationName = "ActivatedUp";
				}

				if(Mathf.Abs(Velocity.X) >= Mathf.Abs(Velocity.Y))
				{
					animationName = "ActivatedSide";
				}

				_sprite.FlipH = Velocity.X < 0.001f && animationName == "ActivatedSide";
				_sprite.Play(name: animationName);

				MoveAndSlide();

				break;
			case State.Attack:
				
				break;

		}

		CheckIfLitUp();
	}

	private void _OnLightEntered(Area2D area)
	{
		var gameCamera = area.GetParentOrNull<GameCamera>();
		if(gameCamera == null)
		{
			return;
		}

		_isActivated = true;
	}

	private void _OnPlayerCollision(Node2D body)
	{
		var player = body as Player;
		if(player == null)
		{
			return;
		}

		if(CurrentState == State.Waiting)
		{
			return;
		}

		player.Kill(this);
	}

	private void CheckIfLitUp()
	{
		if(_isActivated == false)
		{
			// This runs every frame while not activated, so _timeSinceState keeps resetting to
			// zero.
			CurrentState = State.Waiting;
			return;
		}

		// Returning here avoids re-assigning Moving each frame, which would reset _timeSinceState.
		if(_state == State.Moving || _state == State.Attack)
		{
			return;
		}

		CurrentState = State.Moving;
	}
	
	public void Kill(Node2D killer)
	{
		// Repeated calls are ignored, so this method emits Killed at most once.
		if(IsAlive == false)
		{
			return;
		}

		GD.Print($"{Name} was killed by {killer.Name}");
		IsAlive = false;
		EmitSignal(SignalName.Killed);
		QueueFree();
	}

}
