/*
 * Builds a static, keyed store of tile rows: Initialize turns each row into a citywar_tile through
 * CreateInstance and adds it under the tile_id from the first cell. The second cell holds squad
 * entries, each split into four pieces, and the third holds a list of integer positions. The last
 * three cells are plain integers. Lookups read the shared dictionary until
 * TransitionToExternalMode clears it and sends GetInstance to an external hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class citywar_tile
	{
		public string tile_id;/*物块id*/
		/// <summary>
		/// Sized to the number of parts in the second cell: for example, two parts give two
		/// entries, and zero parts give an empty array.
		/// </summary>
		public citywar_tile.composed_squad[] squad;/*怪物描述*/
		/// <summary>
		/// Initialized empty, so a row with no positions leaves an empty list rather than null.
		/// </summary>
		public List<int> positions = new List<int>();/*出现位置*/
		public int score_first_kill;/*物块首杀积分*/
		public int squad_count;/*可捡取次数*/
		public int score_per_minute;/*每分钟产出*/
		
		//------------------------------------------------------
		public class composed_squad
		{
			public string general_name;/*守卫武将*/
			public int general_level;/*武将等级*/
			public string troop_name;/*部队名*/
			public int troop_quantity;/*数量*/
		}
		
		//------------------------------------------------------
		private static Dictionary<string, citywar_tile> _dict_ = new Dictionary<string, citywar_tile>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Does nothing once _isInited_ is set. A duplicate tile_id throws from Dictionary.Add
		/// before the flag is set.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				citywar_tile obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		private static citywar_tile CreateInstance(string[] objArr)
		{
			citywar_tile _newObj = new citywar_tile();
			_newObj.tile_id = string.Intern(CSVParser.GetAsString(objArr[0]));
			string[] metaArrayIn_squad= CSVParser.GetAsStructArray(objArr[1]);
			_newObj.squad = new citywar_tile.composed_squad[metaArrayIn_squad.Length];
			// Each part is split again and its pieces are read by index 0 to 3, so a part with
			// fewer than four pieces throws IndexOutOfRangeException.
			for(int i = 0; i < metaArrayIn_squad.Length; i ++)
			{
				_newObj.squad[i] = new citywar_tile.composed_squad();
				string[] int32ArrayIn_squad = CSVParser.GetAsMetaArray(metaArrayIn_squad[i]);
				_newObj.squad[i].general_name = string.Intern(CSVParser.GetAsString(int32ArrayIn_squad[0]));
				_newObj.squad[i].general_level = CSVParser.GetAsInt(int32ArrayIn_squad[1]);
				_newObj.squad[i].troop_name = string.Intern(CSVParser.GetAsString(int32ArrayIn_squad[2]));
				_newObj.squad[i].troop_quantity = CSVParser.GetAsInt(int32ArrayIn_squad[3]);
			}
			string[] int32ArrayIn_positions= CSVParser.GetAsMetaArray(objArr[2]);
			foreach(string strIn_positions in int32ArrayIn_positions)
			{
				_newObj.positions.Add(CSVParser.GetAsInt(strIn_positions));
			}
			_newObj.score_first_kill = CSVParser.GetAsInt(objArr[3]);
			_newObj.squad_count = CSVParser.GetAsInt(objArr[4]);
			_newObj.score_per_minute = CSVParser.GetAsInt(objArr[5]);
	
			return _newObj;
		}
		
		private string GetKeyInDict()
		{
			return tile_id.ToString();
		}
		
		public delegate bool citywar_tileFilter(citywar_tile obj);
		public static List<citywar_tile> Find(citywar_tileFilter filter)
		{
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<citywar_tile> ret = new List<citywar_tile>();
			foreach(var kv in _dict_)
			{
				if(filter(kv.Value))
				{
					ret.Add(kv.Value);
				}
			}
			return ret;
		}
		
			
		/// <summary>
		/// Unlike GetInstance, it ignores both _isInited_ and the external hook.
		/// </summary>
		public static bool HasInstance(string tile_id)
		{
			string strKey = tile_id.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static citywar_tile GetInstance(string tile_id)
		{
			// Callers get null, not an exception, when they ask before Initialize.
			if(!_isInited_) return null;
			string strKey = tile_id.ToString();
			if(_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(citywar_tile), strKey) as citywar_tile;
			}
			citywar_tile ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				// Reached only in local mode, when no row had this tile_id.
				throw new Exception("在名为citywar_tile的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// With doDump false, the data is dropped without being handed anywhere.
		/// </summary>
		public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if(doDump)
			{
				List<string> keyList = new List<string>();
				List<object> objList = new List<object>();
				foreach(var kv in _dict_)
				{
					keyList.Add(kv.Key);
					objList.Add(kv.Value);
				}
				externalDumper(typeof(citywar_tile), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
