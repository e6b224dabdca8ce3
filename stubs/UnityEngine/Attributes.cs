// Stand-in for the Unity engine: the inspector and component attributes the scripts carry.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type requiredComponent;
        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }
}

namespace UnityEngine.UI
{
    /// <summary>Placeholder so that `using UnityEngine.UI;` compiles; nothing uses it.</summary>
    public sealed class Placeholder { }
}
