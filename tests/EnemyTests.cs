/*
 * Checks the enemies' rules by scripted play. The wretched sleeps until lit and then chases
 * unaided, and the living armor moves only under light and picks a target by priority. The claw
 * strikes whoever stays in reach, and the watcher closes in by jumps until lit. Each test opens
 * the main scene, places bodies by setting Position, advances frames with Play and asserts on
 * positions, states and signal counts.
 */
using Godot;
using Xunit;

public class EnemyTests : GameTest
{
	private Wretched Wretched => Get<Wretched>("Wretched");
	private LivingArmor Armor => Get<LivingArmor>("Armor");
	private Watcher Watcher => Get<Watcher>("Watcher");

	/// <summary>Cranks the flashlight once a second.</summary>
	private void Crank(int seconds)
	{
		// One crank followed by 59 waited frames, so successive cranks land about a second apart
		// and each one counts.
		for (var i = 0; i < seconds; i++)
			Play("flashlight_charge", "wait 59");
	}

	[Fact]
	public void AWretchedSleepsUntilLitThenChasesAndKillsForGood()
	{
		StartMain();
		Play("character_left 68");
		// Standing on the sleeping wretched for 60 frames neither kills the player nor moves the
		// wretched from (400, 0).
		Player.Position = Wretched.Position;
		Play("wait 60");
		Assert.True(Player.Alive);
		Assert.Equal(new Vector2(400, 0), Wretched.Position);
		Player.Position = new Vector2(320, -64);
		Play("wait 1");
		AimAt(Wretched.Position);
		// mouse 0 0 turns the light away after about 10 frames, yet the wretched still moves left
		// of 380, so once woken it keeps chasing in the dark.
		Play("flashlight_charge", "wait 10", "mouse 0 0", "wait 60");
		Assert.True(Wretched.Position.X < 380);
		Assert.Equal("ActivatedSide", Get<AnimatedSprite2D>("Wretched/AnimatedSprite2D").Animation.ToString());
		Play("wait 120");
		Assert.False(Player.Alive);
		Assert.True(Get<DeathScreen>("UI/DeathScreen").Visible);
	}

	[Fact]
	public void AMovingArmorKillsAWretchedOnce()
	{
		StartMain();
		var wretched = Wretched;
		var killed = new SignalCount(wretched, "Killed");
		wretched.Position = new Vector2(24, -40);
		Player.Position = new Vector2(24, -20);
		Play("wait 60");
		// Touching the unlit armor, which starts at (24, -48), kills nothing, while 3 frames of
		// light on it are enough to kill once.
		Assert.Equal(0, killed.Count);
		AimAt(Armor.Position);
		Play("flashlight_charge", "wait 3");
		Assert.Equal(1, killed.Count);
		Assert.False(wretched.IsAlive);
	}

	[Fact]
	public void TheArmorMovesOnlyWhileLit()
	{
		StartMain();
		Play("character_right 29", "character_up 24", "wait 60");
		AimAt(new Vector2(24, -96));
		Assert.Equal(new Vector2(24, -48), Armor.Position);
		Play("flashlight_charge", "wait 30");
		// Lit from above at (24, -96), the armor rises about 8 pixels in 30 frames with X
		// unchanged.
		Assert.Equal(24, Armor.Position.X, 0.01);
		Assert.Equal(-56, Armor.Position.Y, 0.5);
		Play("mouse 248 180", "wait 2");
		var stopped = Armor.Position;
		Play("wait 30");
		Assert.Equal(stopped, Armor.Position);
	}

	[Fact]
	public void TheArmorGoesForABossBeforeAWretchedBeforeThePlayer()
	{
		StartMain();
		Wretched.Position = new Vector2(60, -48);
		Player.Position = new Vector2(24, -20);
		Play("wait 60");
		AimAt(Armor.Position);
		Play("flashlight_charge", "wait 10");
		var before = Armor.Position;
		Assert.True(before.Y < -48 && before.X == 24);
		// Moving targets away changes its heading: right toward the wretched at x 60 once the boss
		// sits at (24, -300), then down toward the player once the wretched is sent off.
		Get<Boss>("Boss").Position = new Vector2(24, -300);
		Play("wait 10");
		Assert.True(Armor.Position.X > before.X);
		before = Armor.Position;
		Wretched.Position = new Vector2(400, 0);
		Play("wait 10");
		Assert.True(Armor.Position.Y > before.Y);
	}

