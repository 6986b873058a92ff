/*
 * Maps rows of a resource tile table to records and keeps them in a static dictionary keyed by
 * tile name and field level joined with "^". Initialize builds the store once through
 * CreateInstance, and the lookup methods read it. TransitionToExternalMode routes GetInstance to a
 * supplied hook and then empties the store, optionally passing its contents to a dumper first.
 */
using System;
using System.Collections.Generic;
using GDSKit;

namespace GDSKit
{
	public sealed partial class resource_tile
	{
		public string resource_tile_name;
		public int resource_field_level;
		public int resource_field_type;
		public string art_resource;
		public int map_region;
		public int camp_region;
		public int collect_speed;
		public int total_quantity;
		public int resource_capacity;
		public int refresh_time;
		public int refresh_quantity;
		public int need_playerlv;
	}

	public sealed partial class resource_tile
	{
		private static Func<Type, string, object> _externalDataSource_ = null;

		// -------------------------------------------------
		private static Dictionary<string, resource_tile> _dict_ = new Dictionary<string, resource_tile>();
		private static bool _isInited_ = false;
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
			{
				return;
			}

			foreach(var linedata in data)
			{
				resource_tile newInst = CreateInstance(linedata);
				string key = newInst.GetKeyInDict();
				// A repeated name and level pair makes Add throw. Rows stored before the failing
				// row stay in the dictionary, and _isInited_ remains false.
				_dict_.Add(key, newInst);
			}

			_isInited_ = true;
		}

		/// <summary>
		/// 根据本行的数据，生成一条配置
		/// </summary>
		private static resource_tile CreateInstance(string[] objArr)
		{
			resource_tile ret = new resource_tile();
			// Twelve cells are read, indices 0 to 11, so a shorter row throws. Only the two string
			// columns are interned.
			ret.resource_tile_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			ret.resource_field_level = CSVParser.GetAsInt(objArr[1]);
			ret.resource_field_type = CSVParser.GetAsInt(objArr[2]);
			ret.art_resource = string.Intern(CSVParser.GetAsString(objArr[3]));
			ret.map_region = CSVParser.GetAsInt(objArr[4]);
			ret.camp_region = CSVParser.GetAsInt(objArr[5]);
			ret.collect_speed = CSVParser.GetAsInt(objArr[6]);
			ret.total_quantity = CSVParser.GetAsInt(objArr[7]);
			ret.resource_capacity = CSVParser.GetAsInt(objArr[8]);
			ret.refresh_time = CSVParser.GetAsInt(objArr[9]);
			ret.refresh_quantity = CSVParser.GetAsInt(objArr[10]);
			ret.need_playerlv = CSVParser.GetAsInt(objArr[11]);
			return ret;
		}

		// -------------------------------------------------
		private string GetKeyInDict()
		{
			// For example, tile "B" at field level 2 gives "B^2". This matches the key that
			// HasInstance and GetInstance build.
			return resource_tile_name + "^" +
				resource_field_level;
		}

		public delegate bool resource_tileFilter(resource_tile obj);
		public static List<resource_tile> Find(resource_tileFilter filter)
		{
			if (_externalDataSource_ != null)
			{
				// Find works only on the local store. Once a hook is installed it throws instead
				// of querying the hook.
				throw new NotImplementedException();
			}

			var retList = new List<resource_tile>();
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
		public static bool HasInstance(string resource_tile_name, int resource_field_level)
		{
			string key = resource_tile_name + "^" +
				(resource_field_level);
			return _dict_.ContainsKey(key);
		}

		public static resource_tile GetInstance(string resource_tile_name, int resource_field_level)
		{
			// Before Initialize this returns null instead of throwing, even if a hook is already
			// set.
			if (!_isInited_)
			{
				return null;
			}

			string key = resource_tile_name + "^"
				+ resource_field_level;

			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(resource_tile), key) as resource_tile;
			}

			resource_tile ret = null;
			if (!_dict_.TryGetValue(key, out ret))
			{
				// Reached only when no hook is set. An unknown name or level throws here.
				throw new Exception("在名为" + "resource_tile" + "的GDS文件中没有发现key : " + key);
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
				// The dumper receives parallel lists: the key at index i belongs to the instance
				// at index i.
				externalDumper(typeof(resource_tile), keyList, instList);
			}
			// After clearing, GetCount is 0. Initialize will not refill the dictionary because
			// _isInited_ stays true.
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
