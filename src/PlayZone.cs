/*
 * Builds a rectangular zone from two corner markers, fits a collision area to it on ready, and
 * signals when a Player enters or leaves.
 */
using Godot;

public partial class PlayZone : Node2D {
	[Signal]
	public delegate void ZoneEnteredEventHandler(PlayZone sender);
	[Signal]
	public delegate void ZoneLeftEventHandler(PlayZone sender);

	[Export] public Node2D TopLeftCorner;
	[Export] public Node2D BottomRightCorner;

	[Export] public Node2D PlayerSpawnPoint;

	public Rect2I Bounds = new Rect2I(0, 0, 0, 0);

	private Area2D _area2D;
	private CollisionShape2D _collisionShape2D;

	public override void _Ready() {
		_area2D = (Area2D)FindChild("Area2D");
		_collisionShape2D = (CollisionShape2D)FindChild("CollisionShape2D");

		// Bounds truncates to int, so corners (10.7,0) and (50,20) give X 10 and width 39.
		var size = BottomRightCorner.Position - TopLeftCorner.Position;
		Bounds = new Rect2I((int)TopLeftCorner.Position.X, (int)TopLeftCorner.Position.Y, (int)size.X, (int)size.Y);

		// A RectangleShape2D is centred on its node, so the area is placed midway between the
		// corners.
		var mid = (BottomRightCorner.Position + TopLeftCorner.Position) / 2;
		_area2D.Position = mid;
		_collisionShape2D.Shape = new RectangleShape2D {
			Size = size
		};
	}

	/// <summary>
	/// Bodies other than Player are ignored, so only the player raises these signals.
	/// </summary>
	private void BodyEntered(Node2D body) {
		if (body is not Player)
			return;
		EmitSignal(SignalName.ZoneEntered, this);
	}

	private void BodyExited(Node2D body) {
		if (body is not Player)
			return;
		EmitSignal(SignalName.ZoneLeft, this);
	}
}
