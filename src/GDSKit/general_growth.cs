/*
 * Loads the general-growth table into a static dictionary keyed by growth level and quality joined
 * with "^", with each row holding two further integers. Initialize fills it once through
 * CreateInstance and GetKeyInDict, and the lookup methods rebuild the same key from their
 * arguments. After TransitionToExternalMode the dictionary is empty and GetInstance goes through
 * the hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: general_growth.gds; type: basetable;

	public sealed class general_growth
	{
		//---------------Fields in GDS file
		public int generl_gowth_level;
		public int general_quality;
		public int generl_gowth_need_value;
		public int generl_gowth_value;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, general_growth> _dict_ = new Dictionary<string, general_growth>();
		private static bool _isInited_ = false;
		/// <summary>
		/// A repeated level and quality pair throws ArgumentException and leaves the flag false,
		/// with the earlier rows kept.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				general_growth instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		/// <summary>
		/// All four columns go through GetAsInt; a row with fewer than four cells throws
		/// IndexOutOfRangeException.
		/// </summary>
		private static general_growth CreateInstance(string[] objArr)
		{
			general_growth instance = new general_growth();
			instance.generl_gowth_level = CSVParser.GetAsInt(objArr[0]);
			instance.general_quality = CSVParser.GetAsInt(objArr[1]);
			instance.generl_gowth_need_value = CSVParser.GetAsInt(objArr[2]);
			instance.generl_gowth_value = CSVParser.GetAsInt(objArr[3]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			// Produces the same text that the lookups build; for example, level 10 and quality 4
			// become "10^4".
			return generl_gowth_level + "^" + general_quality;
		}
		public delegate bool general_growthFilter(general_growth obj);
		public static List<general_growth> Find(general_growthFilter filter)
		{
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<general_growth> retLst = new List<general_growth>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(int generl_gowth_level, int general_quality)
		{
			
// Ignores the hook and the init flag and looks only in the local dictionary.
string keyInDict = generl_gowth_level.ToString() + "^" + general_quality.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static general_growth GetInstance(int generl_gowth_level, int general_quality)
		{
			// Returns null before Initialize; a pair that is not in the table throws.
			if (!_isInited_) { return null; }
			string keyInDict = generl_gowth_level.ToString() + "^" + general_quality.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(general_growth), keyInDict) as general_growth;
			}
			general_growth instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为general_growth的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, general_growth> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				// The two lists passed here hold keys and rows at matching indices.
				externalDumper(typeof(general_growth), keyLst, objLst);
			}
			// Runs even without a dump, leaving GetCount at 0.
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
	}
}
