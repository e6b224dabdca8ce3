/*
 * Builds one MapEditHeroToggle per character, taken from the regular or the takenoko database, and
 * indexes them by character id in toggleDict. It repopulates on Start, on UpdateDisplay and
 * whenever a DidDeserializeMap message arrives while enabled. It also mirrors the map's
 * heroOverride metadata in a toggle.
 */
using UnityEngine;
using System.Collections.Generic;
using Apex.Services;

public class MapEditHeroGrid : PanelController, IHandleMessage<MapMessage> {
	[SerializeField] MapEditHeroToggle heroToggle;
	[SerializeField] UIToggle overrideToggle;
	public bool isLoadTakenoko = false;
	UIGrid grid;
	public Dictionary<string,MapEditHeroToggle> toggleDict = new Dictionary<string, MapEditHeroToggle>();
	public bool playerHeroes = true;
	/// <summary>
	/// Starts true, so toggle callbacks are ignored until UpdateOverrideToggle has loaded the map's
	/// value. After that first sync it stays false.
	/// </summary>
	bool muteOverrideToggle = true;

	void OnEnable()
	{
		// Subscribed only while enabled, so a map loaded while the grid is disabled is picked up
		// by the next UpdateDisplay or Start instead.
		GameServices.messageBus.Subscribe<MapMessage>(this);
	}

	void OnDisable()
	{
		GameServices.messageBus.Unsubscribe<MapMessage>(this);
	}

	public void Handle(MapMessage mapMessage)
	{
		switch(mapMessage.type)
		{
		case MapMessage.Type.DidDeserializeMap:
			Populate();
			UpdateOverrideToggle();
			break;
		}
	}

	// Use this for initialization
	void Start () {
		grid = GetComponent<UIGrid> ();
		Populate ();
		UpdateOverrideToggle ();
	}

	public void UpdateDisplay()
	{
		Populate ();
		UpdateOverrideToggle ();
	}
	
	void Populate() {
		MapEditHeroToggle toggle = null;
		List<MapEditHeroToggle> toggles = new List<MapEditHeroToggle> (GetComponentsInChildren<MapEditHeroToggle> ());
		List<CharacterDefinition> characters;
		if (isLoadTakenoko) {
			characters = CharacterDatabase.takenokoInstance.characters;
		} else {
			characters = CharacterDatabase.instance.characters;
		}
		// Grows the existing children to at least one toggle per character. Surplus toggles from
		// an earlier, longer list are left as they are.
		for (int i=toggles.Count; i<characters.Count; ++i) {
			toggle = Instantiate(heroToggle) as MapEditHeroToggle;
			toggle.transform.parent = grid.transform;
			toggle.transform.localScale = Vector3.one;
			toggles.Add(toggle);
		}
		
		for (int i=0; i<characters.Count; ++i) {
			if(i<toggles.Count) {
				toggle = toggles[i];
			} else {
				toggle = Instantiate(heroToggle) as MapEditHeroToggle;
				toggle.transform.parent = grid.transform;
				toggle.transform.localScale = Vector3.one;
			}
			// The two-digit index prefix, as in "03 " plus the id, keeps the grid order stable.
			toggle.name = i.ToString("00") + " " + characters[i].idString;
			HeroInstance hero = null;
			if(playerHeroes){
				
				// Reuses the map's own HeroInstance when one exists, so level edits on the toggle
				// change the map's hero directly.
				foreach (HeroInstance h in GameEditorController.instance.map.heroes) {
					if(h.characterId.Equals(characters[i].idString)){
						hero = h;
						hero.synthCount = 4;
						toggle.toggle.value = true;
						break;
					}
				}
			}
			
			// Characters not on the map get a fresh level 1 hero with its check mark hidden.
			if(hero == null){
				hero = new HeroInstance();
				hero.characterId = characters[i].idString;
				hero.level = 1;
				hero.isTakenoko = isLoadTakenoko;
				hero.synthCount = 4;
				toggle.heroName = characters[i].name;
				toggle.HideCheck();
			}
			hero.FullHeal();
			toggle.hero = hero;
			if(playerHeroes)
				toggle.toggle.value = GameEditorController.instance.map.heroes.Contains(hero);
			// Keyed by character id, so a repopulate replaces the previous entry rather than
			// adding a duplicate.
			toggleDict[hero.characterId] = toggle;
		}
		
		
		grid.repositionNow = true;
	}

	void UpdateOverrideToggle() {
		Map map = GameEditorController.instance.map;
		if (map && overrideToggle) {
			// A missing key means off. Otherwise the stored string is parsed as a bool.
			bool on = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
			overrideToggle.value = on;
			muteOverrideToggle = false;
		}
	}

	public void OnOverrideToggle() {
		if (!muteOverrideToggle) {
			bool value = UIToggle.current.value;
			Map map = GameEditorController.instance.map;
			if (map) {
				map.metadata["heroOverride"] = value.ToString();
			}
		}
	}
}
