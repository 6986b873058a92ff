/*
 * Keeps daily activity reward rows in a static dictionary keyed by dailyactivity_reward_name, the
 * first cell. CreateInstance reads four cells in an order that differs from the field order: name,
 * needed score, icon, then the reward content entries. Each content entry is split into type, item
 * name and quantity. Initialize fills the dictionary once, and lookups read it until
 * TransitionToExternalMode clears it and hands GetInstance to a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class dailyactivity_reward
	{
		public string dailyactivity_reward_name;/*每日活动的积分任务奖励*/
		/// <summary>
		/// Filled from the fourth cell, not the second, even though it is declared second; one
		/// element per part.
		/// </summary>
		public dailyactivity_reward.composed_dailyactivity_reward_content[] dailyactivity_reward_content;/*奖励物品*/
		public int need_dailyactivity_score;/*需要的活动积分*/
		public string dailyactivity_reward_icon;/*界面显示图标*/

		public class composed_dailyactivity_reward_content
		{
			public int reward_type;/*奖励物品类型*/
			public string reward_name;/*物品名*/
			public int item_quantity;/*物品数量*/
		}
		
		//------------------------------------------------------
		private static Dictionary<string, dailyactivity_reward> _dict_ = new Dictionary<string, dailyactivity_reward>();
		private static bool _isInited_ = false;
		/// <summary>
		/// The flag is set only after every row is added, so an exception on any row leaves the
		/// type uninitialized with a partly filled dictionary.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				dailyactivity_reward obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		private static dailyactivity_reward CreateInstance(string[] objArr)
		{
			dailyactivity_reward _newObj = new dailyactivity_reward();
			_newObj.dailyactivity_reward_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			// Column 1 feeds the score and column 2 the icon, so the data must keep that order.
			_newObj.need_dailyactivity_score = CSVParser.GetAsInt(objArr[1]);
			_newObj.dailyactivity_reward_icon = string.Intern(CSVParser.GetAsString(objArr[2]));
			string[] metaArrayIn_dailyactivity_reward_content= CSVParser.GetAsStructArray(objArr[3]);
			_newObj.dailyactivity_reward_content = new dailyactivity_reward.composed_dailyactivity_reward_content[metaArrayIn_dailyactivity_reward_content.Length];
			for(int i = 0; i < metaArrayIn_dailyactivity_reward_content.Length; i ++)
			{
				_newObj.dailyactivity_reward_content[i] = new dailyactivity_reward.composed_dailyactivity_reward_content();
				// Pieces are read by index: 0 is the type, 1 the item name and 2 the quantity. A
				// part with fewer than three pieces throws IndexOutOfRangeException.
				string[] int32ArrayIn_dailyactivity_reward_content = CSVParser.GetAsMetaArray(metaArrayIn_dailyactivity_reward_content[i]);
				_newObj.dailyactivity_reward_content[i].reward_type = CSVParser.GetAsInt(int32ArrayIn_dailyactivity_reward_content[0]);
				_newObj.dailyactivity_reward_content[i].reward_name = string.Intern(CSVParser.GetAsString(int32ArrayIn_dailyactivity_reward_content[1]));
				_newObj.dailyactivity_reward_content[i].item_quantity = CSVParser.GetAsInt(int32ArrayIn_dailyactivity_reward_content[2]);
			}
	
			return _newObj;
		}
		
		private string GetKeyInDict()
		{
			return dailyactivity_reward_name.ToString();
		}
		
		public delegate bool dailyactivity_rewardFilter(dailyactivity_reward obj);
		public static List<dailyactivity_reward> Find(dailyactivity_rewardFilter filter)
		{
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<dailyactivity_reward> ret = new List<dailyactivity_reward>();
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
		/// Reads only the local dictionary and does not check _isInited_, so before Initialize it
		/// simply returns false.
		/// </summary>
		public static bool HasInstance(string dailyactivity_reward_name)
		{
			string strKey = dailyactivity_reward_name.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static dailyactivity_reward GetInstance(string dailyactivity_reward_name)
		{
			// Returning null here lets callers tell an uninitialized table from a missing key,
			// which throws below.
			if(!_isInited_) return null;
			string strKey = dailyactivity_reward_name.ToString();
			if(_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(dailyactivity_reward), strKey) as dailyactivity_reward;
			}
			dailyactivity_reward ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				throw new Exception("在名为dailyactivity_reward的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// The dump lists share index positions, so keyList[i] names objList[i]. Both lists are
		/// built before the dictionary is cleared.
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
				externalDumper(typeof(dailyactivity_reward), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
