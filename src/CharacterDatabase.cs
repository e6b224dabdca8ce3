using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The hero characters, read from a shipped sheet: the regular roster and the takenoko one. Each
/// sheet gives per rank the level cap and, per level, hit points, the experience needed to reach
/// the level and the full revive time; and each character its rank and type.
/// </summary>
public class CharacterDatabase
{
    private static CharacterDatabase _instance;
    private static CharacterDatabase _takenokoInstance;
    public static CharacterDatabase instance { get { return _instance ?? (_instance = new CharacterDatabase("CharacterDatabase")); } }
    public static CharacterDatabase takenokoInstance { get { return _takenokoInstance ?? (_takenokoInstance = new CharacterDatabase("TakenokoCharacterDatabase")); } }

    public List<CharacterDefinition> characters = new List<CharacterDefinition>();

    CharacterDatabase(string path)
    {
        JSONNode json = JSON.Parse(Resources.Load<TextAsset>(path).text);
        JSONNode list = json["characters"];
        for (int i = 0; i < list.Count; i++)
        {
            JSONNode c = list[i];
            JSONNode rank = json["ranks"][c["rank"]];
            characters.Add(new CharacterDefinition
            {
                idString = c["id"],
                name = c["name"],
                rankId = c["rank"],
                type = System.Enum.Parse<CharacterType>(c["type"]),
                canDisplayOnLoadingScreen = c["loadingScreen"].AsBool,
                maxLevel = rank["maxLevel"].AsInt,
                health = Floats(rank["health"]),
                exp = Floats(rank["exp"]),
                reviveTime = Floats(rank["reviveTime"])
            });
        }
    }

    static float[] Floats(JSONNode array)
    {
        float[] values = new float[array.Count];
        for (int i = 0; i < values.Length; i++)
            values[i] = array[i].AsFloat;
        return values;
    }

    /// <summary>
    /// Null when no character has the id.
    /// </summary>
    public CharacterDefinition GetCharacter(string idString)
    {
        return characters.Find(c => c.idString == idString);
    }
}

/// <summary>
/// A hero character's data. Art is a blank placeholder sprite named after the character; voices
/// are MasterAudio sound groups named "<id>_voice_<index>".
/// </summary>
public class CharacterDefinition
{
    public string idString;
    public string name;
    public string rankId;
    public CharacterType type;
    public bool canDisplayOnLoadingScreen;
    public int maxLevel;
    public float[] health;
    public float[] exp;
    public float[] reviveTime;

    private string playingVoice;

    static float AtLevel(float[] values, int level)
    {
        return values[Mathf.Clamp(level - 1, 0, values.Length - 1)];
    }

    public float GetHealth(int level) { return AtLevel(health, level); }

    /// <summary>
    /// Total experience a hero needs to reach the level; the cap's value past the cap.
    /// </summary>
    public int ExpRequiredForLevel(int level) { return (int)AtLevel(exp, level); }

    /// <summary>
    /// Seconds a hero of the level takes to revive from no health.
    /// </summary>
    public float GetReviveTime(int level) { return AtLevel(reviveTime, level); }

    /// <summary>
    /// The battle unit, a prefab registered under the character's id.
    /// </summary>
    public GameObject prefab { get { return Host.GetPrefab(idString); } }

    public Sprite LoadIconSprite() { return new Sprite { name = idString + "_icon" }; }
    public Sprite LoadMainSprite() { return new Sprite { name = idString + "_main" }; }

    public void PlayVoice(int voiceIndex)
    {
        StopVoice();
        playingVoice = idString + "_voice_" + voiceIndex.ToString("00");
        MasterAudio.PlaySoundAndForget(playingVoice);
    }

    public void StopVoice()
    {
        if (playingVoice != null)
            MasterAudio.StopAllOfSound(playingVoice);
        playingVoice = null;
    }
}
