/*
 * Turns rows of a research table into typed records and serves them from one static dictionary
 * keyed by research name and level joined with "^". Initialize converts each string row through
 * CreateInstance and stores it; GetInstance, HasInstance, Find and GetCount then read that shared
 * dictionary. TransitionToExternalMode makes GetInstance call a supplied hook instead, can pass
 * the stored records to a dumper first, and then empties the dictionary. Initialize must run
 * before the transition for the dump to hold anything, and before GetInstance for it to return
 * anything.
 */
using System;
using System.Collections.Generic;
using GDSKit;

namespace GDSKit
{
	public sealed partial class research
	{
		public string research_name;
		public int research_level;
		public string research_sort;
		/// <summary>
		/// Filled from a single cell that holds two parts, column first and row second.
		/// </summary>
		public composed_research_position research_position;
		public int buff_type;
		public int buff_id;
		public string research_param;
		public int buff_targetid;
		public int buff_triggercondition;
		public int need_food;
		public int need_wood;
		public int need_silver;
		public int need_time;
		/// <summary>
		/// These prerequisite arrays are zero-length, not null, when their cell yields no entries.
		/// </summary>
		public composed_need_building[] need_building;
		public composed_need_research[] need_research;

		public class composed_research_position
		{
			public int column;
			public int row;
		}

		public class composed_need_building
		{
			public string name;
			public int lv;
		}

		public class composed_need_research
		{
			public string name;
			public int lv;
		}
	}

	public sealed partial class research
	{
		/// <summary>
		/// When non-null, GetInstance forwards every lookup here and Find throws. Only
		/// TransitionToExternalMode sets it.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_ = null;

		// -------------------------------------------------
		private static Dictionary<string, research> _dict_ = new Dictionary<string, research>();
		/// <summary>
		/// Makes Initialize run only once. It stays true after TransitionToExternalMode, so cleared
		/// data is never reloaded.
		/// </summary>
		private static bool _isInited_ = false;
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
			{
				return;
			}

			foreach(var linedata in data)
			{
				research newInst = CreateInstance(linedata);
				string key = newInst.GetKeyInDict();
				// Dictionary.Add throws ArgumentException when two rows share a name and level. If
				// any row throws, _isInited_ stays false and rows added before it remain in
				// _dict_.
				_dict_.Add(key, newInst);
			}

			_isInited_ = true;
		}

		/// <summary>
		/// 根据本行的数据，生成一条配置
		/// </summary>
		private static research CreateInstance(string[] objArr)
		{
			research ret = new research();
			// Cells are read by fixed position, so each row needs at least 15 cells (indices 0 to
			// 14) or indexing throws. Interning lets equal strings from different rows share one
			// instance.
			ret.research_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			ret.research_level = CSVParser.GetAsInt(objArr[1]);
			ret.research_sort = string.Intern(CSVParser.GetAsString(objArr[2]));
			{
				var tmpArr = CSVParser.GetAsStructData(objArr[3]);
				ret.research_position = new composed_research_position();
				ret.research_position.column = CSVParser.GetAsInt(tmpArr[0]);
				ret.research_position.row = CSVParser.GetAsInt(tmpArr[1]);
			}
			ret.buff_type = CSVParser.GetAsInt(objArr[4]);
			ret.buff_id = CSVParser.GetAsInt(objArr[5]);
			ret.research_param = string.Intern(CSVParser.GetAsString(objArr[6]));
			ret.buff_targetid = CSVParser.GetAsInt(objArr[7]);
			ret.buff_triggercondition = CSVParser.GetAsInt(objArr[8]);
			ret.need_food = CSVParser.GetAsInt(objArr[9]);
			ret.need_wood = CSVParser.GetAsInt(objArr[10]);
			ret.need_silver = CSVParser.GetAsInt(objArr[11]);
			ret.need_time = CSVParser.GetAsInt(objArr[12]);
			{
				var tmpArr = CSVParser.GetAsStructArray(objArr[13]);
				ret.need_building = new composed_need_building[tmpArr.Length];
				for (int i = 0; i < tmpArr.Length; i++)
				{
					ret.need_building[i] = new composed_need_building();
					// Each list element is split again: position 0 is the building name and
					// position 1 its level.
					var tmpObjArr = CSVParser.GetAsMetaArray(tmpArr[i]);
					ret.need_building[i].name = string.Intern(CSVParser.GetAsString(tmpObjArr[0]));
					ret.need_building[i].lv = CSVParser.GetAsInt(tmpObjArr[1]);
				}
			}
			{
				var tmpArr = CSVParser.GetAsStructArray(objArr[14]);
				ret.need_research = new composed_need_research[tmpArr.Length];
				for (int i = 0; i < tmpArr.Length; i++)
				{
					ret.need_research[i] = new composed_need_research();
					var tmpObjArr = CSVParser.GetAsMetaArray(tmpArr[i]);
					ret.need_research[i].name = string.Intern(CSVParser.GetAsString(tmpObjArr[0]));
					ret.need_research[i].lv = CSVParser.GetAsInt(tmpObjArr[1]);
				}
			}
			return ret;
		}

		// -------------------------------------------------
		private string GetKeyInDict()
		{
			// For example, name "A" at level 3 gives the key "A^3". HasInstance and GetInstance
			// build the same form from their arguments, so all three must change together.
			return research_name + "^" +
				research_level;
		}

		public delegate bool researchFilter(research obj);
		public static List<research> Find(researchFilter filter)
		{
			if (_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}

			var retList = new List<research>();
			foreach(var kvPair in _dict_)
			{
				// Results come back in dictionary enumeration order, with every record the filter
				// accepts.
				if (filter(kvPair.Value))
				{
					retList.Add(kvPair.Value);
				}
			}
			return retList;
		}

		// -------------------------------------------------
		public static bool HasInstance(string research_name, int research_level)
		{
			string key = research_name + "^" +
				(research_level);
			return _dict_.ContainsKey(key);
		}

		public static research GetInstance(string research_name, int research_level)
		{
			// This check comes before the hook check, so even in external mode GetInstance returns
			// null unless Initialize ran first.
			if (!_isInited_)
			{
				return null;
			}

			string key = research_name + "^"
				+ research_level;

			if (_externalDataSource_ != null)
			{
				// If the hook returns an object of another type, the as cast turns it into null.
				return _externalDataSource_(typeof(research), key) as research;
			}

			research ret = null;
			if (!_dict_.TryGetValue(key, out ret))
			{
				// An unknown key throws rather than returning null. HasInstance can test for it
				// first.
				throw new Exception("在名为" + "research" + "的GDS文件中没有发现key : " + key);
			}

			return ret;
		}

		// -------------------------------------------------
		public static void TransitionToExternalMode(
			Func<Type, string, object> externalHook,
			bool doDump,
			Action<Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				var keyList = new List<string>();
				var instList = new List<object>();
				foreach(var kvPair in _dict_)
				{
					keyList.Add(kvPair.Key);
					instList.Add(kvPair.Value);
				}
				// Keys and instances go in two parallel lists, where index i of one matches index
				// i of the other.
				externalDumper(typeof(research), keyList, instList);
			}
			// The dictionary is cleared whether or not a dump happened. Afterwards GetCount
			// returns 0 and HasInstance returns false.
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
