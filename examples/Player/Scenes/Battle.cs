// The battle scenes: OnlinePlayerAttack (the online battle on the enemy's map), AttackGui (the battle
// screen loaded over it), BattleReplay (a recorded battle played back) and OtherVillage.
using OBREZA.UI;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterBattle()
		{
			Host.RegisterScene("OnlinePlayerAttack", () => AddBattlefield<OnlineBattleController>("OnlinePlayerAttack"));
			Host.RegisterScene("BattleReplay", () =>
				Wire(AddBattlefield<BattleReplayController>("BattleReplay"), "heroPrefab", Host.GetPrefab("AltarHero").GetComponent<Hero>()));
			Host.RegisterScene("AttackGui", BuildAttackGui);
			Host.RegisterScene("OtherVillage", () => new GameObject("OtherVillage").AddComponent<OtherVillageSceneController>());
		}

		/// <summary>The battle controller on the scene's root (it finds the grid), the grid and the effects pool.</summary>
		static T AddBattlefield<T>(string scene) where T : BattleControllerBase
		{
			var root = new GameObject(scene);
			Add<Grid>(root, "Grid");
			AddMainPool(root);
			Add<Camera>(root, "Camera").tag = "MainCamera";
			return root.AddComponent<T>();
		}

		static void BuildAttackGui()
		{
			var root = new GameObject("AttackGui");
			AttackUI attack = Add<AttackUI>(root, null);
			attack.experienceLabel = Add<UILabel>(root, "Experience");
			AddCutin(root);
		}
	}
}
