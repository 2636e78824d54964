/*
 * Turns a BossDied call into the BossKilled signal for connected listeners.
 */
using Godot;

public partial class Level : Node2D
{
	[Signal]
	public delegate void BossKilledEventHandler();
	
	public void BossDied()
	{
		EmitSignal(SignalName.BossKilled);
	}
}
