/*
 * Drives an eye enemy through a state machine: it stays hidden until a Player activates it, then
 * opens, follows the player with its pupil, closes and jumps toward the player. Setting
 * CurrentState resets the state timer and runs that state's entry action. _PhysicsProcess makes
 * the timed changes, and AnimationEnded moves on from the opening and closing animations. Each
 * physics frame, flags set by the area handlers are checked: a player inside while Opening or
 * Looking is killed, and light during Looking or PreparingToTeleport sends the eye to LitUp.
 */
using Godot;

public partial class Watcher : Node2D
{
	public enum State
	{
		Waiting,
		Opening,
		Looking,
		PreparingToTeleport,
		Teleporting,
		LitUp
	}

	private Player _player;
	private AnimatedSprite2D _sprite;
	private Sprite2D _dotSprite;
	private Vector2 _dotSpriteInitialPos;
	private State _state;
	private float _timeSinceState;
	private bool _isPlayerInside;
	private bool _isLitUp;
	[Export]
	public float EyeDotSpeed = 2.0f;
	[Export]
	public Vector2 EyeDotDistance = new(4.0f, 3.0f);
	[Export]
	public float EyeTeleportDistance = 48.0f;

	public State CurrentState
	{
		get => _state;
		private set
		{
			// Every assignment restarts the timer and reruns the entry action, even if the state
			// is unchanged.
			_state = value;
			_timeSinceState = 0f;
			GD.Print($"watcher: new state is {_state}");
			switch (_state)
			{
				case State.Waiting:
					HideEye();
					break;
				case State.Opening:
					_dotSprite.Position = _dotSpriteInitialPos;
					ShowEye();
					break;
				case State.Looking:
					break;
				case State.LitUp:
					// Clearing the flag means a light already on the eye must enter again before
					// it counts once the eye reopens.
					_isLitUp = false;
					((AudioStreamPlayer2D)FindChild("SighPlayer2D")).Play();

					var direction = (_player.Position - Position).Normalized();
					// The direction is zero when the player stands on the eye, so straight up
					// keeps the offset from collapsing.
					if (direction.IsZeroApprox())
					{
						direction = new(0f, -1f);
					}

					// The offset scales each axis separately: direction (1,0) with a half-screen
					// of (160,90) puts the eye 240 px right of the player.
					Position = _player.Position + direction * Constants.HalfScreenSize * 1.5f;

					HideEye();
					break;
				case State.PreparingToTeleport:
					_sprite.PlayBackwards("default");
					break;
				case State.Teleporting:
					HideEye();
					break;
			}
		}
	}

	public override void _Ready()
	{
		_sprite = (AnimatedSprite2D)FindChild("AnimatedSprite2D");
		_dotSprite = (Sprite2D)FindChild("Sprite2D");
		_dotSpriteInitialPos = _dotSprite.Position;

		CurrentState = State.Waiting;
	}


	public override void _PhysicsProcess(double delta)
	{
		_timeSinceState += (float)delta;

		switch (_state)
		{
			case State.Looking:
				var dir = (_player.Position - Position).Normalized();
				// The target is scaled per axis, so the pupil stays within 4 px horizontally and 3
				// px vertically by default; at speed 2 and 60 fps each frame closes about 3% of
				// the gap.
				_dotSprite.Position = _dotSprite.Position.Lerp(dir * EyeDotDistance, EyeDotSpeed * (float)delta);
				if (_timeSinceState > 5f)
				{
					CurrentState = State.PreparingToTeleport;
				}
				break;
			case State.Teleporting:
				if (_timeSinceState > 1f)
				{
					var teleportDist = _player.Position - Position;
					// The jump is clamped: a player 100 px away moves the eye 48 px toward them,
					// while a closer player is reached exactly.
					if (teleportDist.Length() > EyeTeleportDistance)
					{
						teleportDist = teleportDist.Normalized() * EyeTeleportDistance;
					}
					Position += teleportDist;
					CurrentState = State.Opening;
				}
				break;
			case State.LitUp:
				if (_timeSinceState > 2f)
				{
					CurrentState = State.Opening;
				}
				break;
		}

		CheckIfKilledPlayer();
		CheckIfLitUp();
	}

	private void AnimationEnded()
	{
		switch (CurrentState)
		{
			case State.Opening:
				CurrentState = State.Looking;
				break;
			case State.PreparingToTeleport:
				CurrentState = State.Teleporting;
				break;
			case State.LitUp:
				GD.Print("TODO: watcher: teleport");
				break;
		}
	}

	private void LightEntered(Area2D area)
	{
		if (area.GetParentOrNull<GameCamera>() == null)
			return;

		_isLitUp = true;

		GD.Print("watcher: light enter");
	}

	private void LightExited(Area2D area)
	{
		if (area.GetParentOrNull<GameCamera>() == null)
			return;

		_isLitUp = false;

		GD.Print("watcher: light exit");
	}

	private void PlayerEntered(Node2D body)
	{
		if (body is not Player)
			return;

		_isPlayerInside = true;
	}

	private void PlayerLeft(Node2D body)
	{
		if (body is not Player)
			return;

		_isPlayerInside = false;
	}

	private void PlayerActivated(Node2D body)
	{
		GD.Print("watcher: player activated1");
		// Activation counts only while Waiting, so later contacts do not restart the cycle.
		if (CurrentState != State.Waiting || body is not Player player)
			return;

		GD.Print("watcher: player activated");

		_player = player;
		CurrentState = State.Opening;
	}

	private void HideEye()
	{
		Modulate = new(1f, 1f, 1f, 0f);
		_sprite.Stop();
	}

	private void ShowEye()
	{
		Modulate = new(1f, 1f, 1f, 1f);
		_sprite.Play("default");
	}

	private void CheckIfKilledPlayer()
	{
		if (_player == null || !_isPlayerInside)
		{
			return;
		}

		// Only Opening and Looking fall through to the kill.
		switch (CurrentState)
		{
			case State.Waiting:
			case State.PreparingToTeleport:
			case State.Teleporting:
			case State.LitUp:
				return;
		}

		_player.Kill(this);
	}

	private void CheckIfLitUp()
	{
		if (!_isLitUp)
		{
			return;
		}

		switch (CurrentState)
		{
			case State.Waiting:
			case State.Opening:
			case State.Teleporting:
			case State.LitUp:
				return;
		}

		CurrentState = State.LitUp;
	}
}
