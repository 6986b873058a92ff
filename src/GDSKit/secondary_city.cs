/*
 * Loads secondary city rows into a static dictionary keyed by the decimal string of the city id.
 * Each row holds the id, three resource costs and a list of required items. Initialize fills the
 * dictionary once, and GetInstance, HasInstance, Find and GetCount read it.
 * TransitionToExternalMode redirects GetInstance to a hook after optionally dumping the entries,
 * and then clears the dictionary.
 */
using System;
using System.Collections.Generic;
using GDSKit;

namespace GDSKit
{
	public sealed partial class secondary_city
	{
		public int secondary_city_id;
		public int need_food;
		public int need_wood;
		public int need_silver;
		/// <summary>
		/// Zero-length rather than null when cell 4 yields no entries.
		/// </summary>
		public composed_need_item[] need_item;

		public class composed_need_item
		{
			public string name;
			public int num;
		}
	}

	public sealed partial class secondary_city
	{
		private static Func<Type, string, object> _externalDataSource_ = null;

		// -------------------------------------------------
		private static Dictionary<string, secondary_city> _dict_ = new Dictionary<string, secondary_city>();
		private static bool _isInited_ = false;
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
			{
				return;
			}

			foreach(var linedata in data)
			{
				secondary_city newInst = CreateInstance(linedata);
				string key = newInst.GetKeyInDict();
				// Two rows with the same id make Add throw ArgumentException and stop the load
				// before _isInited_ is set.
				_dict_.Add(key, newInst);
			}

			_isInited_ = true;
		}

		/// <summary>
		/// 根据本行的数据，生成一条配置
		/// </summary>
		private static secondary_city CreateInstance(string[] objArr)
		{
			secondary_city ret = new secondary_city();
			ret.secondary_city_id = CSVParser.GetAsInt(objArr[0]);
			ret.need_food = CSVParser.GetAsInt(objArr[1]);
			ret.need_wood = CSVParser.GetAsInt(objArr[2]);
			ret.need_silver = CSVParser.GetAsInt(objArr[3]);
			{
				// Cell 4 holds a list. Each element is split into a name at position 0 and a count
				// at position 1.
				var tmpArr = CSVParser.GetAsStructArray(objArr[4]);
				ret.need_item = new composed_need_item[tmpArr.Length];
				for (int i = 0; i < tmpArr.Length; i++)
				{
					ret.need_item[i] = new composed_need_item();
					var tmpObjArr = CSVParser.GetAsMetaArray(tmpArr[i]);
					ret.need_item[i].name = string.Intern(CSVParser.GetAsString(tmpObjArr[0]));
					ret.need_item[i].num = CSVParser.GetAsInt(tmpObjArr[1]);
				}
			}
			return ret;
		}

		// -------------------------------------------------
		private string GetKeyInDict()
		{
			// For example, id 12 gives the key "12".
			return secondary_city_id.ToString();
		}

		public delegate bool secondary_cityFilter(secondary_city obj);
		public static List<secondary_city> Find(secondary_cityFilter filter)
		{
			if (_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}

			var retList = new List<secondary_city>();
			foreach(var kvPair in _dict_)
			{
				if (filter(kvPair.Value))
				{
					retList.Add(kvPair.Value);
				}
			}
			return retList;
		}

		// -------------------------------------------------
		public static bool HasInstance(int secondary_city_id)
		{
			string key = secondary_city_id.ToString();
			return _dict_.ContainsKey(key);
		}

		public static secondary_city GetInstance(int secondary_city_id)
		{
			if (!_isInited_)
			{
				return null;
			}

			// Concatenating with "" gives the same text as ToString in GetKeyInDict, so stored
			// keys and lookup keys agree.
			string key = "" + secondary_city_id;

			if (_externalDataSource_ != null)
			{
				// Every lookup in external mode goes through the hook. A result of the wrong type
				// becomes null.
				return _externalDataSource_(typeof(secondary_city), key) as secondary_city;
			}

			secondary_city ret = null;
			if (!_dict_.TryGetValue(key, out ret))
			{
				// Only the local path throws on a missing id. The hook path decides for itself.
				throw new Exception("在名为" + "secondary_city" + "的GDS文件中没有发现key : " + key);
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
				externalDumper(typeof(secondary_city), keyList, instList);
			}
			// The dictionary is emptied even without a dump, so the data remains only where the
			// hook or dumper keeps it.
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
