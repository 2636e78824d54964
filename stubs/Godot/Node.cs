// Stands in for the Godot engine: objects with signals, the node tree and its scene tree, which
// runs the frames, the overlap pass in place of the physics server, and a plain text renderer.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using Godot.Collections;

namespace Godot
{
	public class GodotObject
	{
		/// <summary>
		/// Godot's source generator gives each script a SignalName class; here one object answers
		/// SignalName.X with the name "X".
		/// </summary>
		protected static dynamic SignalName { get; } = new SignalNames();

		private readonly Dictionary<StringName, List<Callable>> _connections = new();

		public void Connect(StringName signal, Callable callable)
		{
			if (!_connections.TryGetValue(signal, out var callables))
				_connections[signal] = callables = new List<Callable>();
			callables.Add(callable);
		}

		public void EmitSignal(StringName signal, params object[] args)
		{
			if (_connections.TryGetValue(signal, out var callables))
				foreach (var callable in callables.ToArray())
					callable.Call(args);
		}

		private sealed class SignalNames : DynamicObject
		{
			public override bool TryGetMember(GetMemberBinder binder, out object result)
			{
				result = new StringName(binder.Name);
				return true;
			}
		}
	}

	/// <summary>A method of an object, found by its name, private ones included.</summary>
	public readonly struct Callable
	{
		private readonly GodotObject _target;
		private readonly MethodInfo _method;

		public Callable(GodotObject target, StringName method)
		{
			_target = target;
			_method = target.GetType().GetMethod(method.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?? throw new MissingMethodException(target.GetType().Name, method.ToString());
		}

		internal void Call(object[] args)
		{
			if (_method.GetParameters().Length != args.Length)
				throw new TargetParameterCountException($"{_method.DeclaringType.Name}.{_method.Name} can't take {args.Length} arguments");
			_method.Invoke(_target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public class Node : GodotObject
	{
		private readonly List<Node> _children = new();
		private Node _parent;
		private bool _ready;
		private bool _processing = true;
		internal SceneTree Tree;

		public StringName Name { get; set; } = "";

		public virtual void _Ready()
		{
		}

		public virtual void _Process(double delta)
		{
		}

		public virtual void _PhysicsProcess(double delta)
		{
		}

		public virtual void _Input(InputEvent @event)
		{
		}

		/// <summary>Timers and animated sprites move on here, after _Process.</summary>
		internal virtual void Advance(double delta)
		{
		}

		public void AddChild(Node node)
		{
			node._parent = this;
			_children.Add(node);
			if (GetTree() != null)
				node.EnterTree();
		}

		public void RemoveChild(Node node)
		{
			_children.Remove(node);
			node._parent = null;
		}

		private void EnterTree()
		{
			foreach (var child in _children.ToArray())
				child.EnterTree();
			if (!_ready)
			{
				_ready = true;
				_Ready();
			}
		}

		public SceneTree GetTree() => _parent != null ? _parent.GetTree() : Tree;

		public Node GetParent() => _parent;

		public T GetParentOrNull<T>() where T : class => _parent as T;

		public Array<Node> GetChildren() => new(_children);

		public Node FindChild(string pattern, bool recursive = true, bool owned = true)
		{
			foreach (var child in _children)
			{
				var found = child.Name.ToString() == pattern ? child : recursive ? child.FindChild(pattern) : null;
				if (found != null)
					return found;
			}
			return null;
		}

		public T GetNode<T>(NodePath path) where T : class
		{
			var node = this;
			foreach (var name in path.ToString().Split('/'))
				node = name == ".." ? node._parent : node._children.Single(child => child.Name.ToString() == name);
			return (T)(object)node;
		}

		public NodePath GetPathTo(Node node)
		{
			var ancestors = new List<Node>();
			for (var up = this; up != null; up = up._parent)
				ancestors.Add(up);
			var down = new List<string>();
			for (; !ancestors.Contains(node); node = node._parent)
				down.Insert(0, node.Name.ToString());
			return string.Join("/", Enumerable.Repeat("..", ancestors.IndexOf(node)).Concat(down));
		}

		public void QueueFree() => GetTree().Freed.Add(this);

		public void SetProcess(bool enable) => _processing = enable;

		public bool IsProcessing() => _processing;

		internal IEnumerable<Node> SelfAndDescendants() => _children.SelectMany(child => child.SelfAndDescendants()).Prepend(this);
	}

	/// <summary>
	/// Holds the root and the current scene, and runs frames of 1/60 s. Scenes are built by the
	/// functions that the host registers under their res:// paths, in place of loading .tscn files.
	/// </summary>
	public class SceneTree
	{
		public const double PhysicsDelta = 1.0 / 60;

		private readonly Dictionary<string, Func<Node>> _scenes;
		private string _path;
		private string _nextPath;
		internal readonly List<Node> Freed = new();

		public Node Root { get; } = new() { Name = "root" };
		public Node CurrentScene { get; private set; }

		public SceneTree(Dictionary<string, Func<Node>> scenes, string mainScene)
		{
			_scenes = scenes;
			Root.Tree = this;
			_nextPath = mainScene;
			ChangeScene();
		}

		public void ChangeSceneToFile(string path) => _nextPath = path;

		public void ReloadCurrentScene() => _nextPath = _path;

		/// <summary>Frees and scene changes wait for the frame's end, so one walk of the tree serves it.</summary>
		public void Frame()
		{
			var nodes = Root.SelfAndDescendants().ToList();
			foreach (var inputEvent in Input.TakeEvents())
				foreach (var node in nodes)
					node._Input(inputEvent);
			foreach (var node in nodes)
				node._PhysicsProcess(PhysicsDelta);
			Overlaps(nodes);
			foreach (var node in nodes.Where(node => node.IsProcessing()))
				node._Process(PhysicsDelta);
			foreach (var node in nodes)
				node.Advance(PhysicsDelta);
			Time.Frames++;
			foreach (var node in Freed)
				node.GetParent()?.RemoveChild(node);
			Freed.Clear();
			if (_nextPath != null)
				ChangeScene();
		}

		private void ChangeScene()
		{
			if (CurrentScene != null)
				Root.RemoveChild(CurrentScene);
			_path = _nextPath;
			_nextPath = null;
			CurrentScene = _scenes[_path]();
			Root.AddChild(CurrentScene);
		}

		/// <summary>
		/// Stands in for the physics server: each area sees the bodies whose origin lies in one of
		/// its shapes, and the areas it meets, where its mask has their layer; what changed since
		/// the last pass is signalled on the area.
		/// </summary>
		private static void Overlaps(List<Node> nodes)
		{
			var seen = nodes.OfType<Area2D>().ToDictionary(area => area, area => nodes.OfType<CollisionObject2D>()
				.Where(other => (area.CollisionMask & other.CollisionLayer) != 0 && other switch
				{
					Area2D otherArea => otherArea != area && (area.Touches(otherArea) || otherArea.Touches(area)),
					PhysicsBody2D => area.Contains(other.GlobalPosition),
					_ => false,
				}).ToList());
			foreach (var (area, now) in seen)
			{
				var before = area.Overlapping;
				area.Overlapping = now;
				foreach (var other in before.Except(now))
					area.EmitSignal(other is Area2D ? "area_exited" : "body_exited", other);
				foreach (var other in now.Except(before))
					area.EmitSignal(other is Area2D ? "area_entered" : "body_entered", other);
			}
		}

		/// <summary>
		/// One line for each visible canvas item of the current scene, each animation player,
		/// parallax background and sounding player.
		/// </summary>
		public IEnumerable<string> Render() => Render(CurrentScene);

		private IEnumerable<string> Render(Node node)
		{
			if (node is CanvasItem { Visible: false })
				yield break;
			var line = node switch
			{
				Node2D item => $" at {item.GlobalPosition}" + (item.Scale != Vector2.One ? $" scale {item.Scale}" : ""),
				Control item => $" at {item.Position}",
				ParallaxBackground background => $" scrolled {background.ScrollOffset}",
				AnimationPlayer player => $" playing {player.CurrentAnimation}",
				_ => null,
			};
			line += node switch
			{
				AnimatedSprite2D sprite => $" {sprite.Animation}:{sprite.Frame}" + (sprite.FlipH ? " flipped" : ""),
				Label label => $" \"{label.Text.Replace("\n", "\\n")}\"",
				AudioStreamPlayer { Playing: true } or AudioStreamPlayer2D { Playing: true } => " sounding",
				CollisionShape2D { Disabled: true } or CollisionPolygon2D { Disabled: true } => " off",
				PointLight2D light => $" texture {light.Texture?.GetType().Name}",
				_ => "",
			};
			if (node is CanvasItem canvasItem && !canvasItem.Modulate.Equals(new Color(1, 1, 1)))
				line += $" modulate {canvasItem.Modulate}";
			if (line != "")
				yield return Root.GetPathTo(node) + line;
			foreach (var childLine in node.GetChildren().SelectMany(Render))
				yield return childLine;
		}
	}
}
