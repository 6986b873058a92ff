// Stand-in for Unity's serialized prefabs: a prefab on disk is a JSON file <Resources>/<path>.prefab.json.
// Format: one node object for the root:
//   { "name": "Btn", "active": false,              (a prefab's root is named like the prefab; active: default true)
//     "components": { "TypeName": { "member": value, ... }, ... },   (a component type by name, any loaded assembly;
//                                                                    "TypeName": null: not on it, not made up either)
//     "children": [ node, ... ] }
// A member is a field (any access) or a settable property of the component. Values, by the member's type:
// numbers, bools, strings, enums by name; structs (Color, Vector3...) as an array of numbers (their
// constructor) or an object of members; a blank asset (a Material) as the array of its constructor's
// arguments ([null]: no shader); arrays and List<T> as JSON arrays; an Object (GameObject,
// Transform, a component) as "@path" or "@path:TypeName", a path of child names below the root ("@" is
// the root itself), or as "path", another asset by its Resources path (a prefab: the member's component
// of it; a prefab missing on disk is a placeholder); an asset that is neither also as an object of members
// (an animator's controller and its clips); other classes (EventDelegate...) as an object of members, set the same way.
// What the file does not give follows the placeholder rules (see Resources): the built objects are placeholders
// (a member the file sets to null stays null).
// A scene (Application.LoadLevel) is <data>/Scenes/<scene>.scene.json: a JSON array of such root nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class PrefabFile
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// The template of the prefab in a file, with the given name.
		internal static GameObject Load(string file, string name)
		{
			using (var doc = Parse(file)) return Build(doc.RootElement, name);
		}

		// A scene file (<data>/Scenes/<scene>.scene.json) is a JSON array of root nodes, each one built
		// like a prefab (references stay inside their root); the roots come out as templates.
		internal static List<GameObject> LoadScene(string file)
		{
			var roots = new List<GameObject>();
			using (var doc = Parse(file))
				foreach (var node in doc.RootElement.EnumerateArray()) roots.Add(Build(node, "GameObject"));
			return roots;
		}

		static JsonDocument Parse(string file)
		{
			return JsonDocument.Parse(System.IO.File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		}

		static GameObject Build(JsonElement node, string name)
		{
			var values = new List<KeyValuePair<Component, JsonElement>>();
			GameObject root = Build(node, name, null, values);
			foreach (var pair in values)
				foreach (var m in pair.Value.EnumerateObject()) Set(pair.Key, m.Name, m.Value, root);
			foreach (var pair in values)
			{
				var given = new List<string>();
				foreach (var m in pair.Value.EnumerateObject()) given.Add(m.Name);
				Placeholders.FillFields(pair.Key, given);
			}
			return root;
		}

		// The objects and their components; member values are set once the whole tree stands.
		static GameObject Build(JsonElement node, string name, Transform parent, List<KeyValuePair<Component, JsonElement>> values)
		{
			if (node.TryGetProperty("name", out var n)) name = n.GetString();
			var go = new GameObject(name, true) { m_Placeholder = false };
			if (parent != null) go.transform.SetParent(parent, false);
			if (node.TryGetProperty("active", out var a)) go.m_ActiveSelf = a.GetBoolean();
			if (node.TryGetProperty("components", out var comps))
				foreach (var c in comps.EnumerateObject())
				{
					Type type = FindType(c.Name);
					if (type == null) throw new Exception("prefab " + name + ": no component type " + c.Name);
					if (c.Value.ValueKind == JsonValueKind.Null) { go.m_Removed.Add(type); continue; }
					// One that a RequireComponent of an earlier one added already counts.
					Component comp = go.GetComponent(type);
					if (comp == null || comp.GetType() != type) comp = go.AddComponent(type);
					values.Add(new KeyValuePair<Component, JsonElement>(comp, c.Value));
				}
			if (node.TryGetProperty("children", out var children))
				foreach (var child in children.EnumerateArray()) Build(child, null, go.transform, values);
			go.m_Placeholder = true;
			return go;
		}

		// Sets a field or property by name on an object.
		static void Set(object target, string member, JsonElement value, GameObject root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
			}
			throw new Exception("prefab " + root.name + ": " + target.GetType().Name + " has no member " + member);
		}

		static object Convert(JsonElement v, Type type, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String) return Reference(v.GetString(), type, root);
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				var arr = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
				int i = 0;
				foreach (var e in v.EnumerateArray()) arr.SetValue(Convert(e, type.GetElementType(), root), i++);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var e in v.EnumerateArray()) list.Add(Convert(e, type.GetGenericArguments()[0], root));
				return list;
			}
			if (v.ValueKind == JsonValueKind.Array)
			{
				// A struct by its constructor of that many numbers.
				int count = v.GetArrayLength();
				foreach (var ctor in type.GetConstructors())
				{
					ParameterInfo[] ps = ctor.GetParameters();
					if (ps.Length != count) continue;
					var args = new object[count];
					int i = 0;
					foreach (var e in v.EnumerateArray()) { args[i] = Convert(e, ps[i].ParameterType, root); i++; }
					return ctor.Invoke(args);
				}
				throw new Exception("prefab " + root.name + ": no constructor of " + type.Name + " takes " + count + " values");
			}
			object obj = type.GetConstructor(Members, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			foreach (var m in v.EnumerateObject()) Set(obj, m.Name, m.Value, root);
			return obj;
		}

		// "@path" or "@path:TypeName": an object or component inside the prefab; any other string is the
		// Resources path of an asset (for a component: that component of the prefab there).
		static Object Reference(string s, Type type, GameObject root)
		{
			if (!s.StartsWith("@"))
			{
				if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Resources.Load(s, type);
				var prefab = (GameObject)Resources.Load(s, typeof(GameObject));
				if (type == typeof(GameObject)) return prefab;
				Component comp = prefab.GetComponent(type);
				if (comp == null && prefab.m_Placeholder && Placeholders.CanAdd(type)) comp = prefab.AddComponent(type);
				if (comp == null) throw new Exception("prefab " + root.name + ": no " + type.Name + " on prefab " + s);
				return comp;
			}
			s = s.Substring(1);
			int colon = s.IndexOf(':');
			string path = colon < 0 ? s : s.Substring(0, colon);
			Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (t == null) throw new Exception("prefab " + root.name + ": no object @" + path);
			if (colon >= 0) type = FindType(s.Substring(colon + 1));
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			Component c = type == null ? null : t.gameObject.GetComponent(type);
			if (c == null) throw new Exception("prefab " + root.name + ": no " + s.Substring(colon + 1) + " on @" + path);
			return c;
		}

		// A component type by full name, or by short name, across the loaded assemblies.
		static Type FindType(string name)
		{
			if (s_Types.TryGetValue(name, out var found)) return found;
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var asm in asms)
			{
				Type t = asm.GetType(name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
			}
			if (found == null)
				foreach (var asm in asms)
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (var t in types) if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
					if (found != null) break;
				}
			s_Types[name] = found;
			return found;
		}
	}
}
