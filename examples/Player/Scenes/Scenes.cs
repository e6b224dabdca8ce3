// The host's assets: every scene the game loads, built in code from the project's classes (scene files
// are not written), and the prefabs they place, kept out of the scene.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		public static void Register()
		{
			LoadingGui();
		}
	}
}
