/*
 * Builds a new builder's hut map object each time initialMapObject is read: level 1, at 15,15,
 * with no construction time.
 */
using UnityEngine;

namespace OBREZA
{
    public class BuildersHut : MonoBehaviour
    {
        public static MapObject initialMapObject
        {
            get
            {
                MapObject mapObject = new MapObject(6);	// Builders Hut
                mapObject.idString = "builders_hut";
                mapObject.x = 15;
                mapObject.y = 15;
                mapObject.constructionTime = 0;
                mapObject.level = 1;
                return mapObject;
            }
        }

        public string comment;
    }
}
