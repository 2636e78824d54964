// Stands in for the Godot engine: the node types that the game's scripts and the start use, with
// no drawing, sound or real physics; timers and animated sprites run on the scene tree's clock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
		public Color Modulate { get; set; } = new(1, 1, 1);
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;

		/// <summary>A canvas layer or viewport between starts the sum anew.</summary>
		public Vector2 GlobalPosition
		{
			// Only parent positions are summed here; Godot also applies each parent's rotation and
			// scale, so under a scaled or rotated parent Godot puts the child elsewhere.
			get => Position + ((GetParent() as Node2D)?.GlobalPosition ?? Vector2.Zero);
			set => Position = value - ((GetParent() as Node2D)?.GlobalPosition ?? Vector2.Zero);
		}
	}

	public class Control : CanvasItem
	{
		public Vector2 Position { get; set; }
	}

	public class TextureRect : Control
	{
		public Texture2D Texture { get; set; }
	}

	public class Label : Control
	{
		public string Text { get; set; } = "";
	}

	public class Camera2D : Node2D
	{
	}

	public class Sprite2D : Node2D
	{
	}

	public class CanvasGroup : Node2D
	{
	}

	public class Polygon2D : Node2D
	{
		public Vector2[] Polygon { get; set; } = System.Array.Empty<Vector2>();
	}

	public class PointLight2D : Node2D
	{
		public Texture2D Texture { get; set; }
	}

	public class CanvasLayer : Node
	{
	}

	public class ParallaxBackground : CanvasLayer
	{
		public Vector2 ScrollOffset { get; set; }
	}

	public class Viewport : Node
	{
		private readonly ViewportTexture _texture = new();

		public ViewportTexture GetTexture() => _texture;
	}

	public class SubViewport : Viewport
	{
	}

	public class Texture2D
	{
		public virtual Vector2 GetSize() => Vector2.Zero;
	}

	public class PlaceholderTexture2D : Texture2D
	{
		public Vector2 Size { get; set; } = Vector2.One;

		public override Vector2 GetSize() => Size;
	}

	public class ViewportTexture : Texture2D
	{
	}

	public class CollisionObject2D : Node2D
	{
		public uint CollisionLayer { get; set; } = 1;
		public uint CollisionMask { get; set; } = 1;
	}

	public class PhysicsBody2D : CollisionObject2D
	{
	}

	public class StaticBody2D : PhysicsBody2D
	{
	}

	public class CharacterBody2D : PhysicsBody2D
	{
		public Vector2 Velocity { get; set; }

		/// <summary>Moves by one physics frame of Velocity; nothing stops it.</summary>
		public bool MoveAndSlide()
		{
			Position += Velocity * (float)SceneTree.PhysicsDelta;
			// Always false here, whereas Godot's MoveAndSlide returns true after a collision.
			return false;
		}
	}

	public class Area2D : CollisionObject2D
	{
		internal List<CollisionObject2D> Overlapping = new();

		private IEnumerable<Node2D> Shapes() => GetChildren().OfType<Node2D>()
			.Where(shape => shape is CollisionShape2D { Disabled: false, Shape: not null } or CollisionPolygon2D { Disabled: false });

		internal bool Contains(Vector2 point) => Shapes().Any(shape => shape is CollisionShape2D circleOrRectangle
			? circleOrRectangle.Shape.Contains(point - circleOrRectangle.GlobalPosition)
			: ((CollisionPolygon2D)shape).Contains(point));

		internal bool Touches(Area2D other) => Shapes().OfType<CollisionShape2D>().Any(shape => other.Contains(shape.GlobalPosition));
	}

	public class CollisionShape2D : Node2D
	{
		public Shape2D Shape { get; set; }
		public bool Disabled { get; set; }
	}

	public class CollisionPolygon2D : Node2D
	{
		public Vector2[] Polygon { get; set; } = System.Array.Empty<Vector2>();
		public bool Disabled { get; set; }

		internal bool Contains(Vector2 point)
		{
			var inside = false;
			for (int i = 0, j = Polygon.Length - 1; i < Polygon.Length; j = i++)
			{
				Vector2 a = Polygon[i] + GlobalPosition, b = Polygon[j] + GlobalPosition;
				if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
					inside = !inside;
			}
			return inside;
		}
	}

	public abstract class Shape2D
	{
		/// <summary>Whether a point, given from the shape's centre, lies inside.</summary>
		internal abstract bool Contains(Vector2 offset);
	}

	public class CircleShape2D : Shape2D
	{
		public float Radius { get; set; } = 10;

		internal override bool Contains(Vector2 offset) => offset.Length() <= Radius;
	}

	public class RectangleShape2D : Shape2D
	{
		public Vector2 Size { get; set; } = new(20, 20);

		internal override bool Contains(Vector2 offset) => Math.Abs(offset.X) <= Size.X / 2 && Math.Abs(offset.Y) <= Size.Y / 2;
	}

	public class SpriteFrames
	{
		private sealed class Animation
		{
			public readonly List<Texture2D> Frames = new();
			public double Speed = 5;
			public bool Loop = true;
		}

		private readonly Dictionary<StringName, Animation> _animations = new();

		public void AddAnimation(StringName anim) => _animations[anim] = new Animation();
		public void AddFrame(StringName anim, Texture2D texture) => _animations[anim].Frames.Add(texture);
		public void SetAnimationSpeed(StringName anim, double fps) => _animations[anim].Speed = fps;
		public double GetAnimationSpeed(StringName anim) => _animations[anim].Speed;
		public void SetAnimationLoop(StringName anim, bool loop) => _animations[anim].Loop = loop;
		public bool GetAnimationLoop(StringName anim) => _animations[anim].Loop;
		public int GetFrameCount(StringName anim) => _animations[anim].Frames.Count;
		public Texture2D GetFrameTexture(StringName anim, int idx) => _animations[anim].Frames[idx];
	}

	/// <summary>
	/// Shows its animation's frames at the animation's speed; a looping one wraps, another stops on
	/// its last frame (first, backwards) and emits animation_finished.
	/// </summary>
	public class AnimatedSprite2D : Node2D
	{
		private bool _playing;
		private bool _backwards;
		private double _progress;

		public SpriteFrames SpriteFrames { get; set; }
		public StringName Animation { get; set; } = "default";
		public int Frame { get; set; }
		public bool FlipH { get; set; }

		public void Play(StringName name = null, float customSpeed = 1, bool fromEnd = false)
		{
			name ??= Animation;
			var last = SpriteFrames.GetFrameCount(name) - 1;
			// Another animation, or this one after it has finished, starts from its beginning.
			if (!name.Equals(Animation) || (!_playing && Frame == (fromEnd ? 0 : last)))
			{
				Animation = name;
				Frame = fromEnd ? last : 0;
				_progress = 0;
			}
			// Only the sign of customSpeed is used here; Godot also multiplies the animation speed
			// by its size.
			_backwards = customSpeed < 0;
			_playing = true;
		}

		public void PlayBackwards(StringName name = null) => Play(name, -1, true);

		public void Pause() => _playing = false;

		public void Stop()
		{
			_playing = false;
			Frame = 0;
			_progress = 0;
		}

		internal override void Advance(double delta)
		{
			if (!_playing)
				return;
			for (_progress += delta * SpriteFrames.GetAnimationSpeed(Animation); _playing && _progress >= 1; _progress--)
			{
				var next = Frame + (_backwards ? -1 : 1);
				var last = SpriteFrames.GetFrameCount(Animation) - 1;
				if (next >= 0 && next <= last)
					Frame = next;
				else if (SpriteFrames.GetAnimationLoop(Animation))
					Frame = _backwards ? last : 0;
				else
				{
					_playing = false;
					EmitSignal("animation_finished");
				}
			}
		}
	}

	public class Timer : Node
	{
		private double _timeLeft;

		public double WaitTime { get; set; } = 1;
		public bool OneShot { get; set; }

		public void Start() => _timeLeft = WaitTime;

		public bool IsStopped() => _timeLeft <= 0;

		internal override void Advance(double delta)
		{
			if (IsStopped())
				return;
			_timeLeft -= delta;
			if (_timeLeft > 0)
				return;
			if (!OneShot)
				_timeLeft += WaitTime;
			EmitSignal("timeout");
		}
	}

	/// <summary>Records the animation that it was told to play.</summary>
	public class AnimationPlayer : Node
	{
		public string CurrentAnimation { get; private set; } = "";

		public void Play(StringName name) => CurrentAnimation = name.ToString();
	}

	public class AudioStreamPlayer : Node
	{
		public float PitchScale { get; set; } = 1;
		public bool Playing { get; private set; }

		/// <summary>
		/// Playing stays true once set in this stub; Godot clears it when the stream ends or Stop
		/// is called.
		/// </summary>
		public void Play() => Playing = true;
	}

	public class AudioStreamPlayer2D : Node2D
	{
		public bool Playing { get; private set; }

		public void Play() => Playing = true;
	}
}