	[Fact]
	public void TheTriggerEnablesTheClawWhichStrikesThePlayerInReach()
	{
		StartMain();
		var claw = Get<Claw>("Claw");
		Play("character_left 68", "wait 60");
		Assert.Equal(new Vector2(440, -64), claw.Position);
		Play("character_right 72", "wait 60");
		Assert.True(claw.Position.X < 420);
		Assert.True(Player.Alive);
		Play("wait 90");
		// Once the player walks back right, the claw leaves (440, -64), and 90 more frames in
		// reach are fatal.
		Assert.False(Player.Alive);
	}

	[Fact]
	public void AnotherBodyLeavingTheClawsReachDoesNotSaveThePlayerButLeavingDoes()
	{
		StartMain();
		Play("character_left 68");
		Wretched.Position = new Vector2(445, -64);
		Player.Position = new Vector2(430, -64);
		Play("wait 10");
		// The wretched leaving the reach must not save the player, who is still inside it.
		Wretched.Position = new Vector2(400, 0);
		Play("wait 60");
		Assert.False(Player.Alive);
		// After the 121-frame reload, entering the reach and leaving it within 10 frames keeps the
		// player alive.
		Play("wait 121");
		Player.Position = new Vector2(430, -64);
		Play("wait 10");
		Player.Position = new Vector2(320, -64);
		Play("wait 60");
		Assert.True(Player.Alive);
	}

	[Fact]
	public void TheWatcherWakesLooksAndJumpsCloserUntilItsTouchKills()
	{
		StartMain();
		Play("character_left 68");
		Player.Position = new Vector2(360, 36);
		var start = Watcher.Position.DistanceTo(Player.Position);
		Play("wait 60");
		Assert.Equal(Watcher.State.Looking, Watcher.CurrentState);
		Play("wait 400");
		Assert.Equal(Watcher.State.Looking, Watcher.CurrentState);
		// After 400 frames it has jumped exactly once, closing by EyeTeleportDistance; 400 more
		// frames and it sits on the player.
		Assert.Equal(start - Watcher.EyeTeleportDistance, Watcher.Position.DistanceTo(Player.Position), 0.01);
		Assert.True(Player.Alive);
		Play("wait 400");
		Assert.Equal(Player.Position, Watcher.Position);
		Assert.False(Player.Alive);
	}

	[Fact]
	public void LightOnALookingWatcherMakesItSighAndMoveAway()
	{
		StartMain();
		Play("character_left 68", "character_down 120", "character_right 48", "wait 60");
		Assert.Equal(Watcher.State.Looking, Watcher.CurrentState);
		Play("mouse 188 155", "flashlight_charge", "wait 2");
		Assert.Equal(Watcher.State.LitUp, Watcher.CurrentState);
		Assert.True(Get<AudioStreamPlayer2D>("Watcher/SighPlayer2D").Playing);
		// Within 2 frames of light it is LitUp, sighs and has jumped over 150 pixels away.
		Assert.True(Watcher.Position.DistanceTo(Player.Position) > 150);
		Play("wait 120");
		Assert.Equal(Watcher.State.Opening, Watcher.CurrentState);
	}

	[Fact]
	public void SixArmorHitsEndTheGameOnceAndConfirmGoesBackToTheMenu()
	{
		StartMain();
		var bossKilled = new SignalCount(Get<Boss>("Boss"), "Killed");
		var gameOver = new SignalCount(Get<GameManager>("GameManager"), "GameOver");
		var armorKilled = new SignalCount(Armor, "Killed");
		Play("character_right 29", "character_up 24");
		AimAt(new Vector2(24, -96));
		Crank(22);
		// 22 seconds of cranking must end the game exactly once: six armor deaths, one boss death,
		// one GameOver.
		Assert.Equal((6, 1, 1), (armorKilled.Count, bossKilled.Count, gameOver.Count));
		Assert.True(Get<WinScreen>("UI/WinScreen").Visible);
		Assert.Matches(@"^It took you\n0 attempts\nand 00:00:\d\d\.\d{3}\nto finish the game\.$", Get<Label>("UI/WinScreen/Label").Text);
		Play("ui_confirm", "wait 1");
		Assert.IsType<Menu>(Game.Tree.CurrentScene);
	}
}
