/*
 * Shows a freeze-frame when the player dies. It copies the current animation frame of the player
 * and of the killer into two TextureRects at their on-screen spots, then starts a timer whose
 * Timeout reloads the scene. _Ready sets the static Instance, so Killed can be reached from other
 * classes.
 */
using Godot;

public partial class DeathScreen : TextureRect
{
	[Export] public GameCamera Camera;
	private Timer _timer;
	private TextureRect _playerSprite;
	private TextureRect _monsterSprite;
	
	public override void _Ready()
	{
		Instance = this;
		Visible = false;
		_timer = (Timer)FindChild("Timer", true);
		_playerSprite = (TextureRect)FindChild("PlayerSprite", true);
		_monsterSprite = (TextureRect)FindChild("MonsterSprite", true);

	}
	public void Timeout()
	{
		GD.Print("Timer end");
		// Reloading the scene resets every node, including this screen's Visible flag.
		GetTree().ReloadCurrentScene();
	}
	public static DeathScreen Instance {get; private set;}
	public void Killed(Node2D killer)
	{
		GD.Print("DeathScreen " + (killer == null));
		// This treats Camera.Position as the view center: a player at (300,200) with the camera at
		// (280,190) lands at (148,106).
		_playerSprite.Position = Player.Instance.Position - Camera.Position + Constants.HalfScreenSize;
		_monsterSprite.Position = killer.Position - Camera.Position + Constants.HalfScreenSize;
		
		var playerSprite = Player.Instance.FindChild("AnimatedSprite2D",true) as AnimatedSprite2D;
		if (playerSprite != null){
			GD.Print("Found AnimatedSprite2D for Player");
			_playerSprite.Texture = playerSprite.SpriteFrames.GetFrameTexture(playerSprite.Animation, playerSprite.Frame);
			// Subtracting half the texture size centers the image on that point, because a
			// TextureRect is placed by its top-left corner.
			_playerSprite.Position -= _playerSprite.Texture.GetSize()/2;
		}

		var monsterSprite = killer.FindChild("AnimatedSprite2D",true) as AnimatedSprite2D;
		if (monsterSprite != null){
			GD.Print("Found AnimatedSprite2D for Monster");
			_monsterSprite.Texture = monsterSprite.SpriteFrames.GetFrameTexture(monsterSprite.Animation, monsterSprite.Frame);
			_monsterSprite.Position -= _monsterSprite.Texture.GetSize()/2;
		}
		Visible = true;
		_timer.Start();
		GD.Print("Timer start");
	}
}
