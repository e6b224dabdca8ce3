using System;
using System.IO;
using System.Reflection;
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
		ClearGameStatics();
		player = new Player.Shell(output);
	}

	/// <summary>The game's statics outlive its scenes: subscriptions, the event queue, input blocks and caches start empty.</summary>
	static void ClearGameStatics()
	{
		const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
		foreach (string field in new[] { "subscriptionList", "eventRequestQueue" })
		{
			object value = typeof(GameClient).GetField(field, flags).GetValue(null);
			value.GetType().GetMethod("Clear").Invoke(value, null);
		}
		typeof(InputBlocker<BusyPanel>).GetField("count", flags).SetValue(null, 0);
		typeof(InputBlocker<TouchBlockerPanel>).GetField("count", flags).SetValue(null, 0);
		ItemPanel._virtualGoodsCache = null;
		MailPanel.forceGet = false;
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
