/*
 * Scrolls the background by Speed pixels per second, scaled by frame delta.
 */
using Godot;

public partial class MovingParallaxBackground : ParallaxBackground
{
	[Export]
	public Vector2 Speed;
	
	public override void _Process(double delta)
	{
		ScrollOffset += Speed * (float) delta;
	}
}
