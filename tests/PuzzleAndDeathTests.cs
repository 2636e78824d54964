/*
 * Checks the pressure plates, the door, the And counter, the spikes, the teleport, and death with
 * its checkpoint reload. Tests drive the player with movement actions or set positions directly,
 * then read sprite animations, collision bits and signal counts. SpikesFrames records the spike
 * sprite's frame one frame at a time, so its timing can be matched with regular expressions.
 */
using System;
using System.Text;
using Godot;
using Xunit;

public class PuzzleAndDeathTests : GameTest
{
	private AnimatedSprite2D DoorSprite => Get<AnimatedSprite2D>("Door/AnimatedSprite2D");
	private AnimatedSprite2D SpikesSprite => Get<AnimatedSprite2D>("Spikes/AnimatedSprite2D");

	/// <summary>The spikes' frame after each of the next frames, as digits.</summary>
	private string SpikesFrames(int count)
	{
		var frames = new StringBuilder();
		// Each step waits one frame and appends the frame index, so the patterns assume
		// single-digit frames.
		for (var i = 0; i < count; i++)
		{
			Play("wait 1");
			frames.Append(SpikesSprite.Frame);
		}
		return frames.ToString();
	}

	[Fact]
	public void ThePlayerOnPlateABesideTheArmorOnPlateBOpensTheDoor()
	{
		StartMain();
		var body = Get<StaticBody2D>("Door/StaticBody2D");
		Play("character_left 29", "character_up 58");
		Assert.Equal("open", DoorSprite.Animation.ToString());
		// An open door clears both its collision layer and mask so bodies pass; a closed door has
		// both set to 1.
		Assert.Equal((0u, 0u), (body.CollisionLayer, body.CollisionMask));
		Play("character_down 30");
		Assert.Equal("close", DoorSprite.Animation.ToString());
		Assert.Equal((1u, 1u), (body.CollisionLayer, body.CollisionMask));
	}

	[Fact]
	public void AndFiresOnlyWhenTheCountLandsOnCountOfButtons()
	{
		StartMain();
		var and = Get<And>("And");
		var met = new SignalCount(and, "ConditionMet");
		var notMet = new SignalCount(and, "ConditionNotMet");
		and.Increment();
		and.Increment();
		and.Decrement();
		// Two increments then one decrement give one ConditionMet; only the second decrement gives
		// ConditionNotMet, and the door ends closed.
		Assert.Equal((1, 0), (met.Count, notMet.Count));
		and.Decrement();
		Assert.Equal((1, 1), (met.Count, notMet.Count));
		Assert.Equal("close", DoorSprite.Animation.ToString());
	}

	[Fact]
	public void APlatePressedByTwoBodiesReleasesWhenBothHaveLeft()
	{
		StartMain();
		var plate = Get<AnimatedSprite2D>("PlateB/AnimatedSprite2D");
		Play("character_right 29", "character_up 58");
		Assert.Equal("close", DoorSprite.Animation.ToString());
		Play("character_down 30");
		Assert.Equal("pressed", plate.Animation.ToString());
		Get<LivingArmor>("Armor").Position = new Vector2(100, -48);
		Play("wait 2");
		// With the armor moved off to (100, -48), the plate returns to default within 2 frames.
		Assert.Equal("default", plate.Animation.ToString());
	}

	[Fact]
	public void SpikesOpenAndCloseInTurnAndKillWhatStandsOnThem()
	{
		StartMain();
		var wretched = Get<Wretched>("Wretched");
		var armor = Get<LivingArmor>("Armor");
		wretched.Position = armor.Position = new Vector2(0, 64);
		Assert.Matches("^0{40}$", SpikesFrames(40));
		Assert.True(wretched.IsAlive);
		// After 40 idle frames the spikes rise to frame 3 and fall back, rest at least 55 frames
		// and rise again; that pass kills the wretched and sends the armor back to (24, -48).
		Assert.Matches("^0+1+2+3+2+1+0{55,}1", SpikesFrames(150));
		Assert.False(wretched.IsAlive);
		Assert.Equal(new Vector2(24, -48), armor.Position);
		Get<Boss>("Boss").Position = new Vector2(0, 64);
		Play("wait 1");
		Player.Position = new Vector2(0, 64);
		Play("wait 2");
		Assert.False(Player.Alive);
	}

	[Fact]
	public void TheSpikesPlateStopsTheSpikesAndLeavingRestartsTheWaitWithTheOffset()
	{
		StartMain();
		Get<Spikes>("Spikes").StartOffset = 0.5f;
		Player.Position = new Vector2(48, 64);
		// With the player on the spikes' plate and StartOffset 0.5, the spikes stay down for 120
		// frames; leaving restarts the wait, so they stay down at least 95 frames more.
		Assert.Matches("^0{120}$", SpikesFrames(120));
		Player.Position = new Vector2(100, 64);
		Assert.Matches("^0{95,}1", SpikesFrames(120));
	}

	[Fact]
	public void TheTeleportMovesOnlyThePlayerToItsTarget()
	{
		StartMain();
		var armor = Get<LivingArmor>("Armor");
		armor.Position = new Vector2(-64, 0);
		Play("character_left 68");
		Assert.Equal(new Vector2(320, -64), Player.Position);
		Assert.Equal(new Vector2(-64, 0), armor.Position);
	}

	[Fact]
	public void ADeathShowsTheDeathScreenThenReloadsAtTheCheckpointUntilTheMenuResetsIt()
	{
		StartMain();
		Play("character_left 68");
		var claw = Get<Claw>("Claw");
		claw.Position = new Vector2(330, -64);
		Player.Kill(claw);
		var camera = Get<GameCamera>("GameCamera");
		Assert.True(Get<DeathScreen>("UI/DeathScreen").Visible);
		var frozen = Get<TextureRect>("UI/DeathScreen/PlayerSprite");
		// The frozen player sprite sits at the player's screen position less (8, 8), and the
		// monster sprite sits 10 pixels to its right.
		Assert.Equal(Player.Position - camera.Position + Constants.HalfScreenSize - new Vector2(8, 8), frozen.Position);
		Assert.Equal(new Vector2(10, 0), Get<TextureRect>("UI/DeathScreen/MonsterSprite").Position - frozen.Position);
		Assert.NotNull(frozen.Texture);
		Play("wait 121");
		// 121 frames after the death, the scene reloads at the checkpoint (320, 0) with one
		// attempt counted.
		Assert.Equal(new Vector2(320, 0), Player.Position);
		var manager = Get<GameManager>("GameManager");
		Assert.Equal(1, manager.GetAttempts());
		manager.EndGame();
		// After EndGame, the elapsed text parses as a TimeSpan between 3 and 4 seconds.
		Assert.InRange(TimeSpan.Parse(manager.GetFormattedTimeElapsed()), TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(4));
		Game.Tree.ChangeSceneToFile(Scenes.MenuPath);
		Play("wait 1");
		StartMain();
		// Going back through the menu resets both the spawn point and the attempt count.
		Assert.Equal(new Vector2(0, 0), Player.Position);
		Assert.Equal(0, Get<GameManager>("GameManager").GetAttempts());
	}
}
