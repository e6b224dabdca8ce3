// The village part of the Main scene (whose root holds the GameController, which places the player's
// buildings): the "main" pool and the grid.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AddVillage(Transform sceneRoot)
		{
			AddMainPool(sceneRoot);
			Add<Grid>(sceneRoot, "Grid");
		}
	}
}
