// Stand-in for the Unity engine: coroutines and what they can yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal Component owner;
        internal string method;
        IEnumerator routine;
        internal bool done, endOfFrame;
        int frame;
        float until;
        Func<bool> ready;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal static Coroutine Start(Component owner, IEnumerator routine, string method)
        {
            if (owner.go == null || !owner.go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            all.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in all.FindAll(match)) c.done = true;
            all.RemoveAll(match);
        }

        void Advance()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more)
                {
                    done = true;
                    all.Remove(this);
                    foreach (Coroutine w in waiters.ToArray()) if (!w.done) w.Advance();
                    return;
                }
                object y = routine.Current;
                frame = Host.frame;
                endOfFrame = y is WaitForEndOfFrame;
                ready = null;
                until = y is WaitForSeconds s ? Time.time + s.seconds : 0f;
                Coroutine inner = y as Coroutine ?? (y is IEnumerator e2 ? Start(owner, e2, null) : null);
                if (inner != null)
                {
                    if (inner.done) continue;
                    inner.waiters.Add(this);
                    ready = () => false;
                }
                else if (y is AsyncOperation op) ready = () => op.isDone;
                else if (y is WWW www) ready = () => www.isDone;
                return;
            }
        }

        internal static void Resume(bool atEndOfFrame)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done || c.endOfFrame != atEndOfFrame) continue;
                bool go = c.ready != null ? c.ready() : atEndOfFrame || c.frame < Host.frame && Time.time >= c.until;
                if (go) c.Advance();
            }
        }
    }
}
