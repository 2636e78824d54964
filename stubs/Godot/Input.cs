// Stands in for the Godot engine: the input singleton and its events, fed by the host.
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public static class Input
	{
		private static readonly List<InputEvent> Queue = new();
		private static readonly HashSet<StringName> Pressed = new();
		private static readonly HashSet<StringName> JustPressed = new();

		/// <summary>Queues the event for the next frame's _Input; an action is held from now on.</summary>
		public static void ParseInputEvent(InputEvent inputEvent)
		{
			Queue.Add(inputEvent);
			if (inputEvent is InputEventAction { Pressed: true } press)
				Pressed.Add(press.Action);
			else if (inputEvent is InputEventAction release)
				Pressed.Remove(release.Action);
		}

		public static bool IsActionPressed(StringName action) => Pressed.Contains(action);

		/// <summary>Pressed by an event of this frame.</summary>
		public static bool IsActionJustPressed(StringName action) => JustPressed.Contains(action);

		public static Vector2 GetVector(StringName negativeX, StringName positiveX, StringName negativeY, StringName positiveY)
		{
			var vector = new Vector2(Strength(positiveX) - Strength(negativeX), Strength(positiveY) - Strength(negativeY));
			return vector.Length() > 1 ? vector.Normalized() : vector;
		}

		private static float Strength(StringName action) => IsActionPressed(action) ? 1 : 0;

		internal static List<InputEvent> TakeEvents()
		{
			var events = Queue.ToList();
			Queue.Clear();
			JustPressed.Clear();
			JustPressed.UnionWith(events.OfType<InputEventAction>().Where(action => action.Pressed).Select(action => action.Action));
			return events;
		}
	}

	public class InputEvent
	{
		public virtual bool IsActionPressed(StringName action) => false;
	}

	public class InputEventAction : InputEvent
	{
		public StringName Action { get; set; }
		public bool Pressed { get; set; }

		public override bool IsActionPressed(StringName action) => Pressed && action.Equals(Action);
	}

	public class InputEventMouseMotion : InputEvent
	{
		/// <summary>In screen pixels.</summary>
		public Vector2 Position { get; set; }
	}
}
