/*
 * Title screen. On ready it clears GameManager.IsPlaying so the next game scene restarts its
 * stats, then plays the intro. A confirm press plays the thunder animation and sound and starts
 * the timer, and ChangeScene loads the main scene.
 */
using Godot;

public partial class Menu : Node2D
{
	private Timer _timer;
	private AudioStreamPlayer2D _thunderclap;
	private AnimationPlayer _animationPlayer;
	
	public override void _Ready()
	{
		_timer = (Timer) FindChild("Timer", true, true);
		_thunderclap = (AudioStreamPlayer2D) FindChild("Thunderclap", true, true);
		_animationPlayer = (AnimationPlayer) FindChild("AnimationPlayer", true, true);
		
		GameManager.IsPlaying = false;
		
		_animationPlayer.Play("intro_animation");
	}
	
	public override void _Input(InputEvent @event)
	{
		// Checking IsStopped ignores further confirm presses while the timer runs.
		if (@event.IsActionPressed("ui_confirm") && _timer.IsStopped())
		{
			_animationPlayer.Play("thunder");
			
			_thunderclap.Play();
			
			_timer.Start();
		}
	}

	public void ChangeScene()
	{
		GetTree().ChangeSceneToFile("res://scenes/main_scene.tscn");
	}
}
