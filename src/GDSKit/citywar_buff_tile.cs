/*
 * Loads a buff-tile table from parsed rows into a static dictionary keyed by the first cell, and
 * answers lookups from it. Initialize passes each row to CreateInstance, which reads eleven cells
 * by position, including nested squad entries and a list of integer positions. It stores each
 * result under the key from GetKeyInDict. GetInstance, HasInstance, Find and GetCount all read
 * that shared dictionary until TransitionToExternalMode empties it and routes GetInstance to a
 * hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class citywar_buff_tile
	{
		public string buff_tile_id;/*物块id*/
		public string buff_tile_type;/*物块类型*/
		/// <summary>
		/// Holds one element per part returned for the third cell. A cell with no parts gives an
		/// empty array rather than null.
		/// </summary>
		public citywar_buff_tile.composed_squad[] squad;/*怪物描述*/
		/// <summary>
		/// Starts empty so CreateInstance can append to it, in the order the fourth cell lists the
		/// positions.
		/// </summary>
		public List<int> positions = new List<int>();/*出现位置*/
		public int score_first_kill;/*物块首杀积分*/
		public int buff_type;/*buff类型*/
		public int buff_id;/*buffid*/
		public int buff_triggercondition;/*触发条件*/
		public int weight;/*权重*/
		public string name;/*名字*/
		public string desc;/*描述*/
		
		//------------------------------------------------------
		public class composed_squad
		{
			public string general_name;/*守卫武将*/
			public int general_level;/*武将等级*/
			public string troop_name;/*部队名*/
			public int troop_quantity;/*数量*/
		}
		
		//------------------------------------------------------
		private static Dictionary<string, citywar_buff_tile> _dict_ = new Dictionary<string, citywar_buff_tile>();
		private static bool _isInited_ = false;
		/// <summary>
		/// A repeated buff_tile_id makes Dictionary.Add throw ArgumentException, which keeps the
		/// earlier rows and leaves _isInited_ false. Once the flag is set, later calls return at
		/// once, even if the dictionary has since been cleared.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				citywar_buff_tile obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		/// <summary>
		/// Cells are read by index, so a row with fewer than eleven cells throws
		/// IndexOutOfRangeException. A squad part with fewer than four pieces throws the same way.
		/// </summary>
		private static citywar_buff_tile CreateInstance(string[] objArr)
		{
			citywar_buff_tile _newObj = new citywar_buff_tile();
			_newObj.buff_tile_id = string.Intern(CSVParser.GetAsString(objArr[0]));
			_newObj.buff_tile_type = string.Intern(CSVParser.GetAsString(objArr[1]));
			string[] metaArrayIn_squad= CSVParser.GetAsStructArray(objArr[2]);
			_newObj.squad = new citywar_buff_tile.composed_squad[metaArrayIn_squad.Length];
			for(int i = 0; i < metaArrayIn_squad.Length; i ++)
			{
				_newObj.squad[i] = new citywar_buff_tile.composed_squad();
				string[] int32ArrayIn_squad = CSVParser.GetAsMetaArray(metaArrayIn_squad[i]);
				_newObj.squad[i].general_name = string.Intern(CSVParser.GetAsString(int32ArrayIn_squad[0]));
				_newObj.squad[i].general_level = CSVParser.GetAsInt(int32ArrayIn_squad[1]);
				_newObj.squad[i].troop_name = string.Intern(CSVParser.GetAsString(int32ArrayIn_squad[2]));
				_newObj.squad[i].troop_quantity = CSVParser.GetAsInt(int32ArrayIn_squad[3]);
			}
			string[] int32ArrayIn_positions= CSVParser.GetAsMetaArray(objArr[3]);
			foreach(string strIn_positions in int32ArrayIn_positions)
			{
				_newObj.positions.Add(CSVParser.GetAsInt(strIn_positions));
			}
			_newObj.score_first_kill = CSVParser.GetAsInt(objArr[4]);
			_newObj.buff_type = CSVParser.GetAsInt(objArr[5]);
			_newObj.buff_id = CSVParser.GetAsInt(objArr[6]);
			_newObj.buff_triggercondition = CSVParser.GetAsInt(objArr[7]);
			_newObj.weight = CSVParser.GetAsInt(objArr[8]);
			_newObj.name = string.Intern(CSVParser.GetAsString(objArr[9]));
			_newObj.desc = string.Intern(CSVParser.GetAsString(objArr[10]));
	
			return _newObj;
		}
		
		private string GetKeyInDict()
		{
			return buff_tile_id.ToString();
		}
		
		public delegate bool citywar_buff_tileFilter(citywar_buff_tile obj);
		public static List<citywar_buff_tile> Find(citywar_buff_tileFilter filter)
		{
			// In external mode there is no local data to scan, so filtering is refused.
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<citywar_buff_tile> ret = new List<citywar_buff_tile>();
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
		/// Reads only the local dictionary, so it gives false before Initialize and after
		/// TransitionToExternalMode.
		/// </summary>
		public static bool HasInstance(string buff_tile_id)
		{
			string strKey = buff_tile_id.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static citywar_buff_tile GetInstance(string buff_tile_id)
		{
			if(!_isInited_) return null;
			string strKey = buff_tile_id.ToString();
			// The hook's result is cast with as, so an object of any other type comes back as
			// null.
			if(_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(citywar_buff_tile), strKey) as citywar_buff_tile;
			}
			citywar_buff_tile ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				throw new Exception("在名为citywar_buff_tile的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// The order of steps matters: the hook is set first, then all pairs are optionally dumped
		/// as two index-aligned lists, and then the dictionary is cleared. As a result, GetCount
		/// returns 0 afterwards.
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
				externalDumper(typeof(citywar_buff_tile), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
