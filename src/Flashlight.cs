/*
 * Each physics frame, places a light circle at the camera's flashlight point and a smaller circle
 * on the player, converting world positions to screen positions by subtracting the camera position
 * and adding half the screen size. A triangle from the player to the circle's two tangent points
 * forms the beam, and each visual shape is copied into a collision shape. Energy grows by a fixed
 * amount per charge press, allowed once per second, and drains steadily. It sets the light's
 * brightness through a curve, turns the colliders off when low, and raises the Charged and
 * EnergyOut signals.
 */
using Godot;
using System;

public partial class Flashlight : Node
{
	[Export] public Player Player;
	[Export] public GameCamera Camera;
	[Export] public Node2D Circle;
	[Export] public Node2D PlayerCircle;
	[Export] public Polygon2D Polygon;
	[Export] public CollisionShape2D CollisionCircle;
	[Export] public CollisionShape2D CollisionPlayerCircle;
	[Export] public CollisionPolygon2D CollisionPolygon;
	[Export] public CanvasGroup FlashlightGroup;
	[Export] public Curve BrightnessCurve;
	[Export] public AudioStreamPlayer CrankSoundPlayer;

	private float FlashlightRadius = Constants.MaxFlashlightRadius;
	private float FlashlightEnergy = 0.0f;
	private float FlashlightChargeTimeout = 1.0f;
	private bool _isDischarged = true;

	[Signal]
	public delegate void EnergyOutEventHandler();

	[Signal]
	public delegate void ChargedEventHandler();

	public override void _Ready()
	{
		base._Ready();
		// _PhysicsProcess casts both shapes to CircleShape2D without checking, so a wrong shape
		// stops the game here instead of failing later with a null cast.
		if (!(CollisionCircle.Shape is CircleShape2D))
			throw new Exception("Invalid collision shape on the circle");
		if (!(CollisionPlayerCircle.Shape is CircleShape2D))
			throw new Exception("Invalid collision shape on the player circle");
	}

	// Called every physics frame. 'delta' is the elapsed time since the previous frame.
	public override void _PhysicsProcess(double delta)
	{
		// Setup
		var playerLocalPosition = Player.Position - Camera.Position;
		var flashlightLocalPosition = Camera.FlashlightPosition - Camera.Position;

		// Player circle

		var playerCirclePosition = playerLocalPosition + Constants.HalfScreenSize;
		PlayerCircle.Position = playerCirclePosition;
		CollisionPlayerCircle.Position = playerCirclePosition;


		// Circle

		var dis = Camera.FlashlightPosition.DistanceTo(Player.Position);
		// The radius is 8 at a distance of 16 or less, 20 at 56, and 32 from 96 on.
		FlashlightRadius = Mathf.Lerp(Constants.MinFlashlightRadius, Constants.MaxFlashlightRadius, Mathf.Clamp(dis - Constants.MinFlashlightDistance, 0.0f, 80.0f) / 80.0f);
		var circlePosition = flashlightLocalPosition + Constants.HalfScreenSize;
		// A scale of 1 matches the maximum radius, so a smaller radius shrinks the circle visual
		// in proportion.
		var targetScale = FlashlightRadius / Constants.MaxFlashlightRadius;
		Circle.Position = circlePosition;
		Circle.Scale = new Vector2(targetScale, targetScale);
		CollisionCircle.Position = circlePosition;
		(CollisionCircle.Shape as CircleShape2D).Radius = FlashlightRadius;

		// Polygon
		if (dis <= FlashlightRadius)
			Polygon.Visible = false;
		else
		{
			Polygon.Visible = true;

			// Tangent length by Pythagoras: a distance of 50 and a radius of 30 give 40.
			var l = Mathf.Sqrt(dis * dis - FlashlightRadius * FlashlightRadius);

			var diff = Camera.FlashlightPosition - Player.Position;
			var angle = diff.Angle();
			// Half-angle of the beam. For 30/50 this is about 0.64 rad, so the two edges lie at
			// the direction ±0.64.
			var subAngle = Mathf.Asin(FlashlightRadius / dis);

			var eulerAngle1 = angle + subAngle;
			var vec1 = l * new Vector2(Mathf.Cos(eulerAngle1), Mathf.Sin(eulerAngle1));
			var eulerAngle2 = angle - subAngle;
			var vec2 = l * new Vector2(Mathf.Cos(eulerAngle2), Mathf.Sin(eulerAngle2));

			var polygon = new Vector2[] { playerCirclePosition, playerCirclePosition + vec1, playerCirclePosition + vec2 };
			Polygon.Polygon = polygon;
			CollisionPolygon.Polygon = polygon;
		}

		// The timer counts down to 0 and a press only counts at 0, then resets to 1, so charges
		// come at most once a second.
		FlashlightChargeTimeout = Mathf.Clamp(FlashlightChargeTimeout - (float)delta, 0.0f, 1.0f);
		if (Input.IsActionJustPressed("flashlight_charge") && FlashlightChargeTimeout <= 0.0f)
		{
			EmitSignal(SignalName.Charged);
			_isDischarged = false;
			FlashlightChargeTimeout = 1.0f;
			// The energy clamp below runs after this addition, so any charge above the maximum is
			// cut off in the same frame.
			FlashlightEnergy += Constants.FlashlightEnergyPerCharge;

			var randomNumberGenerator = new RandomNumberGenerator();
			CrankSoundPlayer.PitchScale = randomNumberGenerator.RandfRange(1.0f, 1.15f);
			CrankSoundPlayer.Play();
		}

		// Update energy
		FlashlightEnergy = Mathf.Clamp(FlashlightEnergy - (float)delta * Constants.FlashlightDischargeModifier, 0.0f, Constants.MaxFlashlightEnergy);

		// Brightness
		FlashlightGroup.Modulate = new Color(BrightnessCurve.Sample(FlashlightEnergy / Constants.MaxFlashlightEnergy), 1.0f, 1.0f, 1.0f);

		// 0s out the collider if there's low or no light
		CollisionCircle.Disabled = CollisionPlayerCircle.Disabled = CollisionPolygon.Disabled = FlashlightEnergy < 10.0f;

		// Send signals
		if (!_isDischarged && FlashlightEnergy < 5.0f)
		{
			// _isDischarged makes EnergyOut fire only once per discharge, until the next charge
			// arms it again; colliders switch off earlier, below 10.
			EmitSignal(SignalName.EnergyOut);
			_isDischarged = true;
		}
	}
}
