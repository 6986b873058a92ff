/*
 * Loads the general-fragment table into a static dictionary keyed by general_fragment_name; each
 * row has three interned string columns and two integer columns. Initialize fills the dictionary
 * once from string rows, and GetInstance, HasInstance, Find and GetCount serve from it.
 * TransitionToExternalMode can pass every key and row to a dumper, then clears the dictionary so
 * that GetInstance consults the hook and Find throws.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: general_fragment_state.gds; type: basetable;

	public sealed class general_fragment_state
	{
		//---------------Fields in GDS file
		public string general_fragment_name;
		public string fragment_matching_general;
		public string general_fragment_icon;
		public int generl_exchange_fragment;
		public int general_fragment_value;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, general_fragment_state> _dict_ = new Dictionary<string, general_fragment_state>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Loads once. A repeated fragment name throws ArgumentException from Add, keeping the rows
		/// added so far and leaving the flag false.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				general_fragment_state instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static general_fragment_state CreateInstance(string[] objArr)
		{
			general_fragment_state instance = new general_fragment_state();
			// Interning makes rows with the same text share one string instance.
			instance.general_fragment_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			instance.fragment_matching_general = string.Intern(CSVParser.GetAsString(objArr[1]));
			instance.general_fragment_icon = string.Intern(CSVParser.GetAsString(objArr[2]));
			instance.generl_exchange_fragment = CSVParser.GetAsInt(objArr[3]);
			instance.general_fragment_value = CSVParser.GetAsInt(objArr[4]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			// Keys are compared with the default ordinal, case-sensitive string comparer, so names
			// that differ only in case are separate rows.
			return general_fragment_name;
		}
		public delegate bool general_fragment_stateFilter(general_fragment_state obj);
		public static List<general_fragment_state> Find(general_fragment_stateFilter filter)
		{
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<general_fragment_state> retLst = new List<general_fragment_state>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(string general_fragment_name)
		{
			
			// A null name throws NullReferenceException from ToString; otherwise only the local
			// dictionary is checked.
			string keyInDict = general_fragment_name.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static general_fragment_state GetInstance(string general_fragment_name)
		{
			if (!_isInited_) { return null; }
			string keyInDict = general_fragment_name.ToString();
			// The hook receives the table type and the key, and a result of another type comes
			// back as null through as.
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(general_fragment_state), keyInDict) as general_fragment_state;
			}
			general_fragment_state instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为general_fragment_state的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				// Built in step, so each key lines up with its object by index.
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, general_fragment_state> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(general_fragment_state), keyLst, objLst);
			}
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
	}
}
