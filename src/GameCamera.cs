/*
 * Follows the player with a dead zone. If the player leaves the CameraBounds box, the camera moves
 * by the overshoot at once; otherwise it eases toward the player once the offset passes the follow
 * bounds. The flashlight point moves with the camera, and mouse motion resets it in world space.
 */
using Godot;

public partial class GameCamera : Camera2D
{
	[Export] public Player Player;
	[Export] public Vector2 CameraBounds = new Vector2(40, 30);
	[Export] public Vector2 CameraFollowBounds = new Vector2(20, 10);
	[Export] public float Speed = 0.5f;

	public Vector2 FlashlightPosition;

	public override void _PhysicsProcess(double delta)
	{
		var velocity = Vector2.Zero;
		var diff = Player.Position - Position;
		var halfBounds = CameraBounds / 2.0f;
		var halfFollowBounds = CameraFollowBounds / 2.0f;
		var clamped = diff.Clamp(-halfBounds, halfBounds);

		// Overshoot beyond the box: with a bound of 40 (half 20) and an offset of 25, the camera
		// moves 5.
		velocity = diff - clamped;

		if (velocity.IsZeroApprox())
		{
			var velocityX = 0.0f;
			var velocityY = 0.0f;
			if (Mathf.Abs(diff.X) >= halfFollowBounds.X)
				velocityX = diff.X * Speed * (float)delta;
			if (Mathf.Abs(diff.Y) > halfFollowBounds.Y)
				velocityY = diff.Y * Speed * (float)delta;
			velocity = new Vector2(velocityX, velocityY);
		}

		Position += velocity;
		// Keeps the flashlight at the same screen spot while the mouse is still.
		FlashlightPosition += velocity;
	}

	public override void _Input(InputEvent @event)
	{
		base._Input(@event);
		if (@event is InputEventMouseMotion me)
			FlashlightPosition = me.Position - Constants.HalfScreenSize + Position;
	}
}
