/*
 * Keeps the hero grid's toggles in step with the heroId and heroLevel metadata of the selected map
 * object, and writes that metadata back when a hero toggle is switched on.
 */
using UnityEngine;
using System.Collections.Generic;


public class MapEditHeroAltarPanel : MonoBehaviour {
	public MapEditHeroGrid heroGrid;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void UpdateSelection()
	{
		if (heroGrid != null) {
			if (GridObject.HasSelection) {
				GridObject selected = GridObject.GetSelection () [0];
				// A selection without heroId turns every toggle off. A heroId that has no toggle
				// in the grid changes nothing.
				if (selected.mapObject.metadata.ContainsKey ("heroId")) {
					string id = selected.mapObject.metadata ["heroId"];
					if (heroGrid.toggleDict.ContainsKey (id)) {
						MapEditHeroToggle heroToggle = heroGrid.toggleDict [id];
						int level = 1;
						// TryParse leaves 0 on failure, so level is reset to 1. If the key is
						// missing entirely, the default of 1 stands.
						if(selected.mapObject.metadata.ContainsKey ("heroLevel")&& !int.TryParse (selected.mapObject.metadata ["heroLevel"], out level)){
							level = 1;
						}
						heroToggle.level = level;
						heroToggle.toggle.value = true;
					}
				}else {
					foreach(KeyValuePair<string, MapEditHeroToggle> pair in heroGrid.toggleDict){
						pair.Value.toggle.value = false;
					}
				}
			}
		}
	}
	
	public void HeroToggled(UIToggle toggle) {
		MapEditHeroToggle heroToggle = toggle.GetComponent<MapEditHeroToggle> ();
		// Only switching a toggle on writes metadata. Switching it off leaves the selection's hero
		// unchanged.
		if (toggle.value && heroToggle != null) {
			if (GridObject.HasSelection) {
				GridObject selected = GridObject.GetSelection () [0];
				selected.mapObject.metadata ["heroId"] = heroToggle.hero.characterId;
				selected.mapObject.metadata ["heroLevel"] = heroToggle.hero.level.ToString();
                // Objects without a HeroAltar are handed to ClanCastle.OnSelectedHero instead.
                if (selected.GetComponent<HeroAltar>() != null) {
                    HeroAltar altar = selected.GetComponent<HeroAltar>();
                    altar.OnSelectedHero();
                } else {
                    OBREZA.ClanCastle clanCastle = selected.GetComponent<OBREZA.ClanCastle>();
                    clanCastle.OnSelectedHero();
                }
			}
		}
	}
}
