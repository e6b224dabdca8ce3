/*
 * Controls a boss tower that registers itself in a static list, sets its Health from the grid
 * object's level, and, once in attack mode, turns the altar's spawned hero toward a target and
 * fires either one named skill component or a rotating set of ability components. Its tuning
 * values (ranges, multipliers, sprite frame) are stored on the grid object's map object, and each
 * getter writes a default there the first time its key is missing. EnterAttackMode picks the hero,
 * enables the altar and puts a child air-defence component into attack mode as well. HandleOnDeath
 * ends attack mode and destroys the spawned hero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTower : Targeter
{
	/// <summary>
	/// Holds every tower between Awake, which adds it, and OnDestroy, which removes it.
	/// </summary>
	public static List<BossTower> bossTowers = new List<BossTower>();

	/// <summary>
	/// Scanned in order for a target, and fired one at a time through abilityIndex whenever the
	/// main skill is not taking the turn.
	/// </summary>
	public BaseBossTowerSkill[] abilities;
	public BaseBossTowerSkill skill;

	/// <summary>
	/// Index of the next ability to try; Update wraps it back to 0 after the last one.
	/// </summary>
	private int abilityIndex;
	private Quaternion _lookRotation;
	private Vector3 _direction;
	private Transform _target;
	private bool attackMode;
	/// <summary>
	/// Slerp factor per second; at 60 frames per second each frame closes 12/60 = 0.2 of the
	/// remaining angle.
	/// </summary>
	private float RotationSpeed = 12f;

	private GridObject _gridObject;
	/// <summary>
	/// Cached after the first non-null lookup; a missing component is looked up again on every
	/// read.
	/// </summary>
	public GridObject gridObject {
		get {
			if (_gridObject == null)
				_gridObject = GetComponent<GridObject>();
			return _gridObject;
		}
	}
	
	private Health _health;
	public Health health {
		get {
			if (_health == null)
				_health = GetComponent<Health>();
			return _health;
		}
	}

	private HeroAltar _heroAltar;
	public HeroAltar heroAltar {
		get {
			if (_heroAltar == null)
				_heroAltar = GetComponent<HeroAltar>();
			return _heroAltar;
		}
	}

	private Animator _heroAnimator;

	/// <summary>
	/// Half the footprint width, for example 2 for a size of 4.
	/// </summary>
	public float halfSize{ get { return gridObject.size.x * 0.5f; } }

	/// <summary>
	/// Grows by 150 per level, so level 3 gives 500 + 450 = 950.
	/// </summary>
	public float maxHitPoints
	{
		get {
			if (gridObject != null)
				return 500 + gridObject.level * 150.0f;
			else
				return 500;
		}
	}

	/// <summary>
	/// Grows by 5 per level, so level 4 gives 70; the setter is empty, so assigning to it has no
	/// effect.
	/// </summary>
	public float attackPower
	{
		get {
			if (gridObject != null)
				return 50 + gridObject.level * 5.0f;
			else
				return 50;
		} set {}
	}

	/// <summary>
	/// Counts as random when there is no map object; any nonzero stored value reads as true.
	/// </summary>
	public bool randomHero {
		get {
			if (gridObject.mapObject != null)
			{
				if (gridObject.mapObject["randomHero"] == 0)
					return false;
				else
					return true;
			}
			else
				return true;
		} set {
			gridObject.mapObject["randomHero"] = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Reading the property stores the default of 14 if the key is absent, so the default is saved
	/// with the map object; stored negatives are read as 0.
	/// </summary>
	public float singleTargetAttackRange
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("singleTargetAttackRange"))
			{
				gridObject.mapObject["singleTargetAttackRange"] = 14.0f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["singleTargetAttackRange"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["singleTargetAttackRange"] = Mathf.Max(0f, value);
		}
	}

	/// <summary>
	/// Same read-default-and-clamp pattern as singleTargetAttackRange, with a default of 7.
	/// </summary>
	public float areaAttackRange
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("areaAttackRange"))
			{
				gridObject.mapObject["areaAttackRange"] = 7.0f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["areaAttackRange"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["areaAttackRange"] = Mathf.Max(0f, value);
		}
	}

	public float areaMinAttackRange
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("areaMinAttackRange"))
			{
				gridObject.mapObject["areaMinAttackRange"] = 3.0f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["areaMinAttackRange"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["areaMinAttackRange"] = Mathf.Max(0f, value);
		}
	}

	public float zoneAreaAttackRange
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("zoneAreaAttackRange"))
			{
				gridObject.mapObject["zoneAreaAttackRange"] = 3.0f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["zoneAreaAttackRange"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["zoneAreaAttackRange"] = Mathf.Max(0f, value);
		}
	}

	public float skillAttackRange
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("skillAttackRange"))
			{
				gridObject.mapObject["skillAttackRange"] = 10.0f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["skillAttackRange"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["skillAttackRange"] = Mathf.Max(0f, value);
		}
	}

	public float skillAttackMultiplier
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("skillAttackMultiplier"))
			{
				gridObject.mapObject["skillAttackMultiplier"] = 1.0f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["skillAttackMultiplier"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["skillAttackMultiplier"] = Mathf.Max(0f, value);
		}
	}

	/// <summary>
	/// Defaults to 0.2 under the same pattern.
	/// </summary>
	public float skillRequirementMultiplier
	{
		get {
			if (gridObject.mapObject != null && !gridObject.mapObject.HasNonUnitProperty("skillRequirementMultiplier"))
			{
				gridObject.mapObject["skillRequirementMultiplier"] = 0.2f;
			}
			if (gridObject.mapObject != null)
				return Mathf.Max(0f, gridObject.mapObject["skillRequirementMultiplier"]);
			else
				return 0f;
		}
		set {
			gridObject.mapObject["skillRequirementMultiplier"] = Mathf.Max(0f, value);
		}
	}

	/// <summary>
	/// Falls back to "BossTowerZenmetsu"; Start uses this string as the component type name it
	/// adds.
	/// </summary>
	public string skillName {
		get {
			if (gridObject.mapObject == null || !gridObject.mapObject.metadata.ContainsKey("skillName"))
				return "BossTowerZenmetsu";
			return gridObject.mapObject.metadata["skillName"];
		} set {gridObject.mapObject.metadata["skillName"] = value;}
	}

	/// <summary>
	/// Stored as a float and truncated to int on read; the setter redraws the sprite so a new frame
	/// shows at once.
	/// </summary>
	public int towerFrame
	{
		get {
			if (gridObject.mapObject == null)
				return 0;
			if (!gridObject.mapObject.HasNonUnitProperty("towerFrame"))
			{
				gridObject.mapObject["towerFrame"] = 0f;
			}
			return (int)Mathf.Max(0f, gridObject.mapObject["towerFrame"]);
		}
		set {
			gridObject.mapObject["towerFrame"] = Mathf.Max(0, value);
			UpdateTowerSprite();
		}
	}

	public Animator heroAnimator {
		get {
			if (_heroAnimator == null)
				_heroAnimator = GetComponentInChildren<Animator>();
			return _heroAnimator;
		}
	}

	private void Awake()
	{
		bossTowers.Add(this);
	}

	// Use this for initialization
	void Start () {
		// The "as" cast gives null if the named type is not a BaseBossTowerSkill, which is why
		// Update and CanActivateAbility check skill for null.
		skill = gameObject.AddComponent(skillName) as BaseBossTowerSkill;

		health.maxHitpoints = maxHitPoints;
		health.hitpoints = maxHitPoints;
		health.OnDeath += HandleOnDeath;

		// In the map editor the altar is enabled straight away; elsewhere only EnterAttackMode
		// enables it.
		if (Application.loadedLevelName.Equals("MapEditor"))
			heroAltar.enabled = true;

		UpdateTowerSprite();
	}

	void OnDestroy()
	{
		bossTowers.Remove(this);
	}

	/// <summary>
	/// Skipped when the altar's hero is not takenoko. Otherwise it pauses GameTime, shows the hero
	/// cut-in, waits 0.25 s on Unity time and plays voice 1; GameTime.scale is then set back to 1,
	/// not to any earlier value.
	/// </summary>
	public IEnumerator BattleStartCutin()
	{
		if (heroAltar.heroInstance != null && !heroAltar.heroInstance.isTakenoko)
			yield break;

		GameTime.scale = 0;
		
		if (heroAltar.heroInstance != null)
		{
			OBREZA.UI.Attack.Cutin.DisplayHero(heroAltar.heroInstance, false);
			
			yield return new WaitForSeconds(0.25f);
			
			heroAltar.heroInstance.definition.PlayVoice(1);
		}
		
		OBREZA.UI.Attack.Cutin.HideAfterStay();
		GameTime.scale = 1;
	}

	public void UpdateTowerSprite()
	{
		Sprite newTowerSprite = gridObject.unitDefinition.LoadStructureSprite(1, towerFrame, false);
		
		// The sprite is replaced only when both the frame sprite and the renderer exist.
		if (newTowerSprite != null && gridObject.structureSprite != null)
		{
			gridObject.structureSprite.sprite = newTowerSprite;
		}
	}

	private void HandleOnDeath(Health health)
	{
		attackMode = false;

		if (heroAltar.spawnedHero != null)
			Destroy(heroAltar.spawnedHero.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		if (attackMode)
		{
			// The first ability that finds a target supplies it, and the target is kept until its
			// object is destroyed.
			if (_target == null)
			{
				for (int i = 0; i < abilities.Length; i++)
				{
					Character target = abilities[i].FindSingleTarget();

					if (target != null)
					{
						_target = target.transform;
						break;
					}
				}
			}
			
			if (_target != null)
			{
				_direction = (_target.position - heroAltar.spawnedHero.transform.position).normalized;
				// Zeroing y makes the hero turn only around the vertical axis.
				_direction = new Vector3(_direction.x, 0, _direction.z);
				_lookRotation = Quaternion.LookRotation(_direction);

				heroAltar.spawnedHero.transform.rotation = Quaternion.Slerp(heroAltar.spawnedHero.transform.rotation, _lookRotation, Time.deltaTime * RotationSpeed);
			}

			// The skill has priority when its conditions hold. Otherwise the ability at
			// abilityIndex fires only if it has a target, but the index advances either way, so
			// with three abilities index 2 moves to 3 and wraps to 0.
			if (CanActivateAbility())
			{
				if (skill != null && skill.conditionsMet)
				{
					if (!skill.IsReady)
						return;

					skill.Activate();
				}
				else
				{
					if (abilityIndex < abilities.Length && abilities[abilityIndex].HasTarget())
					{
						abilities[abilityIndex].Activate();
					}
					
					abilityIndex ++;
					
					if (abilityIndex >= abilities.Length)
					{
						abilityIndex = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns false while the skill is running or not ready, which also blocks the abilities. It
	/// returns true when the skill's conditions are met; otherwise it returns true only if every
	/// ability is ready and idle, which includes an empty array.
	/// </summary>
	private bool CanActivateAbility()
	{
		if (skill != null)
		{
			if (skill.IsRunning || !skill.IsReady)
				return false;

			if (skill.conditionsMet && skill.IsReady)
				return true;
		}

		for (int i = 0; i < abilities.Length; i++)
		{
			if (!abilities[i].IsReady || abilities[i].IsRunning)
				return false;
		}

		return true;
	}

	void EnterAttackMode()
	{
		attackMode = true;

		if (gridObject.mapObject.isTakenoko)
		{
			// Random.Range with int bounds excludes the maximum, so the index runs from 0 to count
			// - 1; heroId is written before the altar is enabled.
			if (randomHero)
			{
				int takenokoCount = CharacterDatabase.takenokoInstance.characters.Count;
				CharacterDefinition takenokoHero = CharacterDatabase.takenokoInstance.characters[Random.Range(0, takenokoCount)];
				gridObject.mapObject.isTakenoko = true;
				gridObject.mapObject.metadata["heroId"] = takenokoHero.idString;
			}
		} else {
			if (randomHero)
			{
				int npcCount = CharacterDatabase.instance.characters.Count;
				CharacterDefinition npcHero = CharacterDatabase.instance.characters[Random.Range(0, npcCount)];
				gridObject.mapObject.isTakenoko = false;
				gridObject.mapObject.metadata["heroId"] = npcHero.idString;
			}
		}

		heroAltar.enabled = true;

		OBREZA.AirDefence airDefence = gameObject.GetComponentInChildren<OBREZA.AirDefence>();
		// Moves the child air defence onto the tower's own layer before starting it.
		airDefence.gameObject.layer = gameObject.layer;
		airDefence.EnterAttackMode();
	}
}
