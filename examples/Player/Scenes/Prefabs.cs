// Buildings, battle units and pooled shots and effects as prefabs, and the parts of the battle scenes made
// here: the "main" pool (AddMainPool) and the hero cut-in (AddCutin).
using UnityEngine;
using PathologicalGames;
using Apex.Steering.Components;
using OBREZA;
using OBREZA.UI.Attack;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterPrefabs()
		{
			// Only MortarShell's projectile gets targetGround set.
			foreach (string shot in new[] { "Arrow", "CannonBall", "Fireball", "XBowBolt", "AirRocket", "MortarShell" })
				Add<Projectile>(Host.CreatePrefab(shot), null).targetGround = shot == "MortarShell";
			// The effects are bare prefabs with no components added.
			foreach (string effect in new[] { "InfernoTower_BeamHit", "BarracksBoost", "BossBomb" })
				Host.CreatePrefab(effect);

			// The town hall is 4 by 4 with 1500 hitpoints, and it holds one storage for each of
			// gold, elixir and dark elixir.
			GameObject townHall = Building("town_hall", 4, 1500);
			Add<TownHall>(townHall, null);
			foreach (ResourceType type in new[] { ResourceType.Gold, ResourceType.Elixir, ResourceType.DarkElixir })
				Add<ResourceStorage>(townHall, null).resourceType = type;
			Add<ResourceProducer>(Building("gold_mine", 3, 400), null).resourceType = ResourceType.Gold;
			Add<ResourceProducer>(Building("elixir_collector", 3, 400), null).resourceType = ResourceType.Elixir;
			Add<ResourceStorage>(Building("gold_storage", 3, 800), null).resourceType = ResourceType.Gold;
			Add<ResourceStorage>(Building("elixir_storage", 3, 800), null).resourceType = ResourceType.Elixir;
			Add<ResourceStorage>(Building("dark_elixir_storage", 3, 800), null).resourceType = ResourceType.DarkElixir;
			Building("walls", 1, 300);

			// Each character in both databases gets a hero unit, and only the AirMagic_KuchuMahou
			// type flies.
			foreach (CharacterDefinition definition in CharacterDatabase.instance.characters)
				HeroUnit(definition.idString, definition.type == CharacterType.AirMagic_KuchuMahou);
			foreach (CharacterDefinition definition in CharacterDatabase.takenokoInstance.characters)
				HeroUnit(definition.idString, definition.type == CharacterType.AirMagic_KuchuMahou);
			// The one AltarHero prefab serves the hero altar, the clan castle, the boss tower's
			// altar and BattleReplay's heroPrefab.
			Hero altarHero = HeroUnit("AltarHero", false);
			Add<HeroAltar>(Building("hero_altar", 3, 600), null).heroPrefab = altarHero;
			Add<ClanCastle>(Building("clan_castle", 3, 1000), null).heroPrefab = altarHero;

			foreach (UnitDefinition unit in UnitDatabase.instance.units)
			{
				// Units without a CapacityCost property get no troop prefab.
				if (!unit.HasProperty(UnitPropertyType.CapacityCost))
					continue;
				GameObject troop = Host.CreatePrefab(unit.idString);
				troop.layer = GameConfig.PlayerUnitLayer;
				Add<Troop>(troop, null).unitDefinition = unit;
				Character character = Add<Character>(troop, null);
				character.unitDefinition = unit;
				character.enabled = false;
				Add<BoxCollider>(troop, null);
				Add<SteerForPathComponent>(troop, null);
				Add<Health>(troop, null);
			}

			ArcherTower archer = Tower<ArcherTower>(Building("archer_tower", 3, 600), "Arrow", 1f);
			archer.archer = Child(archer, "Archer");
			archer.takenoko = Child(archer, "Takenoko");
			// The cannon reuses ArcherTower with a cooldown of 1.5 and no air targets; its gunner
			// child is named Cannon.
			ArcherTower cannon = Tower<ArcherTower>(Building("cannon", 3, 600), "CannonBall", 1.5f);
			cannon.CanTargetAir = false;
			cannon.archer = Child(cannon, "Cannon");
			cannon.takenoko = Child(cannon, "Takenoko");
			WizardTower wizard = Tower<WizardTower>(Building("wizard_tower", 3, 600), "Fireball", 1.5f);
			wizard.wizard = Child(wizard, "Wizard");
			wizard.takenoko = Child(wizard, "Takenoko");
			Tower<AirDefence>(Building("air_defence", 3, 800), "AirRocket", 1f);
			Tower<XBow>(Building("xbow", 3, 1000), "XBowBolt", 0.2f);

			GameObject inferno = Building("inferno_tower", 2, 1000);
			Add<TargetTracker>(inferno, null);
			Add<InfernoTower>(inferno, null);
			BeamAttack beam = Add<BeamAttack>(inferno, null);
			beam.cooldown = 0.25f;
			beam.source = Child(inferno, "Source");
			beam.source.localPosition = new Vector3(0, 3, 0);
			// The damage scale rises linearly from 1 at 0 to 4 at 5, so at 2.5 it is 1 + 3 × 2.5 /
			// 5 = 2.5.
			beam.damageScalingCurve = AnimationCurve.Linear(0, 1, 5, 4);
			// There are five beam LineRenderers, Beam0 to Beam4, each on its own inactive child.
			beam.beams = new LineRenderer[5];
			for (int i = 0; i < beam.beams.Length; i++)
			{
				beam.beams[i] = Add<LineRenderer>(inferno, "Beam" + i);
				beam.beams[i].gameObject.SetActive(false);
			}
			Add<Damage>(inferno, null);

			GameObject boss = Building("boss_tower", 4, 500);
			Add<TargetTracker>(boss, null);
			BossTower bossTower = Add<BossTower>(boss, null);
			HeroAltar bossAltar = Add<HeroAltar>(boss, null);
			bossAltar.heroPrefab = altarHero;
			// The boss tower's altar is disabled. The bomb and the mortar use BossBomb and
			// MortarShell, both made above, with cooldowns of 3 and 4.
			bossAltar.enabled = false;
			BossTowerBomb bomb = Add<BossTowerBomb>(boss, null);
			bomb.prefabName = "BossBomb";
			bomb.cooldown = 3f;
			BossTowerMortarShoot mortar = Add<BossTowerMortarShoot>(boss, null);
			mortar.prefabName = "MortarShell";
			mortar.cooldown = 4f;
			mortar.source = Child(boss, "MortarSource");
			bossTower.abilities = new BaseBossTowerSkill[] { bomb, mortar };
			// Tower looks up the unit by this child's name, "AirDefence", and any range it sets is
			// then replaced by 10 on each axis.
			Tower<AirDefence>(Child(boss, "AirDefence").gameObject, "AirRocket", 1f).targetTracker.range = new Vector3(10, 10, 10);
		}

		/// <summary>A building prefab: its grid object, structure sprite and health.</summary>
		static GameObject Building(string id, int size, float hitpoints)
		{
			// The footprint is size by size. The max hitpoints and the current hitpoints are set
			// to the same value, so the building starts whole.
			GameObject building = Host.CreatePrefab(id);
			GridObject gridObject = Add<GridObject>(building, null);
			gridObject.unitId = id;
			gridObject.size = new Vector2(size, size);
			gridObject.structureSprite = Add<SpriteRenderer>(building, "Structure");
			Health health = Add<Health>(building, null);
			health.maxHitpoints = health.hitpoints = hitpoints;
			return building;
		}

		/// <summary>A tower part on at: its tracker (reaching the unit's attack range), targeter and shooting ability.</summary>
		static T Tower<T>(GameObject at, string shot, float cooldown) where T : Targeter
		{
			TargetTracker tracker = Add<TargetTracker>(at, null);
			// The unit is looked up by the object's name, which for a building is its id, such as
			// archer_tower. Without an AttackRange property, the tracker's range is left unset
			// here.
			UnitDefinition unit = UnitDatabase.instance.GetUnitById(at.name);
			if (unit && unit.HasProperty(UnitPropertyType.AttackRange))
				tracker.range = Vector3.one * unit.GetProperty(UnitPropertyType.AttackRange, 1);
			T targeter = Add<T>(at, null);
			SpawnPoolAbility ability = Add<SpawnPoolAbility>(at, null);
			ability.prefabName = shot;
			ability.cooldown = cooldown;
			return targeter;
		}

		/// <summary>A hero unit: disabled character (placing enables it), hero, health, collider and a model whose
		/// attack and skill animations raise their events after 0.3 s.</summary>
		static Hero HeroUnit(string id, bool flying)
		{
			// The Animator sits on a Model child with the event listener beside it. The Hero goes
			// on the root, which the method returns.
			GameObject unit = Host.CreatePrefab(id);
			unit.layer = GameConfig.PlayerUnitLayer;
			Character character = Add<Character>(unit, null);
			character.flying = flying;
			character.enabled = false;
			Add<Health>(unit, null);
			Add<BoxCollider>(unit, null);
			Animator animator = Add<Animator>(unit, "Model");
			animator.AddEvent("attack", 0.3f, "AttackEvent");
			animator.AddEvent("skill", 0.3f, "SkillEvent");
			Add<AnimationEventListener>(animator, null);
			return Add<Hero>(unit, null);
		}

		/// <summary>
		/// Child takes a GameObject or a component and returns the new child's Transform, keeping
		/// its local placement because worldPositionStays is false.
		/// </summary>
		static Transform Child(Object parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent((parent is GameObject go ? go : ((Component)parent).gameObject).transform, false);
			return child.transform;
		}

		/// <summary>The scene's pool of shots and effects, named "main".</summary>
		static SpawnPool AddMainPool(Object parent)
		{
			// The battle scenes add this pool under their root as a child named "main".
			return Add<SpawnPool>(parent, "main");
		}

		/// <summary>The hero cut-in of AttackGui: a hidden view with the hero's picture.</summary>
		static Cutin AddCutin(Object parent)
		{
			// The cut-in's view is the sprite's own object, and it starts inactive.
			Cutin cutin = Add<Cutin>(parent, "Cutin");
			cutin.heroSprite = Add<UI2DSprite>(cutin, "View");
			cutin.view = cutin.heroSprite.gameObject;
			cutin.view.SetActive(false);
			return cutin;
		}
	}
}
