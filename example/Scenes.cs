// The menu and main scenes, built in code with the nodes, exports and connections that their
// .tscn files would hold. The art is a blank 16x16 placeholder.
using Godot;

public static class Scenes
{
	public const string MenuPath = "res://scenes/menu.tscn";
	public const string MainPath = "res://scenes/main_scene.tscn";

	/// <summary>
	/// One texture shared by every frame of every sprite built here; its 16 by 16 size matches the
	/// squares that Square makes.
	/// </summary>
	private static readonly Texture2D Blank = new PlaceholderTexture2D { Size = new Vector2(16, 16) };

	/// <summary>
	/// Nodes are added to a menu that is not yet in the tree, so no _Ready runs until the scene
	/// tree adds the returned node; the timer is configured here but not started here.
	/// </summary>
	public static Node MenuScene()
	{
		var menu = new Menu { Name = "Menu" };
		var timer = Add<Timer>(menu, "Timer");
		timer.WaitTime = 1.5;
		timer.OneShot = true;
		Add<AudioStreamPlayer2D>(menu, "Thunderclap");
		Add<AnimationPlayer>(menu, "AnimationPlayer");
		Add<MovingParallaxBackground>(menu, "Background").Speed = new Vector2(-8, 0);
		// When the 1.5 s one-shot timer runs out, Menu.ChangeScene is called by name.
		Connect(timer, "timeout", menu, "ChangeScene");
		return menu;
	}

