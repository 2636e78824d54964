/*
 * Counts the bodies on the plate, emitting ButtonPressed when the first arrives and
 * ButtonUnpressed when the last leaves, while each physics frame picks the sprite animation from
 * the pressed flag.
 */
using Godot;

public partial class PressurePlate : Area2D
{
	[Signal]
	public delegate void ButtonPressedEventHandler();

	[Signal]
	public delegate void ButtonUnpressedEventHandler();

	private bool _pressed;

	private int _onButton;

	private AnimatedSprite2D _sprite;

	public override void _Ready()
	{
		_sprite = FindChild("AnimatedSprite2D", recursive: true, owned: true) as AnimatedSprite2D;
	}

	public override void _Process(double delta)
	{
	}

	public override void _PhysicsProcess(double delta)
	{
		if (_pressed)
		{
			_sprite.Play("pressed");
		}
		else
		{
			_sprite.Play("default");
		}
	}

	private void _onPressed(Node2D body)
	{
		// Checked before incrementing, so only a body arriving at count 0 emits the signal.
		if (_onButton <= 0)
		{
			EmitSignal(SignalName.ButtonPressed);
		}
		_onButton++;
		_pressed = true;
	}

	private void _onUnpressed(Node2D body)
	{
		_onButton--;
		if (_onButton <= 0)
		{
			_pressed = false;
			EmitSignal(SignalName.ButtonUnpressed);
		}
	}
}
