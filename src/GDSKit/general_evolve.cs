/*
 * Loads the general-evolve table into a static dictionary keyed by two integer columns,
 * generl_revolution_level and general_quality, joined with "^". CreateInstance reads ten columns
 * in order and builds column 8 into an array of nested item records, each with a name and a
 * quantity. GetInstance and HasInstance rebuild the same composite key from their two arguments,
 * so a lookup for level 5 and quality 3 matches the row stored under "5^3". As in the other
 * tables, TransitionToExternalMode optionally dumps the rows, clears the dictionary and routes
 * GetInstance through a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: general_evolve.gds; type: basetable;

	public sealed class general_evolve
	{
		//---------------Fields in GDS file
		public int generl_revolution_level;
		public int general_quality;
		public int generl_revolution_need_gowth_level;
		public int increase_attack;
		public int increase_defense;
		public int increase_life;
		public int increase_leadership;
		public int increase_growrate;
		public composed_generl_revolution_item_need[] generl_revolution_item_need;
		public int general_revolution_fragment_need;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, general_evolve> _dict_ = new Dictionary<string, general_evolve>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Returns at once after the first full load. A repeated level and quality pair throws
		/// ArgumentException and leaves the flag unset.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				general_evolve instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		/// <summary>
		/// A row needs at least ten cells; every column except column 8 is a single integer.
		/// </summary>
		private static general_evolve CreateInstance(string[] objArr)
		{
			general_evolve instance = new general_evolve();
			instance.generl_revolution_level = CSVParser.GetAsInt(objArr[0]);
			instance.general_quality = CSVParser.GetAsInt(objArr[1]);
			instance.generl_revolution_need_gowth_level = CSVParser.GetAsInt(objArr[2]);
			instance.increase_attack = CSVParser.GetAsInt(objArr[3]);
			instance.increase_defense = CSVParser.GetAsInt(objArr[4]);
			instance.increase_life = CSVParser.GetAsInt(objArr[5]);
			instance.increase_leadership = CSVParser.GetAsInt(objArr[6]);
			instance.increase_growrate = CSVParser.GetAsInt(objArr[7]);
			// 循环创建数组和composed类 : generl_revolution_item_need
			string[] generl_revolution_item_needStrs = CSVParser.GetAsStructArray(objArr[8]);
			instance.generl_revolution_item_need = new composed_generl_revolution_item_need[generl_revolution_item_needStrs.Length];
			for (int generl_revolution_item_needIndex = 0; generl_revolution_item_needIndex < generl_revolution_item_needStrs.Length; ++generl_revolution_item_needIndex)
			{
				composed_generl_revolution_item_need composed_generl_revolution_item_needObj = new composed_generl_revolution_item_need();
				// Field 0 of each struct is interned as item_name and field 1 is parsed as
				// item_quantity; a struct with fewer than two fields throws
				// IndexOutOfRangeException.
				string[] generl_revolution_item_needInnerStrs = CSVParser.GetAsMetaArray(generl_revolution_item_needStrs[generl_revolution_item_needIndex]);
				composed_generl_revolution_item_needObj.item_name = string.Intern(CSVParser.GetAsString(generl_revolution_item_needInnerStrs[0]));
				composed_generl_revolution_item_needObj.item_quantity = CSVParser.GetAsInt(generl_revolution_item_needInnerStrs[1]);
				instance.generl_revolution_item_need[generl_revolution_item_needIndex] = composed_generl_revolution_item_needObj;
			}
			instance.general_revolution_fragment_need = CSVParser.GetAsInt(objArr[9]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			// Adding an int to a string calls its ToString, so this text matches what HasInstance
			// and GetInstance build. Because "^" cannot appear in an int, level 1 with quality 23
			// ("1^23") never collides with level 12 with quality 3 ("12^3").
			return generl_revolution_level + "^" + general_quality;
		}
		public delegate bool general_evolveFilter(general_evolve obj);
		public static List<general_evolve> Find(general_evolveFilter filter)
		{
			// Throws once a hook is set, because the dictionary has been cleared by then.
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<general_evolve> retLst = new List<general_evolve>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(int generl_revolution_level, int general_quality)
		{
			
// Checks only the local dictionary, so it returns false before Initialize and after external mode.
string keyInDict = generl_revolution_level.ToString() + "^" + general_quality.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static general_evolve GetInstance(int generl_revolution_level, int general_quality)
		{
			if (!_isInited_) { return null; }
			string keyInDict = generl_revolution_level.ToString() + "^" + general_quality.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(general_evolve), keyInDict) as general_evolve;
			}
			general_evolve instance = null;
			// A pair that is missing from the table throws, with the composite key in the message.
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为general_evolve的GDS文件中没有发现key : " + keyInDict);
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
				foreach (KeyValuePair<string, general_evolve> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(general_evolve), keyLst, objLst);
			}
			// Cleared whether or not a dump was made.
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
		//-----------------------------Class members
		public class composed_generl_revolution_item_need
		{
			public string item_name;
			public int item_quantity;
		}
	}
}
