namespace OBREZA
{
	/// <summary>
	/// A troop type and how many of it were placed.
	/// </summary>
	public class TroopValuePair
	{
		public UnitDefinition troopUnitDefinition;
		public int count;
	}
}
