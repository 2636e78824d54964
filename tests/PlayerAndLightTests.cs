/*
 * Checks movement, the flashlight's energy and light shapes, the camera and the menu background by
 * scripted play. Brightness reads the red channel of the flashlight group's modulate, and Radius
 * reads the circle collision shape, so the tests observe the light through what it draws and what
 * it collides with.
 */
using System;
using Godot;
using Xunit;

public class PlayerAndLightTests : GameTest
{
	private AnimatedSprite2D Sprite => Get<AnimatedSprite2D>("Player/AnimatedSprite2D");
	private AnimatedSprite2D Hint => Get<AnimatedSprite2D>("Player/AnimatedSprite2D2");
	private float Brightness => Get<CanvasGroup>("LightViewport/FlashlightGroup").Modulate.R;
	private CollisionShape2D LightCircle => Get<CollisionShape2D>("GameCamera/LightArea/CollisionCircle");
	private float Radius => ((CircleShape2D)LightCircle.Shape).Radius;

	[Fact]
	public void PlayerMovesWithTheActionsAndStopsOnRelease()
	{
		StartMain();
		Play("character_right 60");
		// 60 frames of movement in one direction cover 50 pixels.
		Assert.Equal(50, Player.Position.X, 0.01);
		Assert.Equal("sideways", Sprite.Animation.ToString());
		Assert.False(Sprite.FlipH);
		Play("character_left 6");
		Assert.True(Sprite.FlipH);
		Play("character_down 6");
		Assert.Equal("down", Sprite.Animation.ToString());
		var before = Player.Position;
		Play("character_up+character_right 60");
		// A diagonal press covers the same 50 pixels, so combined input is no faster.
		Assert.Equal(50, (Player.Position - before).Length(), 0.01);
		before = Player.Position;
		Play("wait 10");
		Assert.Equal(before, Player.Position);
	}

	[Fact]
	public void ACrankLightsTheFlashlightWhichDrainsAndGoesOutOnce()
	{
		StartMain();
		var energyOut = new SignalCount(Get<Flashlight>("Flashlight"), "EnergyOut");
		Play("wait 60", "flashlight_charge");
		// One crank gives 0.4 brightness, minus 1/600 for the one frame that has passed since.
		Assert.Equal(0.4f - 1 / 600f, Brightness, 0.001);
		Assert.True(Get<AudioStreamPlayer>("Flashlight/CrankSound").Playing);
		Play("wait 178");
		Assert.False(LightCircle.Disabled);
		Play("wait 2");
		// About 180 frames after the crank all the light's collision shapes switch off, while
		// EnergyOut follows some 31 frames later and shows the hint.
		Assert.True(LightCircle.Disabled);
		Assert.True(Get<CollisionShape2D>("GameCamera/LightArea/CollisionPlayerCircle").Disabled);
		Assert.True(Get<CollisionPolygon2D>("GameCamera/LightArea/CollisionPolygon").Disabled);
		Assert.Equal(0, energyOut.Count);
		Assert.False(Hint.Visible);
		Play("wait 31");
		Assert.Equal(1, energyOut.Count);
		Assert.True(Hint.Visible);
		Play("wait 60", "flashlight_charge");
		// Cranking again hides the hint without a second EnergyOut.
		Assert.Equal(1, energyOut.Count);
		Assert.False(Hint.Visible);
	}

	[Fact]
	public void ACrankCountsOnceASecond()
	{
		StartMain();
		Play("flashlight_charge");
		// A crank right after the scene opens adds nothing.
		Assert.Equal(0, Brightness);
		Play("wait 60", "flashlight_charge", "wait 30", "flashlight_charge");
		// Only the crank after the 60-frame wait counts, so 0.4 has drained over 32 frames; the
		// one 30 frames later is ignored, while the next, 29 frames on, adds another 0.4.
		Assert.Equal(0.4f - 32 / 600f, Brightness, 0.001);
		Play("wait 29", "flashlight_charge");
		Assert.Equal(0.8f - 62 / 600f, Brightness, 0.001);
	}

