// Stand-in for UnityEngine.Resources. The Resources folder is Resources/ in the data folder
// (Application.streamingAssetsPath: data/ under GAME_DATA_DIR or the working directory). A file there ("name" matches "name.*") loads as a
// TextAsset. A GameObject (prefab) loads from its prefab file "name.prefab.json" (see PrefabFile); one that
// is not on disk loads as a blank placeholder template named like the prefab: out of the scene, used
// through Instantiate. Other asset types that are missing load as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(Application.streamingAssetsPath, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + ":" + path;
			if (s_Loaded.TryGetValue(key, out var cached) && cached) return cached;
			Object asset = null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null) asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			}
			if (asset == null && type.IsAssignableFrom(typeof(GameObject)))
			{
				string name = path.Substring(path.LastIndexOf('/') + 1);
				string prefab = Path.Combine(Root, path + ".prefab.json");
				asset = File.Exists(prefab) ? PrefabFile.Load(prefab, name) : Placeholders.NewTemplate(name);
			}
			if (asset != null) s_Loaded[key] = asset;
			return asset;
		}

		// All assets of a type in a folder: the text files there; no other kind is on disk.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			string dir = Path.Combine(Root, path);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir))
					if (Load(path + "/" + Path.GetFileNameWithoutExtension(f), typeof(TextAsset)) is T t) list.Add(t);
			return list.ToArray();
		}

		public static void UnloadUnusedAssets() { s_Loaded.Clear(); }

		// "a/b" is the file a/b itself or a/b.<extension>.
		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			if (File.Exists(full)) return full;
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) return f;
			return null;
		}
	}

	// Placeholder objects stand for prefabs that are missing: GetComponent of an absent component adds it,
	// and a component added to one gets a blank placeholder child for each serialized field (public or
	// [SerializeField]) of a GameObject or Component type that is unset, named like the field; arrays and
	// lists of those become empty. Nothing else is filled in.
	internal static class Placeholders
	{
		const int MaxDepth = 3;
		static readonly List<Type> s_Filling = new List<Type>();

		internal static GameObject NewTemplate(string name)
		{
			return new GameObject(name, true) { m_Placeholder = true };
		}

		// A mediator (the game's IMediator) is never part of a prefab: the game attaches it at run time.
		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(Transform)
				&& type.GetInterface("IMediator") == null;
		}

		// given: fields a prefab file set (even to null), which stay as they are.
		internal static void FillFields(Component c, ICollection<string> given = null)
		{
			Type type = c.GetType();
			if (s_Filling.Count >= MaxDepth || s_Filling.Contains(type)) return;
			s_Filling.Add(type);
			try
			{
				for (Type t = type; t != null && !Cloner.IsCore(t); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (IsSerialized(f) && f.GetValue(c) == null && (given == null || !given.Contains(f.Name))) Fill(c, f);
			}
			finally { s_Filling.Remove(type); }
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.IsPublic) return true;
			foreach (var a in f.GetCustomAttributes(true)) if (a.GetType().Name == "SerializeField") return true;
			return false;
		}

		static void Fill(Component owner, FieldInfo f)
		{
			Type ft = f.FieldType;
			if (ft == typeof(GameObject)) f.SetValue(owner, NewChild(owner, f.Name));
			else if (ft == typeof(Transform)) f.SetValue(owner, NewChild(owner, f.Name).transform);
			else if (CanAdd(ft)) f.SetValue(owner, NewChild(owner, f.Name).AddComponent(ft));
			else if (ft.IsArray && IsObjectType(ft.GetElementType())) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(ft.GetGenericArguments()[0]))
				f.SetValue(owner, Activator.CreateInstance(ft));
		}

		static bool IsObjectType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

		static GameObject NewChild(Component owner, string name)
		{
			var go = new GameObject(name, owner.gameObject.m_Template) { m_Placeholder = true };
			go.transform.SetParent(owner.transform, false);
			return go;
		}
	}
}
