/*
 * Loads the general-illustrations table into a static dictionary keyed by
 * general_collection_effect_name; each row holds a required quality, a required count and a
 * buff_table_id. Initialize builds and stores each row once. GetInstance, HasInstance, Find and
 * GetCount read the dictionary until TransitionToExternalMode optionally dumps it, empties it and
 * routes GetInstance to a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: general_illustrations.gds; type: basetable;

	public sealed class general_illustrations
	{
		//---------------Fields in GDS file
		public string general_collection_effect_name;
		public int need_general_quality;
		public int need_general_count;
		public int buff_table_id;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, general_illustrations> _dict_ = new Dictionary<string, general_illustrations>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Only the first call loads. A duplicate name throws ArgumentException partway through,
		/// leaving the added rows in place and the flag unset.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				general_illustrations instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static general_illustrations CreateInstance(string[] objArr)
		{
			general_illustrations instance = new general_illustrations();
			// Column 0 is interned and becomes the dictionary key; columns 1 to 3 are integers.
			instance.general_collection_effect_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			instance.need_general_quality = CSVParser.GetAsInt(objArr[1]);
			instance.need_general_count = CSVParser.GetAsInt(objArr[2]);
			instance.buff_table_id = CSVParser.GetAsInt(objArr[3]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return general_collection_effect_name;
		}
		public delegate bool general_illustrationsFilter(general_illustrations obj);
		public static List<general_illustrations> Find(general_illustrationsFilter filter)
		{
			// Throws once a hook is set; otherwise the filter is called once per stored row, in
			// dictionary enumeration order.
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<general_illustrations> retLst = new List<general_illustrations>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(string general_collection_effect_name)
		{
			
			// Only the local dictionary is checked, so this returns false for every name after
			// external mode.
			string keyInDict = general_collection_effect_name.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static general_illustrations GetInstance(string general_collection_effect_name)
		{
			if (!_isInited_) { return null; }
			string keyInDict = general_collection_effect_name.ToString();
			if (_externalDataSource_ != null)
			{
				// The hook's answer is cast with as, so an object of another type yields null.
				return _externalDataSource_(typeof(general_illustrations), keyInDict) as general_illustrations;
			}
			general_illustrations instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为general_illustrations的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			// Set before the dump, so a dumper that throws leaves the hook set and the dictionary
			// unchanged.
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, general_illustrations> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(general_illustrations), keyLst, objLst);
			}
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
	}
}
