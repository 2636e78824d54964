using Godot;
using Xunit;

// The scripts keep static state (Player.Instance, GameManager's stats, Input), so one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game as the start does: the menu first, then typed lines.</summary>
public abstract class GameTest
{
	protected readonly Game Game = new();

	protected void Play(params string[] lines)
	{
		foreach (var line in lines)
			Game.Run(line);
	}

	/// <summary>Confirms on the menu and waits until the main scene has opened.</summary>
	protected void StartMain() => Play("ui_confirm", "wait 100");

	protected T Get<T>(string path) where T : class => Game.Tree.CurrentScene.GetNode<T>(path);

	protected Player Player => Get<Player>("Player");

	/// <summary>Moves the mouse over a point of the world.</summary>
	protected void AimAt(Vector2 world)
	{
		var screen = world - Get<GameCamera>("GameCamera").Position + Constants.HalfScreenSize;
		Play(System.FormattableString.Invariant($"mouse {screen.X} {screen.Y}"));
	}

	/// <summary>Counts the emissions of a signal that has no arguments.</summary>
	protected sealed class SignalCount : Node
	{
		public int Count;

		public SignalCount(GodotObject from, string signal) => from.Connect(signal, new Callable(this, nameof(Emitted)));

		private void Emitted() => Count++;
	}
}
