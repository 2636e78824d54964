/*
 * Tracks one run across scene reloads. The static IsPlaying flag and _gameInfo outlive this node,
 * so _Ready resets attempts, timer and checkpoint only after Menu has cleared IsPlaying; otherwise
 * it just puts the player back at the saved checkpoint. SetCurrentZone moves the checkpoint,
 * OnPlayerDied counts attempts, and EndGame stamps the end time, freezes the player and emits
 * GameOver.
 */
using Godot;
using System;

public partial class GameManager : Node
{
	public static bool IsPlaying = true;
	
	public struct GameInfo
	{
		public ulong GameStart;
		
		public ulong GameEnd;
		
		public int Attempts;
		
		/// <summary>
		/// Stored as a path relative to this node and resolved again by StartGame, so it must still
		/// point to a Node2D after each reload.
		/// </summary>
		public NodePath Checkpoint;

		public GameInfo(NodePath path)
		{
			GameStart = 0;
			GameEnd = 0;
			Attempts = 0;
			Checkpoint = new();
			SetCheckpoint(path);
		}

		public void SetCheckpoint(NodePath path)
		{
			GD.Print($"{path}");
			Checkpoint = path;
		}
	}

	[Export]
	public PlayZone FirstZone;
	
	[Export]
	public Player Player;

	private static GameInfo _gameInfo;

	[Signal]
	public delegate void GameOverEventHandler();
	
	public override void _Ready()
	{
		if (!IsPlaying)
		{
			GD.Print("Restart stats");
			
			IsPlaying = true;
			_gameInfo = new(GetPathTo(FirstZone.PlayerSpawnPoint));
			// Taken only here, so elapsed time counts every attempt since the stats restarted.
			_gameInfo.GameStart = Time.GetTicksMsec();
		}
		StartGame();
    }

	public void StartGame()
	{
		Player.GlobalPosition = GetNode<Node2D>(_gameInfo.Checkpoint).GlobalPosition;
	}

	public void EndGame()
	{
		_gameInfo.GameEnd = Time.GetTicksMsec();
		Player.Invincible = true;
		Player.SetProcess(false);
		EmitSignal(SignalName.GameOver);
	}

	public string GetFormattedTimeElapsed()
	{
		// Example: GameStart 1000 and GameEnd 62500 give 61500 ms, formatted as "00:01:01.500".
		return TimeSpan.FromMilliseconds(_gameInfo.GameEnd - _gameInfo.GameStart).ToString(@"hh\:mm\:ss\.fff");
	}

	public void OnPlayerDied()
	{
		_gameInfo.Attempts += 1;
	}

	public int GetAttempts() => _gameInfo.Attempts;

	public void SetCurrentZone(PlayZone zone)
    {
		GD.Print($"New zone {zone}");
		var path = GetPathTo(zone.PlayerSpawnPoint);
		_gameInfo.SetCheckpoint(path);
    }
}
