// The map editor: MapEditor (the editor controller, its camera over the grid, the grid and its cursor)
// and EditorGui, which it adds on top (boss tower, altar and player hero panels), with the hero row prefab.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the MapEditHeroToggle prefab at registration, before any scene is built, so
		/// BuildEditorGui can fetch it with Host.GetPrefab. Its null panel makes that row handle
		/// its own toggle.
		/// </summary>
		static partial void RegisterEditor()
		{
			HeroRow(Host.CreatePrefab("MapEditHeroToggle"), null);
			Host.RegisterScene("MapEditor", BuildMapEditor);
			Host.RegisterScene("EditorGui", BuildEditorGui);
		}

		/// <summary>A hero row (toggle, icon, level, name, level input) on root; it calls onToggle, or its own Toggle.</summary>
		static MapEditHeroToggle HeroRow(GameObject root, MapEditHeroAltarPanel onToggle)
		{
			UIToggle toggle = root.AddComponent<UIToggle>();
			MapEditHeroToggle row = root.AddComponent<MapEditHeroToggle>();
			toggle.activeSprite = Add<UISprite>(root, "Check");
			toggle.activeSprite.alpha = 0f;
			Wire(row, "icon", Add<UI2DSprite>(root, "Icon"));
			Wire(row, "levelLabel", Add<UILabel>(root, "Level"));
			Wire(row, "nameLabel", Add<UILabel>(root, "Name"));
			UIInput level = Add<UIInput>(root, "LevelInput");
			Wire(row, "levelInput", level);
			level.onChange.Add(() => row.OnLevelChange());
			// Rows given a panel join toggle group 1, so NGUI keeps at most one of them on, and
			// they report to that panel. Without a panel, each row handles its own toggle.
			if (onToggle != null)
			{
				toggle.group = 1;
				toggle.onChange.Add(() => onToggle.HeroToggled(toggle));
			}
			else
				toggle.onChange.Add(() => row.Toggle(toggle));
			return row;
		}

		static void BuildMapEditor()
		{
			var root = new GameObject("MapEditor");
			root.AddComponent<GameEditorController>();
			Camera camera = Add<Camera>(root, "Camera");
			camera.tag = "MainCamera";
			// Placed at (20, 30, 20) and pitched 90 degrees about x, the camera looks straight
			// down.
			camera.transform.position = new Vector3(20f, 30f, 20f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			Add<Grid>(root, "Grid");
			Add<GridCursor>(root, "GridCursor");
		}

		static void BuildEditorGui()
		{
			var root = new GameObject("EditorGui");

			MapEditBossTowerPanel boss = Add<MapEditBossTowerPanel>(root, "BossTowerPanel");
			// The boss panel's fade from 0 to 1 stays disabled until it is played, and it calls
			// TweenFinished when it ends.
			Tween(Add<UIPanel>(boss, null), 0f, 1f).onFinished.Add(boss.TweenFinished);
			Wire(boss, "hitPointsInput", Add<UIInput>(boss, "HitPoints"));
			// Each tuple holds the boss field to set, the child's name and its change handler. For
			// the first, a UIInput on child "AttackPower" goes into attackPower and calls
			// AttakcPowerChanged on each change.
			foreach (var (field, name, changed) in new (string, string, System.Action)[] {
				("attackPower", "AttackPower", boss.AttakcPowerChanged), ("singleAttackRangeInput", "SingleAttackRange", boss.SingleAttackRangeChanged),
				("areaAttackRangeInput", "AreaAttackRange", boss.AreaAttackRangeChanged), ("areaAttackMinRangeInput", "AreaAttackMinRange", boss.AreaAttackMinRangeChanged),
				("zoneAttackRangeInput", "ZoneAttackRange", boss.ZoneAttackRangeInput), ("skillNameInput", "SkillName", boss.SkillNameInput),
				("skillRangeInput", "SkillRange", boss.SkillRangeInput), ("skillMultiplierInput", "SkillMultiplier", boss.SkillMultiplierInput),
				("skillConditionInput", "SkillCondition", boss.SkillConditionInput), ("spriteFrame", "SpriteFrame", boss.TowerFrameChanged) })
			{
				UIInput input = Add<UIInput>(boss, name);
				Wire(boss, field, input);
				input.onChange.Add(changed);
			}
			UIToggle random = Add<UIToggle>(boss, "RandomizeHero");
			Wire(boss, "randomizeHeroToggle", random);
			random.onChange.Add(boss.RandomizeHeroToggle);

			MapEditHeroAltarPanel altar = Add<MapEditHeroAltarPanel>(root, "AltarPanel");
			altar.heroGrid = HeroGrid(altar, false);
			// The template row sits under an inactive Templates object, so it stays inactive with
			// it. Its toggles join group 1 and report to the altar panel.
			var templates = new GameObject("Templates");
			templates.transform.SetParent(altar.transform, false);
			templates.SetActive(false);
			var template = new GameObject("HeroToggle");
			template.transform.SetParent(templates.transform, false);
			Wire(altar.heroGrid, "heroToggle", HeroRow(template, altar));

			MapEditPlayerHeroPanel heroes = Add<MapEditPlayerHeroPanel>(root, "PlayerHeroPanel");
			heroes.heroGrid = HeroGrid(heroes, true);
			// The player hero grid uses the registered prefab, whose rows toggle themselves.
			Wire(heroes.heroGrid, "heroToggle", Host.GetPrefab("MapEditHeroToggle").GetComponent<MapEditHeroToggle>());
			UIToggle heroOverride = Add<UIToggle>(heroes, "Override");
			Wire(heroes.heroGrid, "overrideToggle", heroOverride);
			heroOverride.onChange.Add(heroes.heroGrid.OnOverrideToggle);

			MapEditSelectionRect selection = Add<MapEditSelectionRect>(root, "SelectionRect");
			selection.rectTransform = Add<UISprite>(selection, "Rect").transform;
		}

		/// <summary>
		/// The MapEditHeroGrid and its UIGrid share the new "Heroes" child of the panel.
		/// playerHeroes is false for the altar and true for the player hero panel.
		/// </summary>
		static MapEditHeroGrid HeroGrid(Component panel, bool playerHeroes)
		{
			MapEditHeroGrid grid = Add<MapEditHeroGrid>(panel, "Heroes");
			Add<UIGrid>(grid, null);
			grid.playerHeroes = playerHeroes;
			return grid;
		}
	}
}
