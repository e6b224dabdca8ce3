// The Player's command interpreter: each typed line drives the engine stand-in, the scene objects or
// the backend stand-in, and prints what it shows. Errors are printed and the next line goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	public class Shell
	{
		readonly TextWriter output;

		public Shell(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>Registers the scenes and prefabs and loads LoadingGui, as the game starts.</summary>
		public void Start()
		{
			// Scenes are registered before LoadLevel so that "LoadingGui" and every scene a later
			// load command names can be found; stepping one frame afterwards, as the load command
			// also does, lets the new scene's objects appear before the first command runs.
			Scenes.Register();
			Application.LoadLevel("LoadingGui");
			Host.Step(1);
		}

		public void Execute(string line)
		{
			// Blank lines and lines starting with # are skipped, so a script of commands can hold
			// its own comments.
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return;
			string[] words = Split(line);
			try
			{
				// A trimmed non-empty line always gives Split at least one word, so words[0]
				// exists; the whole line also goes along so that set, reply, fail and push can
				// take their text with its spaces through Rest.
				Run(words[0], words.Skip(1).ToArray(), line);
			}
			catch (Exception e)
			{
				// A method run through reflection throws its exception wrapped in
				// TargetInvocationException; unwrapping it prints the game's own message, and the
				// shell goes on with the next line.
				if (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				output.WriteLine("error: " + e.Message);
			}
			output.Flush();
		}

		void Run(string command, string[] args, string line)
		{
			switch (command)
			{
				case "frames": Host.Step(int.Parse(args[0])); Clock(); break;
				// Invariant culture makes "0.5" parse the same under any locale.
				case "seconds": Host.RunSeconds(float.Parse(args[0], CultureInfo.InvariantCulture)); Clock(); break;
				case "load": Application.LoadLevel(args[0]); Host.Step(1); break;
				case "call": Result(Call(Find(args[0]), args[1], args.Skip(2).ToArray())); break;
				case "set": Set(args[0], Rest(line, 2)); break;
				case "show": Show(Find(args[0]).transform, 0); break;
				case "get": output.WriteLine(Format(Get(args[0]))); break;
				case "reply": GameSparks.Backend.Reply(args[0], Rest(line, 2)); break;
				case "fail": GameSparks.Backend.Fail(args[0], Rest(line, 2)); break;
				case "push": GameSparks.Backend.Push(Rest(line, 1)); break;
				// Any word other than "up" marks the server down.
				case "server": GameSparks.Backend.Up = args[0] == "up"; break;
				case "sent": foreach (string s in GameSparks.Backend.TakeSent()) output.WriteLine(s); break;
				default: throw new ArgumentException("unknown command " + command);
			}
		}

		/// <summary>What a call answers, when it answers something other than a coroutine.</summary>
		void Result(object value)
		{
			// Coroutines are started by Call and not printed; a null answer prints nothing.
			if (value != null && !(value is IEnumerator))
				output.WriteLine(Format(value));
		}

		void Clock()
		{
			output.WriteLine("frame " + Host.frame + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
		}

		/// <summary>Words split at spaces; "quoted text" and JSON ({...} or [...]) stay one word each.</summary>
		static string[] Split(string line)
		{
			var words = new List<string>();
			int i = 0;
			while (i < line.Length)
			{
				if (char.IsWhiteSpace(line[i])) { i++; continue; }
				int start = i;
				// A word opening with a quote runs to the next quote and loses both quotes; with
				// no closing quote it takes the rest of the line.
				if (line[i] == '"')
				{
					int end = line.IndexOf('"', i + 1);
					end = end < 0 ? line.Length : end;
					words.Add(line.Substring(i + 1, end - i - 1));
					i = end + 1;
					continue;
				}
				int depth = 0;
				bool inString = false;
				for (; i < line.Length; i++)
				{
					char c = line[i];
					// Inside a JSON string a backslash skips the next character, so an escaped
					// quote does not end the string.
					if (inString) { if (c == '\\') i++; else if (c == '"') inString = false; continue; }
					// Quotes start a string only inside brackets, so for reply login {"a": "b c"}
					// the space in "b c" stays in the third word; at depth 0 a quote inside a word
					// is kept as a plain character.
					if (c == '"' && depth > 0) inString = true;
					else if (c == '{' || c == '[') depth++;
					else if (c == '}' || c == ']') depth--;
					else if (char.IsWhiteSpace(c) && depth <= 0) break;
				}
				words.Add(line.Substring(start, i - start));
			}
			return words.ToArray();
		}

		/// <summary>The line after its first n words (a "quoted" one counts as one), as typed (JSON and text keep their spaces).</summary>
		static string Rest(string line, int n)
		{
			string rest = line;
			for (int i = 0; i < n; i++)
			{
				rest = rest.TrimStart();
				// For a quoted word, the cut falls just past its closing quote; with no closing
				// quote IndexOf gives -1, the cut is 0 and nothing is left.
				int space = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOfAny(new[] { ' ', '\t' });
				rest = space <= 0 ? "" : rest.Substring(space);
			}
			rest = rest.Trim();
			// One pair of enclosing quotes is stripped, so push "hi there" pushes hi there.
			return rest.Length > 1 && rest[0] == '"' && rest[rest.Length - 1] == '"' ? rest.Substring(1, rest.Length - 2) : rest;
		}

		static GameObject Find(string path)
		{
			GameObject found = GameObject.Find(path);
			if (found == null)
				throw new ArgumentException("no object " + path);
			return found;
		}

		/// <summary>What a tap does: the named method of each component on the object that has it, as a button or
		/// NGUI message would call it (GameObject.SendMessage); the first one's answer is the call's.</summary>
		public static object Call(GameObject target, string method, string[] args)
		{
			object answer = null;
			bool answered = false;
			foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
			{
				MethodInfo info = null;
				// The search climbs from the component's own type toward MonoBehaviour and stops
				// at the first level that declares a method with this name and argument count, so
				// a subclass's method is chosen over its base's.
				for (Type type = component.GetType(); info == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
					info = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
				// As with SendMessage, components that lack the method are passed over.
				if (info == null)
					continue;
				ParameterInfo[] parameters = info.GetParameters();
				object[] values = new object[args.Length];
				for (int i = 0; i < args.Length; i++)
					values[i] = Convert(args[i], parameters[i].ParameterType);
				object result = info.Invoke(component, values);
				if (result is IEnumerator routine)
					component.StartCoroutine(routine);
				// The first component that has the method gives the answer, even a null one; the
				// methods of later components still run.
				if (!answered)
				{
					answer = result;
					answered = true;
				}
			}
			if (!answered)
				throw new ArgumentException("no method " + method + " with " + args.Length + " arguments on " + target.name);
			return answer;
		}

		static object Convert(string text, Type type)
		{
			// The string case comes first, so "null" passed to a string parameter stays the text
			// "null"; for other reference types it becomes null.
			if (type == typeof(string)) return text;
			if (text == "null" && !type.IsValueType) return null;
			if (type == typeof(bool)) return bool.Parse(text);
			if (type.IsEnum) return Enum.Parse(type, text);
			// A registered prefab of that name wins over a scene object with the same path.
			if (type == typeof(GameObject)) return Host.GetPrefab(text) ?? Find(text);
			if (typeof(SimpleJSON.JSONNode).IsAssignableFrom(type)) return SimpleJSON.JSON.Parse(text);
			if (type == typeof(Map)) return new Map(SimpleJSON.JSON.Parse(text));
			if (type == typeof(UnitDefinition)) return UnitDatabase.instance.GetUnitById(text);
			if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
			if (type.IsClass && text.Contains('/')) return Get(text);
			// A type with a public FromJSON(JSONNode) is built with its parameterless constructor
			// and then filled from the parsed text; anything else goes through ChangeType, for
			// example "12" to 12 for an int.
			MethodInfo read = type.GetMethod("FromJSON", new[] { typeof(SimpleJSON.JSONNode) });
			if (read != null) { object value = Activator.CreateInstance(type); read.Invoke(value, new object[] { SimpleJSON.JSON.Parse(text) }); return value; }
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Types into the input, picks in the popup list or switches the toggle on the object; PATH.MEMBER sets
		/// that public member of the object's component instead (a row's data set before its SetInfo).
		/// </summary>
		static void Set(string path, string value)
		{
			string member = "value";
			int dot = path.LastIndexOf('.');
			// PATH.MEMBER is read as such only when the whole path names no object, so an object
			// whose name holds a dot is still found; for example UI/Row.data with no object of
			// that name sets data on UI/Row.
			if (GameObject.Find(path) == null && dot > 0)
			{
				member = path.Substring(dot + 1);
				path = path.Substring(0, dot);
			}
			GameObject target = Find(path);
			foreach (Component component in target.GetComponents<Component>())
			{
				// The first component with a public property or field of that name takes the
				// value, a property winning over a field; the rest are left alone.
				PropertyInfo property = component.GetType().GetProperty(member);
				FieldInfo field = property == null ? component.GetType().GetField(member) : null;
				Type type = property != null ? property.PropertyType : field?.FieldType;
				if (type == null)
					continue;
				object converted = Convert(value, type);
				if (property != null) property.SetValue(component, converted); else field.SetValue(component, converted);
				return;
			}
			throw new ArgumentException(target.name + " takes no value");
		}

		/// <summary>
		/// These members, in this order, are printed for each component that has any of them.
		/// </summary>
		static readonly string[] shown = { "text", "spriteName", "sprite2D", "sprite", "alpha", "value", "isEnabled" };

		/// <summary>The object and its children as the screen would show them.</summary>
		void Show(Transform node, int depth)
		{
			var line = new StringBuilder(new string(' ', depth * 2)).Append(node.name);
			// activeSelf is the object's own flag, so a child of an inactive parent is printed
			// without the mark.
			if (!node.gameObject.activeSelf)
				line.Append(" (inactive)");
			foreach (Component component in node.GetComponents<Component>())
			{
				if (component is Transform) continue;
				Type type = component.GetType();
				var values = new List<string>();
				foreach (string name in shown)
				{
					PropertyInfo property = type.GetProperty(name);
					FieldInfo field = property == null ? type.GetField(name) : null;
					if (property == null && field == null) continue;
					object value = property != null ? property.GetValue(component) : field.GetValue(component);
					values.Add(name + "=" + Format(value));
				}
				if (values.Count > 0)
					line.Append(" [").Append(type.Name).Append(' ').Append(string.Join(" ", values)).Append(']');
			}
			output.WriteLine(line);
			// Children print depth first, each indented two more spaces, inactive ones included.
			foreach (Transform child in node)
				Show(child, depth + 1);
		}

		/// <summary>TYPE.MEMBER[.MEMBER ...]: a static member of a game or stand-in type, then members of its value;
		/// or PATH.COMPONENT[.MEMBER ...] (a PATH with a '/'): that component of the object, then members of it.</summary>
		public static object Get(string path)
		{
			string[] parts = path.Split('.');
			int n = parts.Length - 1;
			object value;
			// A path with '/' names an object and then a component type, as in
			// UI/Gold.UILabel.text; n = 1 makes member reading start at the third part.
			if (parts[0].Contains('/'))
			{
				n = 1;
				value = Find(parts[0]).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[1]) ?? throw new ArgumentException("no " + parts[1] + " on " + parts[0]);
			}
			else
			{
				// The longest dotted prefix that names a type is taken: for GameSparks.Backend.Up,
				// "GameSparks.Backend" is tried first and found, then Up is read as its static
				// member.
				while (n >= 1 && FindType(string.Join(".", parts.Take(n))) == null)
					n--;
				if (n < 1)
					throw new ArgumentException("no type in " + path);
				value = Member(FindType(string.Join(".", parts.Take(n))), null, parts[n]);
			}
			for (int i = n + 1; i < parts.Length; i++)
				value = value == null ? throw new NullReferenceException(string.Join(".", parts.Take(i)) + " is null") : Member(value.GetType(), value, parts[i]);
			return value;
		}

		static readonly Assembly[] assemblies = { typeof(GameTime).Assembly, typeof(Host).Assembly };

		static Type FindType(string name)
		{
			foreach (Assembly assembly in assemblies)
			{
				Type type = assembly.GetType(name);
				if (type != null) return type;
			}
			// A name not found as given is tried again under each of these namespaces in turn.
			foreach (Assembly assembly in assemblies)
				foreach (string space in new[] { "UnityEngine.", "OBREZA.", "GameSparks.", "GameSparks.Core." })
				{
					Type type = assembly.GetType(space + name);
					if (type != null) return type;
				}
			return null;
		}

		static object Member(Type type, object target, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
			// Lists are indexed by a numeric part and dictionaries by the part's text; otherwise a
			// property, a field, then a parameterless method is looked up, public or not,
			// including inherited statics.
			if (target is IList list && int.TryParse(name, out int index)) return list[index];
			if (target is IDictionary dictionary) return dictionary[name];
			PropertyInfo property = type.GetProperty(name, flags);
			if (property != null) return property.GetValue(target);
			FieldInfo field = type.GetField(name, flags);
			if (field != null) return field.GetValue(target);
			MethodInfo method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
			if (method != null) return method.Invoke(target, null);
			throw new ArgumentException(type.Name + " has no " + name);
		}

		static string Format(object value)
		{
			if (value == null) return "null";
			if (value is string s) return s;
			// SimpleJSON values print as their own text, ahead of the collection cases below.
			if (value.GetType().Namespace == "SimpleJSON") return value.ToString();
			if (value is float f) return f.ToString(CultureInfo.InvariantCulture);
			if (value is double d) return d.ToString(CultureInfo.InvariantCulture);
			if (value is IDictionary dictionary)
				return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(dictionary[k]))) + "}";
			// Components are excluded so that a Transform, which enumerates its children, prints
			// as itself and not as a list.
			if (value is IEnumerable items && !(value is Component))
				return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
			return value.ToString();
		}
	}
}
