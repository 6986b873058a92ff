// Game server stand-in: the resource packs served to the client's FileMirror, computed from the files under data/.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using System.Text.Json;

	// A pack is one folder of data/: GDS tables (data/gds), locale strings (data/locale), asset
	// bundles (data/assetbundle, only if present). Its descriptor is a JSON object mapping each file
	// name to "<md5>_<size>"; /get_resource gives, per FileMirrorDef.FileCategory value, the
	// descriptor's name, md5 and the pack's url path. The client then fetches the descriptor at
	// <path>/<index> and each file at <path>/<name>/<md5>_<size> (GDS) or <path>/<md5>_<size>
	// (LOCALE, ASSET_BUNDLE), as GStatusDownLoad's url patchers build them.
	public class ResourcePacks
	{
		public const string GdsDir = "gds";
		public const string LocaleDir = "locale";
		public const string BundleDir = "assetbundle";
		public const string IndexName = "index.json";

		public class Pack
		{
			public int Category;       // FileMirrorDef.FileCategory: GDS 0, LOCALE 1, ASSET_BUNDLE 2
			public string Dir;         // folder under data/
			public string Path { get { return "/" + Dir; } }
			public SortedDictionary<string, string> Entries = new SortedDictionary<string, string>(StringComparer.Ordinal); // name -> md5_size
			public Dictionary<string, string> Files = new Dictionary<string, string>(); // md5_size -> full file path
			public string Descriptor;  // JSON text
			public string DescriptorMd5;
		}

		readonly string m_DataDir;

		public ResourcePacks(string dataDir)
		{
			m_DataDir = dataDir;
		}

		// Read afresh on each call, so edits under data/ show at once and the md5s never go stale.
		public List<Pack> Scan()
		{
			var packs = new List<Pack>();
			AddPack(packs, 0, GdsDir, true);
			AddPack(packs, 1, LocaleDir, true);
			AddPack(packs, 2, BundleDir, false);
			return packs;
		}

		void AddPack(List<Pack> packs, int category, string dir, bool always)
		{
			string full = Path.Combine(m_DataDir, dir);
			if (!Directory.Exists(full) && !always) return;
			var pack = new Pack { Category = category, Dir = dir };
			if (Directory.Exists(full))
			{
				foreach (string file in Directory.GetFiles(full))
				{
					string name = Path.GetFileName(file);
					if (name.StartsWith(".")) continue;
					byte[] bytes = File.ReadAllBytes(file);
					string storage = Md5(bytes) + "_" + bytes.Length;
					pack.Entries[name] = storage;
					pack.Files[storage] = file;
				}
			}
			pack.Descriptor = JsonSerializer.Serialize(pack.Entries);
			pack.DescriptorMd5 = Md5(Encoding.UTF8.GetBytes(pack.Descriptor));
			packs.Add(pack);
		}

		// The JSON of /get_resource: {"0": {index, md5, path}, "1": {...}}.
		public string ResourceIndexJson(List<Pack> packs)
		{
			var map = new SortedDictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
			foreach (var p in packs)
				map[p.Category.ToString()] = new Dictionary<string, string>
				{
					{ "index", IndexName },
					{ "md5", p.DescriptorMd5 },
					{ "path", p.Path },
				};
			return JsonSerializer.Serialize(map);
		}

		// The bytes for a url path under a pack, or null: the descriptor, a stored file by
		// <md5>_<size> (with or without the raw name before it), or a raw file by name.
		public byte[] Find(List<Pack> packs, string urlPath, out string what)
		{
			what = null;
			foreach (var p in packs)
			{
				if (!urlPath.StartsWith(p.Path + "/")) continue;
				string rest = urlPath.Substring(p.Path.Length + 1);
				if (rest == IndexName)
				{
					what = p.Dir + " descriptor";
					return Encoding.UTF8.GetBytes(p.Descriptor);
				}
				string[] parts = rest.Split('/');
				string file;
				if (parts.Length == 1 && p.Files.TryGetValue(parts[0], out file))
				{
					what = p.Dir + " file " + Path.GetFileName(file);
					return File.ReadAllBytes(file);
				}
				string entry;
				if (parts.Length == 2 && p.Entries.TryGetValue(parts[0], out entry) && entry == parts[1])
				{
					what = p.Dir + " file " + parts[0];
					return File.ReadAllBytes(p.Files[entry]);
				}
				if (parts.Length == 1 && p.Entries.TryGetValue(parts[0], out entry))
				{
					what = p.Dir + " raw file " + parts[0];
					return File.ReadAllBytes(p.Files[entry]);
				}
			}
			return null;
		}

		public static string Md5(byte[] bytes)
		{
			byte[] hash = MD5.HashData(bytes);
			var sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}
