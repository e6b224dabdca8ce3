// The Main scene: the village with its menus.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterMain()
		{
			Host.RegisterScene("Main", () => new GameObject("Main"));
		}
	}
}
