// The start: does the host's part of the engine (Unity is not here). It registers the scenes built in
// code (Scenes/), loads LoadingGui first as the game does, runs the frame loop and takes typed commands
// from the file named on the command line or from standard input, one a line (see README).
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Console.Out.Flush();
			// The player's prefs last across runs, as on a device; Unity saves them when the game quits.
			UnityEngine.PlayerPrefs.file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
			var player = new Shell(Console.Out);
			player.Start();
			string line;
			while ((line = input.ReadLine()) != null)
				player.Execute(line);
			UnityEngine.PlayerPrefs.Save();
		}
	}
}
