/*
 * Loads the general-level table, which maps each general_lv to a general_exp, into a static
 * dictionary keyed by the level's decimal text. Initialize builds the rows once, and lookups by
 * int level convert it with ToString to match; for example, level 20 is stored and found as "20".
 * TransitionToExternalMode clears the dictionary and makes GetInstance use a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: general_level.gds; type: basetable;

	public sealed class general_level
	{
		//---------------Fields in GDS file
		public int general_lv;
		public int general_exp;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, general_level> _dict_ = new Dictionary<string, general_level>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Loads once. A repeated level throws ArgumentException, leaving the earlier rows stored
		/// and the flag unset.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				general_level instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static general_level CreateInstance(string[] objArr)
		{
			general_level instance = new general_level();
			instance.general_lv = CSVParser.GetAsInt(objArr[0]);
			// Both columns are parsed as integers; a row with fewer than two cells throws
			// IndexOutOfRangeException.
			instance.general_exp = CSVParser.GetAsInt(objArr[1]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return general_lv.ToString();
		}
		public delegate bool general_levelFilter(general_level obj);
		public static List<general_level> Find(general_levelFilter filter)
		{
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<general_level> retLst = new List<general_level>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(int general_lv)
		{
			
			// Has no init or hook check, so it returns false for every level after external mode
			// has cleared the dictionary.
			string keyInDict = general_lv.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static general_level GetInstance(int general_lv)
		{
			// Returns null before Initialize. With a hook set, it returns the hook's answer cast
			// by as; otherwise a missing level throws.
			if (!_isInited_) { return null; }
			string keyInDict = general_lv.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(general_level), keyInDict) as general_level;
			}
			general_level instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为general_level的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				// Keys and rows share indices in the lists handed to the dumper.
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, general_level> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(general_level), keyLst, objLst);
			}
			_dict_.Clear();
		}
		/// <summary>
		/// Counts only the local rows, so it is 0 after TransitionToExternalMode.
		/// </summary>
		public static int GetCount() { return _dict_.Count; }
	}
}
