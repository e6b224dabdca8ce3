/*
 * Runs a defensive tower that stays idle until it enters attack mode, then picks targets inside
 * its attack range and fires its ability at them. Awake leaves the tracker disabled with no target
 * layers, and Start sizes the tracker range from the unit definition's attack range at the map
 * object's level. EnterAttackMode switches to battle layers and enables the tracker. From then on,
 * Update drops targets that leave range, selects new ones, and turns the visible model toward the
 * target before activating the ability. Each frame Update also chooses which of the two child
 * models is shown, and death disables both the component and the tracker.
 */
using UnityEngine;
using Apex;
using Apex.WorldGeometry;
using Apex.Steering.Components;
using Apex.Stats;
using Apex.Gis.Neighbours;
using Apex.Steering.Avoidance;
using Apex.Steering;
using Apex.Services;

public class ArcherTower : Targeter
{

	public Transform archer;
	public Transform takenoko;

	/// <summary>
	/// Looked up on first use and cached; if the component is absent, the lookup repeats on every
	/// access.
	/// </summary>
	GridObject _gridObject;
	public GridObject gridObject {
		get {
			if (_gridObject == null) {
				_gridObject = gameObject.GetComponent<GridObject> ();
			}
			return _gridObject;
		}
	}

	public MapObject mapObject {
		get {
			return gridObject.mapObject;
		}
	}

	Health _health;
	public Health health {
		get {
			if (_health == null) {
				_health = GetComponent<Health> ();
			}
			return _health;
		}
	}	

	void Awake ()
	{
		if (targetTracker != null) {
			targetTracker.enabled = false;
			// A layer mask of 0 selects no layers, so nothing is targeted until InitForBattle
			// assigns one.
			targetTracker.targetLayers = 0;
			targetTracker.perimeterLayer = gameObject.layer;
		}
		if (health != null) {
			health.OnDeath += HandleOnDeath;
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (gridObject.unitDefinition != null && gridObject.unitDefinition.HasProperty (UnitPropertyType.AttackRange)) {
			// Level defaults to 1 when there is no map object.
			int level = 1;
			if (mapObject != null) {
				level = mapObject.level;
			}
			float attackRange = this.gridObject.unitDefinition.GetProperty (UnitPropertyType.AttackRange, level);
			targetTracker.range = new Vector3 (attackRange, attackRange, attackRange);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{

		if (mapObject != null && mapObject.isTakenoko) {
			takenoko.gameObject.SetActive (true);
			archer.gameObject.SetActive (false);
		} else {
			takenoko.gameObject.SetActive (false);
			archer.gameObject.SetActive (true);
		}

		if (targetTracker != null && targetTracker.enabled && !mapObject.underConstruction) {
			if (target != null) {
				// Only range.x is compared, and against the full 3D distance, so a target is
				// dropped once it is farther than the attack range in any direction.
				if (Vector3.Distance (target.position, transform.position) > targetTracker.range.x) {
					target = null;
				}
			}
			if (target == null) {
				target = SelectTarget ();
			}
			if (target != null && ability != null && ability.IsReady) {
				FaceArcher (target);
				ability.Activate ();
			}
		}
	}
	
	private void FaceArcher (Transform lookAtTarget)
	{
		Vector3 lookAtPosition = lookAtTarget.position - transform.position;
		// Zeroing y limits the rotation to a turn about the vertical axis; the takenoko model
		// copies it so whichever model is visible faces the same way.
		lookAtPosition.y = 0.0f;
		lookAtPosition.Normalize ();
		archer.rotation = Quaternion.LookRotation (lookAtPosition, Vector3.up);
		takenoko.rotation = archer.rotation;
	}
	
	void InitForVillage ()
	{
		gameObject.layer = LayerMask.NameToLayer ("PlayerUnit");
		targetTracker.perimeterLayer = LayerMask.NameToLayer ("PlayerUnit");
		targetTracker.targetLayers = 0;
	}
	
	void InitForBattle ()
	{
		gameObject.layer = LayerMask.NameToLayer ("EnemyUnit");
		targetTracker.perimeterLayer = LayerMask.NameToLayer ("EnemyUnit");
		// 1 << layer builds a one-bit mask, so only the PlayerUnit layer is targeted.
		targetTracker.targetLayers = 1 << LayerMask.NameToLayer ("PlayerUnit");
	}
	
	void EnterAttackMode ()
	{
		Debug.Log (name + " EnterAttackMode");
		InitForBattle ();
		targetTracker.enabled = true;
	}
	
	void HandleOnDeath (Health health)
	{
		this.enabled = false;
		targetTracker.enabled = false;
	}
}
