using UnityEngine;

/// <summary>
/// An altar guarding the village with a hero: once enabled it raises the hero that its map
/// object's metadata names ("heroId", "heroLevel").
/// </summary>
public class HeroAltar : MonoBehaviour
{
    public Hero heroPrefab;

    public HeroInstance heroInstance { get; private set; }
    public Hero spawnedHero { get; private set; }

    // Raised when enabled, and again at Start, once the spawner has set the map object.
    void OnEnable()
    {
        OnSelectedHero();
    }

    void Start()
    {
        OnSelectedHero();
    }

    public void OnSelectedHero()
    {
        MapObject mapObject = GetComponent<GridObject>().mapObject;
        if (spawnedHero != null)
            Destroy(spawnedHero.gameObject);
        spawnedHero = null;
        heroInstance = null;
        if (!mapObject)
            return;

        heroInstance = new HeroInstance();
        heroInstance.isTakenoko = mapObject.isTakenoko;
        mapObject.metadata.TryGetValue("heroId", out string heroId);
        heroInstance.characterId = heroId;
        heroInstance.level = mapObject.metadata.TryGetValue("heroLevel", out string heroLevel) && int.TryParse(heroLevel, out int level) ? level : 1;
        if (heroId == null || !heroPrefab)
            return;

        heroInstance.FullHeal();

        spawnedHero = Instantiate(heroPrefab, transform.position, transform.rotation) as Hero;
        spawnedHero.hero = heroInstance;
        spawnedHero.gameObject.layer = gameObject.layer;
        spawnedHero.transform.parent = transform;
    }
}
