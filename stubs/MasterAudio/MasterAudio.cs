// Stand-in for the audio device (the MasterAudio plug-in): nothing is heard; each sound played is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
    /// <summary>Every sound group name played, in order (clear it between tests).</summary>
    public static readonly List<string> playedSounds = new List<string>();

    public static bool PlaySoundAndForget(string sType)
    {
        playedSounds.Add(sType);
        Debug.Log("MasterAudio: play " + sType);
        return true;
    }

    public static void StopAllOfSound(string sType)
    {
        Debug.Log("MasterAudio: stop " + sType);
    }
}
