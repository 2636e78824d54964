// The host's part: the scene table, typed input and the frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Godot;

public class Game
{
	/// <summary>
	/// Only these names are accepted in action lines; one unknown name among ACTION+ACTION makes
	/// the whole line unreadable.
	/// </summary>
	public static readonly string[] Actions =
		{ "character_left", "character_right", "character_up", "character_down", "flashlight_charge", "ui_confirm" };

	public readonly SceneTree Tree = new(new Dictionary<string, Func<Node>>
	{
		[Scenes.MenuPath] = Scenes.MenuScene,
		[Scenes.MainPath] = Scenes.MainScene,
	}, Scenes.MenuPath);

	/// <summary>Plays one line: ACTION[+ACTION...] [N], wait N, mouse X Y or show.</summary>
	public void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Only the action branch reads this; an empty or blank line gives no words, passes every
		// branch and prints nothing.
		var actions = words.FirstOrDefault()?.Split('+') ?? System.Array.Empty<string>();
		var count = 0;
		// count is shared: wait fills it here, or the action branch fills it from its second word;
		// wait 0 or wait -2 runs no frames.
		if (words is ["wait", var wait] && int.TryParse(wait, out count))
			Frames(count);
		else if (words is ["mouse", var x, var y] && float.TryParse(x, CultureInfo.InvariantCulture, out var screenX)
			&& float.TryParse(y, CultureInfo.InvariantCulture, out var screenY))
		{
			Input.ParseInputEvent(new InputEventMouseMotion { Position = new Vector2(screenX, screenY) });
			Frames(1);
		}
		else if (words is ["show"])
			foreach (var shown in Tree.Render())
				Console.WriteLine(shown);
		else if (words.Length is 1 or 2 && actions.All(Actions.Contains) && (words.Length == 1 || int.TryParse(words[1], out count)))
		{
			// IsActionPressed turns false as soon as the release below is queued, but the release
			// event itself reaches _Input only on the next frame that runs.
			Press(actions, true);
			Frames(words.Length == 1 ? 1 : count);
			Press(actions, false);
		}
		else if (words.Length > 0)
			Console.WriteLine($"can't read \"{line}\": try ACTION[+ACTION...] [N], wait N, mouse X Y or show");
	}

	private static void Press(IEnumerable<string> actions, bool pressed)
	{
		foreach (var action in actions)
			Input.ParseInputEvent(new InputEventAction { Action = action, Pressed = pressed });
	}

	private void Frames(int count)
	{
		for (var i = 0; i < count; i++)
			Tree.Frame();
	}
}
