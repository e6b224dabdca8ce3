/*
 * Holds one training order: troop definition, count, elapsed and required time.
 */
using UnityEngine;

namespace OBREZA
{
	public class TrainingQueueItem
	{
	
		public UnitDefinition troopUnitDefinition;
		public int count;
		
		public float time;
		public float timeRequired;
		public bool wait = false;
		
	}

}