	/// <summary>
	/// As with the menu, every node and field is in place before the scene tree adds the level; the
	/// _Ready calls then run children first, so scripts can read their exports there.
	/// </summary>
	public static Node MainScene()
	{
		var level = new Level { Name = "Level" };
		var manager = Add<GameManager>(level, "GameManager");
		// Zone1 spans x -160 to 160 with its spawn at 0, and Zone2 spans x 160 to 480 with its
		// spawn at 320; the two meet at x 160.
		var firstZone = Zone(level, manager, "Zone1", -160, 160, 0);
		Zone(level, manager, "Zone2", 160, 480, 320);

		var player = Add<Player>(level, "Player");
		Sprite(player, "AnimatedSprite2D", true, "down", "sideways", "up");
		Sprite(player, "AnimatedSprite2D2", true, "default");
		Circle(player, "CollisionShape2D", 6);
		manager.FirstZone = firstZone;
		manager.Player = player;
		Connect(player, "Killed", manager, "OnPlayerDied");

		var camera = Add<GameCamera>(level, "GameCamera");
		camera.Player = player;
		// Placed at minus half the screen size, relative to the camera node it is added under.
		var lightArea = Add<Area2D>(camera, "LightArea", -Constants.HalfScreenSize.X, -Constants.HalfScreenSize.Y);
		var lightViewport = Add<SubViewport>(level, "LightViewport");
		var flashlightGroup = Add<CanvasGroup>(lightViewport, "FlashlightGroup");
		Add<PointLight2DWorkaround>(level, "Light").LightViewport = lightViewport;
		var flashlight = Add<Flashlight>(level, "Flashlight");
		flashlight.Player = player;
		flashlight.Camera = camera;
		// Both circles and the polygon sit under LightArea, so the overlap pass counts whichever
		// are enabled as its shapes; the polygon starts with no points and so contains nothing.
		flashlight.CollisionCircle = Circle(lightArea, "CollisionCircle", 32);
		flashlight.CollisionPlayerCircle = Circle(lightArea, "CollisionPlayerCircle", 16);
		flashlight.CollisionPolygon = Add<CollisionPolygon2D>(lightArea, "CollisionPolygon");
		flashlight.FlashlightGroup = flashlightGroup;
		flashlight.Circle = Add<Sprite2D>(flashlightGroup, "Circle");
		flashlight.PlayerCircle = Add<Sprite2D>(flashlightGroup, "PlayerCircle");
		flashlight.Polygon = Add<Polygon2D>(flashlightGroup, "Polygon");
		// Along a straight line from (0, 0) to (1, 1) in this curve, a sample returns its offset
		// between 0 and 1, and 0 or 1 outside that range.
		flashlight.BrightnessCurve = new Curve();
		flashlight.BrightnessCurve.AddPoint(new Vector2(0, 0));
		flashlight.BrightnessCurve.AddPoint(new Vector2(1, 1));
		flashlight.CrankSoundPlayer = Add<AudioStreamPlayer>(flashlight, "CrankSound");
		Connect(flashlight, "EnergyOut", player, "FlashlightHelperOn");
		Connect(flashlight, "Charged", player, "FlashlightHelperOff");

		// The two plates feed one counter: each press calls Increment and each release Decrement,
		// and the counter's ConditionMet and ConditionNotMet open and close the door at (0, -96).
		var and = Add<And>(level, "And");
		foreach (var plate in new[] { Plate(level, "PlateA", -24, -48), Plate(level, "PlateB", 24, -48) })
		{
			Connect(plate, "ButtonPressed", and, "Increment");
			Connect(plate, "ButtonUnpressed", and, "Decrement");
		}
		var door = Add<Door>(level, "Door", 0, -96);
		Sprite(door, "AnimatedSprite2D", false, "close", "open");
		Square(Add<StaticBody2D>(door, "StaticBody2D"));
		Connect(and, "ConditionMet", door, "Open");
		Connect(and, "ConditionNotMet", door, "Close");

		var armor = Add<LivingArmor>(level, "Armor", 24, -48);
		Sprite(armor, "AnimatedSprite2D", true, "down_walk", "side_walk", "up_walk");
		// Sight (radius 80) reports bodies coming and going; Reach (radius 12) reports both bodies
		// and areas, so light reaching the armor arrives through its area signals.
		var sight = CircleArea(armor, "Sight", 80);
		Connect(sight, "body_entered", armor, "_OnBodyEntered");
		Connect(sight, "body_exited", armor, "_OnBodyExited");
		var armorReach = CircleArea(armor, "Reach", 12);
		Connect(armorReach, "body_entered", armor, "_OnPlayerCollision");
		Connect(armorReach, "body_exited", armor, "_OnPlayerCollisionExited");
		Connect(armorReach, "area_entered", armor, "_OnLightEntered");
		Connect(armorReach, "area_exited", armor, "_OnLightExited");

		var boss = Add<Boss>(level, "Boss", 24, -112);
		Sprite(boss, "AnimatedSprite2D", true, "default", "injured");
		var hitArea = CircleArea(boss, "HitArea", 16);
		Connect(hitArea, "body_entered", boss, "_OnAttack");
		// A boss kill goes through the level: Killed calls BossDied, the level's BossKilled calls
		// EndGame, and the manager's GameOver opens the win screen.
		Connect(boss, "Killed", level, "BossDied");
		Connect(level, "BossKilled", manager, "EndGame");

		var spikes = Add<Spikes>(level, "Spikes", 0, 64);
		spikes.Enabled = true;
		spikes.SpikesTimeout = 1;
		// The spikes' sprite does not loop, so once played, four frames at 8 fps finish after
		// about 0.5 s, some 30 frames of the tree, and animation_finished calls _WhenOpened.
		Connect(Sprite(spikes, "AnimatedSprite2D", false, "default"), "animation_finished", spikes, "_WhenOpened");
		Square(spikes);
		Connect(spikes, "body_entered", spikes, "_OnEntered");
		Connect(spikes, "body_exited", spikes, "_OnExited");
		// Standing on SpikesPlate at (48, 64) calls Off, and leaving it calls On.
		var spikesPlate = Plate(level, "SpikesPlate", 48, 64);
		Connect(spikesPlate, "ButtonPressed", spikes, "Off");
		Connect(spikesPlate, "ButtonUnpressed", spikes, "On");

		// A body entering the 8-radius circle reaches OnPlayerEntered; the target at (320, -64)
		// lies inside Zone2, which spans x 160 to 480 and y -120 to 120.
		var teleport = Add<Teleport>(level, "Teleport", -64, 0);
		Circle(teleport, "CollisionShape2D", 8);
		teleport.To = Add<Node2D>(level, "TeleportTarget", 320, -64);
		Connect(teleport, "body_entered", teleport, "OnPlayerEntered");

		var wretched = Add<Wretched>(level, "Wretched", 400, 0);
		wretched.Facing = Wretched.SideFace.Left;
		Sprite(wretched, "AnimatedSprite2D", true, "NonActivatedSide", "NonActivatedUp", "NonActivatedDown", "ActivatedSide", "ActivatedUp", "ActivatedDown");
		var hitbox = CircleArea(wretched, "Hitbox", 8);
		Connect(hitbox, "body_entered", wretched, "_OnPlayerCollision");
		Connect(hitbox, "area_entered", wretched, "_OnLightEntered");

		var claw = Add<Claw>(level, "Claw", 440, -64);
		// A layer of its own, so that the claw passing its trigger doesn't enable it again.
		claw.CollisionLayer = 2;
		Sprite(claw, "AnimatedSprite2D", true, "default", "prepare", "attack");
		var clawReach = CircleArea(claw, "Reach", 16);
		Connect(clawReach, "body_entered", claw, "_OnEntered");
		Connect(clawReach, "body_exited", claw, "_OnExited");
		// The trigger is a separate area under the level, 60 px left of the claw with radius 16;
		// any body whose layer shares bit 1 with its default mask calls Enable on entering.
		var clawTrigger = CircleArea(level, "ClawTrigger", 16, 380, -64);
		Connect(clawTrigger, "body_entered", claw, "Enable");

		var watcher = Add<Watcher>(level, "Watcher", 400, 80);
		// Non-looping, so animation_finished reaches AnimationEnded whenever a play of it runs
		// out.
		Connect(Sprite(watcher, "AnimatedSprite2D", false, "default"), "animation_finished", watcher, "AnimationEnded");
		Add<Sprite2D>(watcher, "Sprite2D");
		Add<AudioStreamPlayer2D>(watcher, "SighPlayer2D");
		var activationArea = CircleArea(watcher, "ActivationArea", 64);
		Connect(activationArea, "body_entered", watcher, "PlayerActivated");
		var eye = CircleArea(watcher, "Eye", 8);
		Connect(eye, "body_entered", watcher, "PlayerEntered");
		Connect(eye, "body_exited", watcher, "PlayerLeft");
		Connect(eye, "area_entered", watcher, "LightEntered");
		Connect(eye, "area_exited", watcher, "LightExited");

		var ui = Add<CanvasLayer>(level, "UI");
		var deathScreen = Add<DeathScreen>(ui, "DeathScreen");
		deathScreen.Camera = camera;
		// A 2 s one-shot timer whose timeout calls the death screen's Timeout; it is not started
		// here.
		var deathTimer = Add<Timer>(deathScreen, "Timer");
		deathTimer.WaitTime = 2;
		deathTimer.OneShot = true;
		Connect(deathTimer, "timeout", deathScreen, "Timeout");
		Add<TextureRect>(deathScreen, "PlayerSprite");
		Add<TextureRect>(deathScreen, "MonsterSprite");
		var winScreen = Add<WinScreen>(ui, "WinScreen");
		winScreen.Manager = manager;
		winScreen.TextLabel = Add<Label>(winScreen, "Label");
		Connect(manager, "GameOver", winScreen, "Open");
		return level;
	}

