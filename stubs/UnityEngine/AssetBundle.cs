// Stand-in for Unity's AssetBundle. Unity's bundle format is not read here: a bundle file is a zip
// archive whose entries are its assets, and text entries load as TextAsset; no other asset kind is on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		// Null when the file is missing or not a bundle, as in Unity.
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			try
			{
				var bundle = new AssetBundle { name = Path.GetFileName(path) };
				using (ZipArchive zip = ZipFile.OpenRead(path))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (var s = e.Open())
						using (var ms = new MemoryStream())
						{
							s.CopyTo(ms);
							bundle.m_Entries[e.FullName] = ms.ToArray();
						}
					}
				return bundle;
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + path + "'.");
				return null;
			}
		}

		public string[] GetAllAssetNames() { return new List<string>(m_Entries.Keys).ToArray(); }

		// The entry named so, or named so plus an extension.
		public Object LoadAsset(string name, Type type)
		{
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (var kv in m_Entries)
			{
				string key = kv.Key;
				if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.ChangeExtension(key, null), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase))
					return new TextAsset(Path.GetFileNameWithoutExtension(key), kv.Value);
			}
			return null;
		}
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public void Unload(bool unloadAllLoadedObjects) { m_Entries.Clear(); }
	}
}
