// Stand-in for the Unity engine: Instantiate, cloning a whole hierarchy and pointing references inside it at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a hierarchy by creating fresh components of the same types. It then copies their
    /// fields, pointing any reference to an object inside the source at its clone, and wakes the
    /// new root only after building has finished.
    /// </summary>
    static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Action<Transform> place)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { Object copy = original.CloneSelf(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Host.building++;
            GameObject root;
            try
            {
                root = Tree(src, null, map);
                foreach (KeyValuePair<object, object> pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
                root.name = src.name + "(Clone)";
                root.transform.position = src.transform.position;
                root.transform.rotation = src.transform.rotation;
                place?.Invoke(root.transform);
            }
            finally { Host.building--; }
            Host.Wake(root);
            return (Object)map[original];
        }

        static GameObject Tree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
                if (!(c is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            foreach (Transform child in src.transform) Tree(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                if (t != typeof(MonoBehaviour))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (t.Assembly != engine && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
                    object v = Map(f.GetValue(from), map, false);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        static object Map(object v, Dictionary<object, object> map, bool keepOthers)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            // Unity serializes no delegates, so its copies start with empty handler lists. Here a
            // delegate field is skipped, but a delegate inside a list or array is kept, and Rebind
            // aims it at the cloned component or at a copy of a lambda's captures that refer into
            // the hierarchy.
            if (v is Delegate d) return Rebind(d, map);
            Type type = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map, true), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) list.Add(Map(e, map, true));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, type, map);
                return copy;
            }
            return keepOthers ? v : Skip;
        }

        /// <summary>A handler (an NGUI event delegate) aimed at the clones: its target, or the captures of a lambda.</summary>
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            object target = d.Target;
            if (target is Object) target = Map(target, map, true);
            else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(target.GetType());
                bool moved = false;
                foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object was = f.GetValue(target), now = Map(was, map, true);
                    moved |= now != was;
                    f.SetValue(copy, now);
                }
                if (moved) target = copy;
            }
            return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }
    }
}
