// The host's assets: every scene the game loads, built in code from the project's classes (scene files
// are not written), and the prefabs they place, kept out of the scene. Each part registers its own.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		public static void Register()
		{
			RegisterPrefabs();
			RegisterVillagePrefabs();
			RegisterLoading();
			RegisterMain();
			RegisterBattle();
			RegisterEditor();
		}

		/// <summary>Buildings, units and pooled shots, as prefabs (Prefabs.cs).</summary>
		static partial void RegisterPrefabs();
		/// <summary>Barracks, army camps, builders' huts and village troops (VillagePrefabs.cs).</summary>
		static partial void RegisterVillagePrefabs();
		/// <summary>LoadingGui and UseAgreement (LoadingGui.cs).</summary>
		static partial void RegisterLoading();
		/// <summary>Main: the village and its menus (Main.cs, with AddVillage and AddClan).</summary>
		static partial void RegisterMain();
		static partial void AddVillage(Transform sceneRoot);
		static partial void AddClan(Transform uiRoot);
		/// <summary>OnlinePlayerAttack, AttackGui, BattleReplay, OtherVillage (Battle.cs).</summary>
		static partial void RegisterBattle();
		/// <summary>MapEditor and EditorGui (Editor.cs).</summary>
		static partial void RegisterEditor();
	}
}
