/*
 * Win overlay, hidden on ready; Open shows the GameManager's attempt count and elapsed time, and
 * confirming then loads the menu scene.
 */
using Godot;

public partial class WinScreen : TextureRect {
	[Export] public GameManager Manager;
	[Export] public Label TextLabel;

	public override void _Ready() {
		Visible = false;
	}

	public void Open() {
		Visible = true;
		TextLabel.Text = $"It took you\n{Manager.GetAttempts()} attempts\nand {Manager.GetFormattedTimeElapsed()}\nto finish the game.";
	}

	public override void _Input(InputEvent @event) {
		// Confirm presses are ignored while the screen is hidden.
		if (Visible && @event.IsActionPressed("ui_confirm"))
			GetTree().ChangeSceneToFile("res://scenes/menu.tscn");
	}
}