	[Fact]
	public void TheCircleGrowsWithTheAimsDistanceAndTheConeJoinsIt()
	{
		StartMain();
		Play("mouse 132 96");
		// With the screen centre at (128, 96), aiming 4 pixels right gives radius 8 and no cone;
		// at 56 pixels the radius is 20, and at 120 it is 32.
		Assert.Equal(8, Radius);
		Assert.False(Get<Polygon2D>("LightViewport/FlashlightGroup/Polygon").Visible);
		Play("mouse 184 96");
		Assert.Equal(new Vector2(56, 0), LightCircle.GlobalPosition);
		Assert.Equal(20, Radius, 0.01);
		Assert.Equal(new Vector2(0.625f, 0.625f), Get<Sprite2D>("LightViewport/FlashlightGroup/Circle").Scale);
		var cone = Get<Polygon2D>("LightViewport/FlashlightGroup/Polygon");
		Assert.True(cone.Visible);
		// The cone starts at the screen centre, and its other points lie on the 20-pixel circle
		// around the aim.
		Assert.Equal(Constants.HalfScreenSize, cone.Polygon[0]);
		foreach (var tangent in cone.Polygon[1..])
			Assert.Equal(20, (tangent - new Vector2(184, 96)).Length(), 0.01);
		Play("mouse 248 96");
		Assert.Equal(32, Radius, 0.01);
	}

	[Fact]
	public void AWrongCollisionShapeIsRefused()
	{
		StartMain();
		var scene = Scenes.MainScene();
		scene.GetNode<CollisionShape2D>("GameCamera/LightArea/CollisionCircle").Shape = new RectangleShape2D();
		// Adding a main scene whose circle has a rectangle shape throws with this message.
		Assert.Equal("Invalid collision shape on the circle", Assert.Throws<Exception>(() => Game.Tree.Root.AddChild(scene)).Message);
	}

	[Fact]
	public void TheCameraFollowsThePlayerAndTheMouseMovesTheAim()
	{
		StartMain();
		var camera = Get<GameCamera>("GameCamera");
		Play("mouse 128 96");
		Assert.Equal(camera.Position, camera.FlashlightPosition);
		Play("character_right 120");
		// While walking, the camera trails the player by 20 pixels in X and 15 in Y, and after 180
		// still frames it catches up to within 10 and 5.
		Assert.Equal(Player.Position.X - 20, camera.Position.X, 0.5);
		Play("character_down 60");
		Assert.Equal(Player.Position.Y - 15, camera.Position.Y, 0.5);
		Assert.Equal(camera.Position, camera.FlashlightPosition);
		Play("mouse 0 0");
		// Mouse 0 0 puts the aim half a screen up and left of the camera, and the aim keeps that
		// offset as the camera moves.
		Assert.Equal(camera.Position - Constants.HalfScreenSize, camera.FlashlightPosition);
		Play("wait 180");
		Assert.InRange(Player.Position.X - camera.Position.X, 9.5, 10);
		Assert.InRange(Player.Position.Y - camera.Position.Y, 4.5, 5);
		Assert.Equal(0, (camera.FlashlightPosition - camera.Position + Constants.HalfScreenSize).Length(), 0.01);
	}

	[Fact]
	public void TheBackgroundScrollsAndTheLightTakesItsViewportsTexture()
	{
		var background = Get<MovingParallaxBackground>("Background");
		Play("wait 60");
		// Still on the menu, the background scrolls 8 pixels left in 60 frames.
		Assert.Equal(-8, background.ScrollOffset.X, 0.01);
		StartMain();
		Play("wait 1");
		// One frame after the scene opens, the light's texture is the same object as the
		// viewport's texture.
		Assert.Same(Get<SubViewport>("LightViewport").GetTexture(), Get<PointLight2DWorkaround>("Light").Texture);
	}
}
