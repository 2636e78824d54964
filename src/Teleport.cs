/*
 * Moves a Player that enters the area to the global position of To and emits TeleportTriggered,
 * ignoring other bodies.
 */
using Godot;

public partial class Teleport : Area2D
{
	[Signal]
	public delegate void TeleportTriggeredEventHandler();

	[Export]
	public Node2D To;

	private void OnPlayerEntered(Node2D body)
	{
		if (body is Player player)
		{
			player.GlobalPosition = To.GlobalPosition;
			EmitSignal(SignalName.TeleportTriggered);
		}
	}
}
