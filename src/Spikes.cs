/*
 * Runs a timed spike cycle while Enabled: Waiting accumulates physics time until it passes
 * SpikesTimeout, Opening plays the animation and kills each tracked body that is a LivingArmor,
 * Wretched or Player, and _WhenOpened moves Opening to Closing and Closing back to Waiting. The
 * enter and exit handlers keep the list of tracked bodies.
 */
using System.Collections.Generic;
using Godot;

public partial class Spikes : Area2D
{
	public enum State
	{
		Waiting,
		Opening,
		Closing
	}

	[Export]
	public bool Enabled;

	[Export]
	public float SpikesTimeout = 1f;

	[Export]
	public float StartOffset;

	private AnimatedSprite2D _sprite;

	private State _state;

	private float _timeSinceState;

	private readonly List<Node2D> _bodiesOnSpikes = new List<Node2D>();

	public override void _Ready()
	{
		_sprite = FindChild("AnimatedSprite2D", recursive: true, owned: true) as AnimatedSprite2D;
		// Starting below zero makes the first wait last SpikesTimeout plus StartOffset, for
		// example 1 + 0.5 = 1.5 seconds, which staggers the spikes.
		_timeSinceState -= StartOffset;
	}

	public override void _Process(double delta)
	{
	}

	public override void _PhysicsProcess(double delta)
	{
		if (!Enabled)
		{
			return;
		}
		switch (_state)
		{
		case State.Waiting:
			_sprite.Stop();
			_timeSinceState += (float)delta;
			if (_timeSinceState > SpikesTimeout)
			{
				_state = State.Opening;
				_timeSinceState = 0f;
			}
			break;
		case State.Opening:
			_sprite.Play("default");
			// Repeats every physics frame while Opening, so bodies that enter partway through the
			// opening are killed too.
			KillBodiesOnSpikes();
			break;
		case State.Closing:
			_sprite.PlayBackwards("default");
			break;
		}
	}

	private void KillBodiesOnSpikes()
	{
		foreach (Node2D item in _bodiesOnSpikes)
		{
			switch (item)
			{
			case LivingArmor livingArmor:
				livingArmor.Kill(this);
				break;
			case Wretched wretched:
				wretched.Kill(this);
				break;
			case Player player:
				player.Kill(this);
				break;
			default:
				break;
			}
		}
	}

	private void _OnEntered(Node2D body)
	{
		_bodiesOnSpikes.Add(body);
	}

	private void _OnExited(Node2D body)
	{
		_bodiesOnSpikes.Remove(body);
	}

	private void _WhenOpened()
	{
		switch (_state)
		{
		case State.Closing:
			_state = State.Waiting;
			break;
		case State.Opening:
			_state = State.Closing;
			break;
		}
	}

	private void On()
	{
		Enabled = true;
		// Restarts the wait with the same offset that _Ready applies.
		_timeSinceState = 0f - StartOffset;
	}

	private void Off()
	{
		_sprite.Stop();
		Enabled = false;
		_state = State.Waiting;
	}
}
