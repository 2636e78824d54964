/*
 * Checks the title menu: confirm switches the animation to thunder with a thunderclap, and the
 * level then opens between 80 and 100 frames later with the player at the first spawn.
 */
using Godot;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void ConfirmPlaysThunderThenOpensTheMainSceneAtTheFirstSpawn()
	{
		var animation = Get<AnimationPlayer>("AnimationPlayer");
		Assert.Equal("intro_animation", animation.CurrentAnimation);
		Play("ui_confirm");
		Assert.Equal("thunder", animation.CurrentAnimation);
		Assert.True(Get<AudioStreamPlayer2D>("Thunderclap").Playing);
		Play("wait 80");
		Assert.IsType<Menu>(Game.Tree.CurrentScene);
		Play("wait 20");
		Assert.IsType<Level>(Game.Tree.CurrentScene);
		Assert.Equal(new Vector2(0, 0), Player.GlobalPosition);
	}

	[Fact]
	public void ASecondConfirmWhileTheTimerRunsChangesNothing()
	{
		var timer = Get<Timer>("Timer");
		// A second confirm 60 frames in does not restart the timer, so the level still opens about
		// 89 frames after the first confirm.
		Play("ui_confirm", "wait 60", "ui_confirm", "wait 26");
		Assert.IsType<Menu>(Game.Tree.CurrentScene);
		Assert.False(timer.IsStopped());
		Play("wait 3");
		Assert.IsType<Level>(Game.Tree.CurrentScene);
	}
}
