// Helpers the scene builders share: what the scene files would hold, set up in code.
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>A component on a new child of parent named name, or on parent itself when name is null.</summary>
		static T Add<T>(Object parent, string name) where T : Component
		{
			GameObject at = parent is GameObject go ? go : ((Component)parent).gameObject;
			if (name != null)
			{
				var child = new GameObject(name);
				child.transform.SetParent(at.transform, false);
				at = child;
			}
			return at.AddComponent<T>();
		}

		/// <summary>An alpha tween from 'from' to 'to' on the panel, waiting to be played.</summary>
		static TweenAlpha Tween(UIPanel panel, float from, float to)
		{
			TweenAlpha tween = Add<TweenAlpha>(panel, null);
			tween.from = from;
			tween.to = to;
			tween.value = from;
			tween.enabled = false;
			return tween;
		}

		/// <summary>Sets a serialized private field, as the scene file would.</summary>
		static void Wire(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
