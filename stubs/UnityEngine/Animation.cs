// Stand-in for the Unity engine: Animation, Animator (state plus host-set events) and AnimationCurve.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Records only the last clip or state asked for: Play always returns true, and Animator runs
    /// no state machine.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        public string clip = "";
        string playing;

        public bool isPlaying { get { return playing != null; } }
        public bool IsPlaying(string name) { return playing == name; }
        public bool Play() { return Play(clip); }
        public bool Play(string animation) { playing = animation; return true; }
        public void Stop() { playing = null; }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class Event { public string state, function; public float time; }

        public List<Event> events = new List<Event>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public string state { get; private set; }

        /// <summary>Host side: once `time` seconds pass after SetTrigger(state)/Play(state), SendMessage(function) on this object.</summary>
        public void AddEvent(string state, float time, string function) { events.Add(new Event { state = state, time = time, function = function }); }

        /// <summary>
        /// Unlike Unity, a trigger here also jumps straight to the state with the same name and
        /// starts its events.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; Play(name); }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

        public void Play(string stateName)
        {
            state = stateName;
            foreach (Event e in events)
                if (e.state == stateName) Coroutine.Start(this, Fire(e), null);
        }

        IEnumerator Fire(Event e)
        {
            yield return new WaitForSeconds(e.time);
            if (enabled) SendMessage(e.function, SendMessageOptions.DontRequireReceiver);
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Interpolates linearly between keys, so keys (0,0) and (2,10) give 5 at time 1, whereas
        /// Unity's curve follows the keys' tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }
}
