/*
 * One hero slot in the editor grid. Assigning hero refreshes the level label and input, the
 * portrait and the name. The level controls keep the level between 1 and maxLevel, and toggling
 * the slot adds the hero to, or removes it from, Game.instance.heroSource.
 */
using UnityEngine;

public class MapEditHeroToggle : MonoBehaviour {
	[SerializeField] UI2DSprite icon;
	[SerializeField] UILabel levelLabel;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UIInput levelInput;
	MapEditHeroGrid heroGrid;
	[HideInInspector] public string heroName;


	HeroInstance _hero;

	public void HideCheck(){
		toggle.activeSprite.alpha = 0f;
	}

	/// <summary>
	/// Setting this is what redraws the slot. Changing fields on the instance directly does not.
	/// </summary>
	public HeroInstance hero {
		get {
			return _hero;
		}
		set {
			_hero = value;
			UpdateLevelLabel();
			UpdateLevelInput();
			UpdatePortrait();
			UpdateNameLabel();
		}
	}

	public int level {
		get {
			return _hero.level;
		}
		set {
			_hero.level = value;
			UpdateLevelLabel();
			UpdateLevelInput();
		}
	}

	UIToggle _toggle;
	public UIToggle toggle {
		get {
			if (_toggle == null) {
				_toggle = GetComponent<UIToggle>();
			}
			return _toggle;
		}
	}

	public void OnLevelChange() {
		if (hero != null) {
			try {
				int lvl = int.Parse(levelInput.value);
				// Clamps the typed value: "0" becomes 1, and "150" with a maxLevel of 100 becomes
				// 100.
				if (lvl < 1) {
					lvl = 1;
				}
				if (lvl > hero.maxLevel) {
					lvl = hero.maxLevel;
				}
				hero.level = lvl;
				UpdateLevelLabel ();
			} catch {
				// Unparsable text is replaced with the current level.
				levelInput.value = hero.level.ToString();
			}
		}
	}

	public void LevelUp() {
		if (hero != null && hero.level < hero.maxLevel) {
			hero.level ++;
			// Only the label is refreshed, so the input keeps its old text until the hero is
			// reassigned.
			UpdateLevelLabel();
		}
	}

	public void LevelDown() {
		if (hero != null && hero.level > 1) {
			hero.level --;
			UpdateLevelLabel();
		}
	}

	public void Toggle(UIToggle toggle) {
		if (toggle.value) {
			AddHeroToMap();
		} else {
			RemoveHeroFromMap();
		}
	}

	void UpdateLevelInput() {
		levelInput.value = hero == null ? "Lv --" : hero.level.ToString();
	}

	void UpdateLevelLabel() {
		// The level is zero-padded: 7 shows as "Lv 07".
		levelLabel.text = hero == null ? "Lv --" : "Lv " + hero.level.ToString("00");
	}

	void UpdateNameLabel() {
		heroGrid = GetComponentInParent<MapEditHeroGrid> ();
		if (heroGrid.isLoadTakenoko && nameLabel!=null) {
			// Names are shown only for takenoko heroes, and portraits only for the others.
			nameLabel.text = hero == null ? "Name --" : heroName;
		}
		
	}

	/**
	 * Displays sprite in hero slot
	 */
	void UpdatePortrait() {
		heroGrid = GetComponentInParent<MapEditHeroGrid>();
		if (icon && hero != null && !heroGrid.isLoadTakenoko) {
			icon.sprite2D = hero.definition.LoadIconSprite();
		}
	}

	/**
	 * Add hero to map
	 */
	void AddHeroToMap() {
		if (hero != null) {
            Game.instance.heroSource.AddHero(hero);
            // Read after AddHero, so the altar id matches whatever uniqueId the hero has at that
            // point.
            hero.altarId = hero.uniqueId;
		}
	}

	/**
	 * Remove hero from map
	 */
	void RemoveHeroFromMap() {
		// A uniqueId of 0 is treated as not on the map, so nothing is removed.
		if (hero != null && hero.uniqueId != 0) {
            Game.instance.heroSource.RemoveHero(hero.uniqueId);
            hero.altarId = 0;
		}
	}
}
