/*
 * Top-down player. It moves at Speed while a direction is held and picks a walk animation from its
 * velocity. Kill does nothing while the player is dead or invincible; otherwise it marks the
 * player dead, which stops all movement, emits Killed and passes the killer to DeathScreen.
 * Instance holds the most recently readied player, and the flashlight methods show or hide the
 * space-bar hint sprite.
 */
using Godot;

public partial class Player : CharacterBody2D
{
	[Export]
	public float Speed = 50f;

	[Signal]
	public delegate void KilledEventHandler();

	public static Player Instance { get; private set; }
	
	public bool Alive = true;
	
	public bool Invincible = false;
	
	protected AnimatedSprite2D Sprite;

	protected AnimatedSprite2D SpriteSpaceBar;

	public override void _Ready()
	{
		Instance = this;
		Sprite = (AnimatedSprite2D) FindChild("AnimatedSprite2D", true, true);
		SpriteSpaceBar = (AnimatedSprite2D) FindChild("AnimatedSprite2D2", true, true);
		SpriteSpaceBar.Play("default");
		SpriteSpaceBar.Visible = false;
	}
	
	public override void _PhysicsProcess(double delta)
	{
		if (!Alive)
		{
			return;
		}
		
		var velocity = Velocity;
		
		// GetVector limits its length to 1, so diagonal movement is no faster than Speed.
		var direction = Input.GetVector("character_left", "character_right", "character_up", "character_down");
		
		if(direction != Vector2.Zero)
		{
			velocity.X = direction.X * Speed;
			velocity.Y = direction.Y * Speed;

			var dir = "sideways";
			
			if (velocity.Y > 0.001f)
			{
				dir = "down";
			}
			
			else if (velocity.Y < 0.001f)
			{
				dir = "up";
			}

			// Any horizontal component overrides the vertical choice, so diagonals use the
			// sideways animation.
			if (velocity.X != 0)
			{
				dir = "sideways";
			}
			
			Sprite.FlipH = velocity.X < 0.001f && dir == "sideways";

			Sprite.Play(dir);
		}

		else
		{
			// Each axis is at most Speed, so stepping by Speed stops the player in one frame, for
			// example 50 to 0.
			velocity.X = Mathf.MoveToward(Velocity.X, 0, Speed);
			velocity.Y = Mathf.MoveToward(Velocity.Y, 0, Speed);
			
			Sprite.Stop();
		}
		
		Velocity = velocity;
		
		MoveAndSlide();
	}

	public void Kill(Node2D killer)
	{
		if (!Alive || Invincible)
		{
			return;
		}
		
		GD.Print($"Killed by {killer.Name}");
		
		Alive = false;
		EmitSignal(SignalName.Killed);
		
		DeathScreen.Instance.Killed(killer);
	}

	public void FlashlightHelperOn()
	{
		SpriteSpaceBar.Visible = true;
	}
	
	public void FlashlightHelperOff()
	{
		SpriteSpaceBar.Visible = false;
	}
}
