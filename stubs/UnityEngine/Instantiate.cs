// Stand-in for Unity's Instantiate: a deep clone of a GameObject hierarchy. Each component is copied
// field by field (public and private, as Unity serializes them): values and strings as they are,
// references to objects inside the cloned hierarchy remapped to the clones, arrays, List<T> and
// [Serializable] classes copied; delegates, readonly and [NonSerialized] fields of components and System collections
// other than List<T> keep the clone's own initial value. The clone wakes (Awake/OnEnable) when done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Skip = new object();

		// The engine's own base types, whose fields Instantiate handles itself.
		internal static bool IsCore(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		internal static Object Clone(Object original)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map, visited);
			root.RefreshLive();
			return map[original];
		}

		// New objects and components for the hierarchy, no fields copied and nothing woken yet.
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, m_Placeholder = src.m_Placeholder };
			go.m_ActiveSelf = src.activeSelf;
			go.m_Removed.AddRange(src.m_Removed);
			go.transform.CopyLocal(src.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.m_Children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, Dictionary<object, object> visited, bool nested = false)
		{
			for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if ((f.IsInitOnly && !nested) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
					object v = Copy(f.GetValue(from), map, visited);
					if (v != Skip) f.SetValue(to, v);
				}
		}

		static object Copy(object v, Dictionary<Object, Object> map, Dictionary<object, object> visited)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate) return Skip;
			if (visited.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				// A table of several dimensions (string[3, 3]) holds plain values: copied as it is.
				if (a.Rank > 1) return visited[v] = a.Clone();
				var arr = Array.CreateInstance(t.GetElementType(), a.Length);
				visited[v] = arr;
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), map, visited); arr.SetValue(e == Skip ? null : e, i); }
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				visited[v] = list;
				foreach (object item in (IList)v) { object e = Copy(item, map, visited); list.Add(e == Skip ? null : e); }
				return list;
			}
			if (t.IsValueType) return v;	// a struct: copied as it is
			if (!t.IsDefined(typeof(SerializableAttribute), false) || (t.Namespace != null && t.Namespace.StartsWith("System"))) return Skip;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			visited[v] = copy;
			CopyFields(v, copy, t, map, visited, true);
			return copy;
		}
	}
}
