// Stand-in for Unity's PlayerPrefs: int and string values by key, kept in
// <persistentDataPath>/PlayerPrefs.json, loaded on first use, written by Save() and at process exit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, object> s_Values;
		static string s_File;
		static bool s_Dirty;

		class Stored
		{
			public Dictionary<string, int> ints { get; set; }
			public Dictionary<string, string> strings { get; set; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_File = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				var values = new Dictionary<string, object>();
				if (File.Exists(s_File))
				{
					var st = JsonSerializer.Deserialize<Stored>(File.ReadAllText(s_File));
					if (st.ints != null) foreach (var kv in st.ints) values[kv.Key] = kv.Value;
					if (st.strings != null) foreach (var kv in st.strings) values[kv.Key] = kv.Value;
				}
				s_Values = values;
				AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
				return s_Values;
			}
		}

		static void Set(string key, object value)
		{
			lock (s_Lock) { Values[key] = value; s_Dirty = true; }
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		/// <summary>
		/// Only int and string values are kept here, while Unity's PlayerPrefs also has SetFloat
		/// and GetFloat.
		/// </summary>
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_Lock) { if (Values.Remove(key)) s_Dirty = true; } }
		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); s_Dirty = true; } }

		public static void Save()
		{
			lock (s_Lock)
			{
				if (s_Values == null || !s_Dirty) return;
				var st = new Stored { ints = new Dictionary<string, int>(), strings = new Dictionary<string, string>() };
				foreach (var kv in s_Values)
				{
					if (kv.Value is int i) st.ints[kv.Key] = i;
					else st.strings[kv.Key] = (string)kv.Value;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(s_File));
				File.WriteAllText(s_File, JsonSerializer.Serialize(st, new JsonSerializerOptions { WriteIndented = true }));
				s_Dirty = false;
			}
		}
	}
}
