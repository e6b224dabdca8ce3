/// <summary>
/// The town hall; its level is the level of the town hall on the player's map (0 without one).
/// </summary>
public class TownHall : UnityEngine.MonoBehaviour
{
    public static int level
    {
        get
        {
            foreach (MapObject mapObject in Game.instance.map)
            {
                if (mapObject.idString == "town_hall")
                    return mapObject.level;
            }
            return 0;
        }
    }
}
