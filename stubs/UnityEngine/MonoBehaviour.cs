// Stand-in for the Unity engine: MonoBehaviour (lifecycle flags, coroutines, print).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledCalled, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName);
            // Every parameter of the found method gets null here, while Unity's string overload
            // passes its single optional value argument.
            return m == null ? null : Coroutine.Start(this, (IEnumerator)m.Invoke(this, new object[m.GetParameters().Length]), methodName);
        }

        public void StopCoroutine(string methodName) { Coroutine.Stop(c => c.owner == this && c.method == methodName); }
        public void StopCoroutine(Coroutine routine) { Coroutine.Stop(c => c == routine); }
        public void StopAllCoroutines() { Coroutine.Stop(c => c.owner == this); }
    }
}