	/// <summary>A play zone spanning x from left to right and y from -120 to 120.</summary>
	private static PlayZone Zone(Node level, GameManager manager, string name, float left, float right, float spawnX)
	{
		var zone = Add<PlayZone>(level, name);
		zone.TopLeftCorner = Add<Node2D>(zone, "TopLeftCorner", left, -120);
		zone.BottomRightCorner = Add<Node2D>(zone, "BottomRightCorner", right, 120);
		zone.PlayerSpawnPoint = Add<Node2D>(zone, "Spawn", spawnX, 0);
		var area = Add<Area2D>(zone, "Area2D");
		Add<CollisionShape2D>(area, "CollisionShape2D");
		Connect(area, "body_entered", zone, "BodyEntered");
		Connect(area, "body_exited", zone, "BodyExited");
		Connect(zone, "ZoneEntered", manager, "SetCurrentZone");
		return zone;
	}

	private static PressurePlate Plate(Node level, string name, float x, float y)
	{
		var plate = Add<PressurePlate>(level, name, x, y);
		Sprite(plate, "AnimatedSprite2D", true, "default", "pressed");
		Square(plate);
		Connect(plate, "body_entered", plate, "_onPressed");
		Connect(plate, "body_exited", plate, "_onUnpressed");
		return plate;
	}

	/// <summary>
	/// Creates the node, names it and adds it under parent at once; x and y are used only for
	/// Node2D types, and they are relative to the parent.
	/// </summary>
	private static T Add<T>(Node parent, string name, float x = 0, float y = 0) where T : Node, new()
	{
		var node = new T { Name = name };
		if (node is Node2D node2D)
			node2D.Position = new Vector2(x, y);
		parent.AddChild(node);
		return node;
	}

	/// <summary>Animations of four frames at 8 fps; the sprite starts on the first one.</summary>
	private static AnimatedSprite2D Sprite(Node parent, string name, bool loop, params string[] animations)
	{
		var sprite = Add<AnimatedSprite2D>(parent, name);
		sprite.SpriteFrames = new SpriteFrames();
		foreach (var animation in animations)
		{
			sprite.SpriteFrames.AddAnimation(animation);
			sprite.SpriteFrames.SetAnimationSpeed(animation, 8);
			sprite.SpriteFrames.SetAnimationLoop(animation, loop);
			for (var frame = 0; frame < 4; frame++)
				sprite.SpriteFrames.AddFrame(animation, Blank);
		}
		// The first name given becomes the current animation on frame 0; the sprite is not played
		// here, and a call with no names would fail at animations[0].
		sprite.Animation = animations[0];
		return sprite;
	}

	/// <summary>An area with one circle shape.</summary>
	private static Area2D CircleArea(Node parent, string name, float radius, float x = 0, float y = 0)
	{
		var area = Add<Area2D>(parent, name, x, y);
		Circle(area, "CollisionShape2D", radius);
		return area;
	}

	private static CollisionShape2D Circle(Node parent, string name, float radius)
	{
		var shape = Add<CollisionShape2D>(parent, name);
		shape.Shape = new CircleShape2D { Radius = radius };
		return shape;
	}

	/// <summary>
	/// A 16 by 16 rectangle centred on the parent, the size of the blank texture.
	/// </summary>
	private static void Square(Node parent) =>
		Add<CollisionShape2D>(parent, "CollisionShape2D").Shape = new RectangleShape2D { Size = new Vector2(16, 16) };

	/// <summary>
	/// The Callable finds the method by name, private ones included, when it is made, so a wrong
	/// name throws MissingMethodException while the scene is built; argument counts are checked
	/// only when the signal is emitted.
	/// </summary>
	private static void Connect(GodotObject from, string signal, GodotObject to, string method) =>
		from.Connect(signal, new Callable(to, method));
}
