// The village's own building prefabs: barracks (with the art its boost plays), army camps and builders' huts.
using OBREZA;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterVillagePrefabs()
		{
			GameObject barracks = Building("barracks", 3, 500);
			barracks.GetComponent<GridObject>().artRootAnimation = Add<Animation>(barracks, "ArtRoot");
			Add<Barracks>(barracks, null);
			Add<ArmyCamp>(Building("army_camp", 5, 400), null);
			Add<BuildersHut>(Building("builders_hut", 2, 250), null);
		}
	}
}
