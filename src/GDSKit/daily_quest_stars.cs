/*
 * Stores daily quest star rows in a static dictionary keyed by quest_stars_name, the first cell.
 * CreateInstance reads four cells by position: the name, the star count, an icon string and a list
 * of reward entries. Each reward entry is split into type, item name and number. Initialize adds
 * each built row once, lookups read the dictionary, and TransitionToExternalMode clears it and
 * makes GetInstance ask an external hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class daily_quest_stars
	{
		public string quest_stars_name;
		public int quest_stars;/*任务显示星级*/
		public string quest_stars_reward_icon;/*宝箱图标*/
		/// <summary>
		/// Built from the fourth cell, one element per part; a cell with no parts gives a
		/// zero-length array.
		/// </summary>
		public daily_quest_stars.composed_quest_stars_reward[] quest_stars_reward;/*阶段性宝箱奖励*/
		public class composed_quest_stars_reward
		{
			public int type;/*奖励类型*/
			public string name;/*物品名*/
			public int number;/*数量*/
		}
		
		//------------------------------------------------------
		private static Dictionary<string, daily_quest_stars> _dict_ = new Dictionary<string, daily_quest_stars>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Returns immediately when already initialized, so a second data set is ignored rather
		/// than merged.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				daily_quest_stars obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		private static daily_quest_stars CreateInstance(string[] objArr)
		{
			daily_quest_stars _newObj = new daily_quest_stars();
			_newObj.quest_stars_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			_newObj.quest_stars = CSVParser.GetAsInt(objArr[1]);
			_newObj.quest_stars_reward_icon = string.Intern(CSVParser.GetAsString(objArr[2]));
			string[] metaArrayIn_quest_stars_reward= CSVParser.GetAsStructArray(objArr[3]);
			_newObj.quest_stars_reward = new daily_quest_stars.composed_quest_stars_reward[metaArrayIn_quest_stars_reward.Length];
			for(int i = 0; i < metaArrayIn_quest_stars_reward.Length; i ++)
			{
				_newObj.quest_stars_reward[i] = new daily_quest_stars.composed_quest_stars_reward();
				// Pieces are read by index 0 to 2, so a part with fewer than three pieces throws
				// IndexOutOfRangeException.
				string[] int32ArrayIn_quest_stars_reward = CSVParser.GetAsMetaArray(metaArrayIn_quest_stars_reward[i]);
				_newObj.quest_stars_reward[i].type = CSVParser.GetAsInt(int32ArrayIn_quest_stars_reward[0]);
				// Interning lets rows that name the same item share one string instance.
				_newObj.quest_stars_reward[i].name = string.Intern(CSVParser.GetAsString(int32ArrayIn_quest_stars_reward[1]));
				_newObj.quest_stars_reward[i].number = CSVParser.GetAsInt(int32ArrayIn_quest_stars_reward[2]);
			}
	
			return _newObj;
		}
		
		private string GetKeyInDict()
		{
			return quest_stars_name.ToString();
		}
		
		public delegate bool daily_quest_starsFilter(daily_quest_stars obj);
		/// <summary>
		/// Entries come back in dictionary enumeration order. The stored objects themselves are
		/// returned, so changing a field changes the stored row.
		/// </summary>
		public static List<daily_quest_stars> Find(daily_quest_starsFilter filter)
		{
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<daily_quest_stars> ret = new List<daily_quest_stars>();
			foreach(var kv in _dict_)
			{
				if(filter(kv.Value))
				{
					ret.Add(kv.Value);
				}
			}
			return ret;
		}
		
			
		public static bool HasInstance(string quest_stars_name)
		{
			string strKey = quest_stars_name.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static daily_quest_stars GetInstance(string quest_stars_name)
		{
			if(!_isInited_) return null;
			string strKey = quest_stars_name.ToString();
			if(_externalDataSource_ != null)
			{
				// Whatever the hook returns is cast with as, so null or a different type gives
				// null.
				return _externalDataSource_(typeof(daily_quest_stars), strKey) as daily_quest_stars;
			}
			daily_quest_stars ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				throw new Exception("在名为daily_quest_stars的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// If doDump is true and externalDumper is null, the call throws after the hook is set but
		/// before the dictionary is cleared.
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
				externalDumper(typeof(daily_quest_stars), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
