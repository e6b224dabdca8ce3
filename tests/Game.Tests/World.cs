using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a clean world with the Player's scenes registered, as the program starts.</summary>
[Collection("world")]
public abstract class World : IDisposable
{
	protected readonly StringWriter output = new StringWriter();
	protected readonly Player.Shell player;

	protected World()
	{
		Host.Reset();
		GameSparks.Backend.Reset();
		MasterAudio.playedSounds.Clear();
		GameTime.scale = 1;
		Game.editorMode = false;
		LevelLoader.reloadOnPause = true;
		player = new Player.Shell(output);
	}

	/// <summary>Runs Player commands, one a line, and gives what they printed.</summary>
	protected string Run(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
			player.Execute(line);
		return output.ToString();
	}

	public void Dispose()
	{
		Host.Reset();
	}
}
