using System.Collections.Generic;

/// <summary>
/// Where the game reads troops, altar heroes, heroes and village info from. Game is the default of
/// each; a battle controller or the map editor stands in while it runs.
/// </summary>
public interface ITroopSource
{
    int GetTroops(UnitDefinition unitDefinition);
    void SetTroops(UnitDefinition unitDefinition, int count);
    bool ConsumeTroops(UnitDefinition unitDefinition, int count);
    int GetTroopLevel(UnitDefinition unitDefinition);
}

public interface IAltarHeroSource
{
    HeroInstance GetHeroForAltarId(int altarId);
    List<HeroInstance> GetAltarHeroes();
    bool SetHeroToAltar(int uniqueId, int altarId);
}

public interface IHeroSource
{
    void AddHero(HeroInstance hero);
    void RemoveHero(int uniqueId);
}

public interface IVillageInfoSource
{
    string playerDisplayName { get; }
    string playerClanName { get; }
    string playerClanIconSpriteName { get; }
    float gold { get; }
    float elixir { get; }
    float darkElixir { get; }
    float gems { get; }
    float maxGold { get; }
    float maxElixir { get; }
    float maxDarkElixir { get; }
    float maxGems { get; }
    int medals { get; }
    int trophies { get; }
    float GetResource(ResourceType resourceType);
    float GetResourceMax(ResourceType resourceType);
}
