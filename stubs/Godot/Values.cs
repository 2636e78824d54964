// Stands in for the Godot engine: its value types, math, printing, clock and attributes, written
// from what the game's scripts and the start call.
using System;
using System.Collections.Generic;

namespace Godot
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static Vector2 Zero => new(0, 0);
		public static Vector2 One => new(1, 1);

		public float Length() => MathF.Sqrt(X * X + Y * Y);
		public Vector2 Normalized() => Length() == 0 ? Zero : this / Length();
		public float DistanceTo(Vector2 to) => (to - this).Length();
		public float Angle() => MathF.Atan2(Y, X);
		public Vector2 Clamp(Vector2 min, Vector2 max) => new(Math.Clamp(X, min.X, max.X), Math.Clamp(Y, min.Y, max.Y));
		public bool IsZeroApprox() => Mathf.IsZeroApprox(X) && Mathf.IsZeroApprox(Y);
		public Vector2 Round() => new(MathF.Round(X, MidpointRounding.AwayFromZero), MathF.Round(Y, MidpointRounding.AwayFromZero));
		public Vector2 Lerp(Vector2 to, float weight) => this + (to - this) * weight;

		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator -(Vector2 v) => new(-v.X, -v.Y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new(a.X * b.X, a.Y * b.Y);
		public static Vector2 operator *(Vector2 v, float s) => new(v.X * s, v.Y * s);
		public static Vector2 operator *(float s, Vector2 v) => v * s;
		public static Vector2 operator /(Vector2 v, float s) => new(v.X / s, v.Y / s);
		public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
		public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);
		public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
		public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"({X:0.##}, {Y:0.##})";
	}

	public readonly record struct Rect2I(int X, int Y, int Width, int Height);

	public struct Color
	{
		public float R, G, B, A;

		public Color(float r, float g, float b, float a = 1)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public override string ToString() => $"({R:0.##}, {G:0.##}, {B:0.##}, {A:0.##})";
	}

	public static class Mathf
	{
		public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float MoveToward(float from, float to, float delta) => MathF.Abs(to - from) <= delta ? to : from + MathF.Sign(to - from) * delta;
		public static bool IsZeroApprox(float s) => MathF.Abs(s) < 1e-6f;
		public static float Abs(float s) => MathF.Abs(s);
		public static float Sqrt(float s) => MathF.Sqrt(s);
		public static float Asin(float s) => MathF.Asin(s);
		public static float Sin(float s) => MathF.Sin(s);
		public static float Cos(float s) => MathF.Cos(s);
	}

	public sealed class StringName
	{
		private readonly string _name;

		public StringName(string name)
		{
			_name = name;
		}

		public static implicit operator StringName(string name) => new(name);
		public override bool Equals(object obj) => obj is StringName other && other._name == _name;
		public override int GetHashCode() => _name.GetHashCode();
		public override string ToString() => _name;
	}

	public sealed class NodePath
	{
		private readonly string _path;

		public NodePath() : this("")
		{
		}

		public NodePath(string path)
		{
			_path = path;
		}

		public static implicit operator NodePath(string path) => new(path);
		public override string ToString() => _path;
	}

	public class RandomNumberGenerator
	{
		private readonly Random _random = new();

		public float RandfRange(float from, float to) => from + (float)_random.NextDouble() * (to - from);
	}

	/// <summary>Points joined by straight lines; outside them the nearest point's value holds.</summary>
	public class Curve
	{
		private readonly List<Vector2> _points = new();

		public int AddPoint(Vector2 position)
		{
			_points.Add(position);
			_points.Sort((a, b) => a.X.CompareTo(b.X));
			return _points.IndexOf(position);
		}

		public float Sample(float offset)
		{
			var next = _points.FindIndex(p => p.X >= offset);
			if (next <= 0)
				return next == 0 ? _points[0].Y : _points[^1].Y;
			Vector2 a = _points[next - 1], b = _points[next];
			// Godot interpolates between points using their tangents rather than straight lines,
			// so a Godot curve with the same points can give other values in between.
			return Mathf.Lerp(a.Y, b.Y, (offset - a.X) / (b.X - a.X));
		}
	}

	public static class GD
	{
		public static void Print(string what) => Console.WriteLine(what);
	}

	/// <summary>The simulated clock: the scene tree runs 60 frames a second.</summary>
	public static class Time
	{
		internal static ulong Frames;

		/// <summary>
		/// Counts simulated frames at 60 per second, so it moves only when the tree runs a frame;
		/// Godot's returns real milliseconds since the engine started.
		/// </summary>
		public static ulong GetTicksMsec() => Frames * 1000 / 60;
	}

	public sealed class ExportAttribute : Attribute
	{
	}

	public sealed class SignalAttribute : Attribute
	{
	}

	public sealed class ToolAttribute : Attribute
	{
	}
}

namespace Godot.Collections
{
	public class Array<T> : List<T>
	{
		public Array(IEnumerable<T> items) : base(items)
		{
		}
	}
}
