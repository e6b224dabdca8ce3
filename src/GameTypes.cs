/// <summary>
/// Small shared types of the game state: currencies, unit property keys, hero roles and types,
/// and the messages posted on the Apex message bus.
/// </summary>
public enum ResourceType
{
    Gold,
    Elixir,
    DarkElixir,
    Gems
}

public enum UnitPropertyType
{
    AttackRange,
    Damage,
    AreaDamage,
    TroopCapacity,
    TrainingCapacity,
    CapacityCost,
    RearmCost,
    GoldCapacity,
    ElixirCapacity,
    DarkElixirCapacity
}

/// <summary>
/// Member names are the server's strings (parsed with Enum.Parse, sent back with ToString).
/// </summary>
public enum LeaderType
{
    None,
    Secretary,
    Resource,
    Army,
    Defense,
    Walls
}

public enum CharacterType
{
    Melee_Kinsetsu,
    Range_Yumi,
    Tank_Tate,
    Magic_Mahou,
    AirMagic_KuchuMahou,
    Healer_Kaifuku
}

public class GameMessage
{
    public enum Type
    {
        DidStartBattle,
        DidFinishBattle
    }

    public Type type;
}

public class MapMessage
{
    public enum Type
    {
        DidDeserializeMap
    }

    public Type type;
}
