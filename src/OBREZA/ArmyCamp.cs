/*
 * Tracks army camps and pulls troops into them. Each enabled camp adds to a shared on-map count,
 * which is combined with the town hall level table to give how many more camps may be built;
 * enabled camps also subscribe to Troop messages, and disabled ones unsubscribe and uncount. When
 * a Troop message arrives, a camp with free queue space claims a troop that has no camp and is not
 * fighting, queues it, sends it to a random point on a circle around the camp and disables its
 * collider. After the camp is dragged, queued troops are sent to random points near the new
 * position.
 */
using UnityEngine;
using System.Collections;
using Apex;
using Apex.Services;

namespace OBREZA
{
	public class ArmyCamp : MapObjectController, IHandleMessage<Troop>
	{
		/// <summary>
		/// Indexed by TownHall.level, covering levels 0 to 10; at level 3 with one camp enabled,
		/// availableToBuild is 2 - 1 = 1.
		/// </summary>
		static int[] numberAvailableForTownHallLevel = new int[] {
			0, 1, 1, 2, 2, 3, 3, 4, 4, 4, 4
		};
		
		static int numberOnMap = 0;
		
		public static int availableToBuild { get { return ArmyCamp.numberAvailableForTownHallLevel [TownHall.level] - numberOnMap; } }
			
		public System.Collections.Generic.Queue<Troop> troopsQueue = new System.Collections.Generic.Queue<Troop> ();

		public static System.Collections.Generic.List<ArmyCamp> instances = new System.Collections.Generic.List<ArmyCamp> ();
			
		public override string displayName {
			get {
				return gridObject.unitDefinition.name + "(" + Mathf.Max (0, Game.instance.troops) + "/" + Game.instance.maxTroops + ")";
			}
		}
			
		void Awake ()
		{
			instances.Add (this);
		}
		// Use this for initialization
		void Start ()
		{

		}

		void OnDestroy ()
		{
			instances.Remove (this);
		}

		void OnEnable ()
		{
			ArmyCamp.numberOnMap++;
			Apex.Services.GameServices.messageBus.Subscribe<Troop> (this);
		}
		
		void OnDisable ()
		{
			ArmyCamp.numberOnMap--;
			Apex.Services.GameServices.messageBus.Unsubscribe<Troop> (this);
		}
	
		public void Handle (Troop troop)
		{
			if (!troop.armyCamp && this.troopsQueue.Count < this.troopsCapacity) {
				this.InviteTroop (troop);
			}
		}

		public int troopsCapacity {
			get {
				int capacity = 0;
				if (gridObject) {
					MapObject mapObject = gridObject.mapObject;
					if (mapObject) {
						int level = mapObject.level;
						UnitDefinition unit = mapObject.unit;
						// The last TroopCapacity property found wins; without one, capacity stays
						// 0 and no troop is invited.
						foreach (UnitProperty property in unit.properties) {
							if (property.type == UnitPropertyType.TroopCapacity) {
								capacity = (int)property.GetValueForLevel (level);
							}
						}
					}
				}
				return capacity;
			}
		}
	
		void InviteTroop (Troop troop)
		{
			Character c = troop.GetComponent<Character> ();
			if (c != null && c.enabled) { //ignore warriors in fight
				return;	
			}
			
			troop.armyCamp = this;
			
			this.troopsQueue.Enqueue (troop);

			var movable = troop.As<Apex.Steering.IMovable> ();
			var angle = Random.Range (0, 2.0f * Mathf.PI);
			// A point at radius 1.5 around the camp, at a random angle, on the camp's own height.
			var dest = this.transform.position + 1.5f * new Vector3 (Mathf.Cos (angle), 0, Mathf.Sin (angle));
			movable.MoveTo (dest, false);
			
			troop.collider.enabled = false;
		}
	
		void OnDragEnd ()
		{
			foreach (var troop in this.troopsQueue) {
				var target = this.transform.position;
				target.x += Random.Range (-2.0f, 2.0f);
				target.z += Random.Range (-2.0f, 2.0f);
				var movable = troop.As<Apex.Steering.IMovable> ();
				movable.MoveTo (target, false);
			}
		}
	}
}
