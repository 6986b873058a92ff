/*
 * Keeps quest quality rows in a static dictionary whose key is the integer quest_quality converted
 * to a string. CreateInstance reads seven cells by position; the third holds reward entries, each
 * split into type, number and weight. Initialize fills the dictionary once, and the lookup methods
 * convert their int argument the same way before reading it. TransitionToExternalMode empties the
 * dictionary and passes later GetInstance calls to a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class daily_quest_quality
	{
		public int quest_quality;/*对应品质*/
		public int quest_stars;/*任务所显示星级*/
		/// <summary>
		/// One entry per part of the third cell, kept in cell order. A cell with no parts gives an
		/// empty array.
		/// </summary>
		public daily_quest_quality.composed_quest_reward[] quest_reward;/*奖励类型列*/
		public int refresh_weight;/*任务被刷新权重*/
		public int gold_refresh_weight;/*元宝刷新权重*/
		public int auto_legendary_refresh_weight;/*自动刷金任务权重*/
		public int auto_finish_time;/*自动完成任务时间*/
		public class composed_quest_reward
		{
			public int type;/*奖励类型*/
			public int number;/*含量*/
			public int weight;/*权重*/
		}
		
		//------------------------------------------------------
		private static Dictionary<string, daily_quest_quality> _dict_ = new Dictionary<string, daily_quest_quality>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Two rows with the same quality number produce the same key, so Dictionary.Add throws
		/// ArgumentException.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				daily_quest_quality obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		private static daily_quest_quality CreateInstance(string[] objArr)
		{
			daily_quest_quality _newObj = new daily_quest_quality();
			_newObj.quest_quality = CSVParser.GetAsInt(objArr[0]);
			_newObj.quest_stars = CSVParser.GetAsInt(objArr[1]);
			string[] metaArrayIn_quest_reward= CSVParser.GetAsStructArray(objArr[2]);
			_newObj.quest_reward = new daily_quest_quality.composed_quest_reward[metaArrayIn_quest_reward.Length];
			// Each part must yield at least three pieces, read by index as type, number and
			// weight.
			for(int i = 0; i < metaArrayIn_quest_reward.Length; i ++)
			{
				_newObj.quest_reward[i] = new daily_quest_quality.composed_quest_reward();
				string[] int32ArrayIn_quest_reward = CSVParser.GetAsMetaArray(metaArrayIn_quest_reward[i]);
				_newObj.quest_reward[i].type = CSVParser.GetAsInt(int32ArrayIn_quest_reward[0]);
				_newObj.quest_reward[i].number = CSVParser.GetAsInt(int32ArrayIn_quest_reward[1]);
				_newObj.quest_reward[i].weight = CSVParser.GetAsInt(int32ArrayIn_quest_reward[2]);
			}
			_newObj.refresh_weight = CSVParser.GetAsInt(objArr[3]);
			_newObj.gold_refresh_weight = CSVParser.GetAsInt(objArr[4]);
			_newObj.auto_legendary_refresh_weight = CSVParser.GetAsInt(objArr[5]);
			_newObj.auto_finish_time = CSVParser.GetAsInt(objArr[6]);
	
			return _newObj;
		}
		
		/// <summary>
		/// The int is rendered with ToString, so quality 3 is stored under "3" and found again by
		/// GetInstance(3).
		/// </summary>
		private string GetKeyInDict()
		{
			return quest_quality.ToString();
		}
		
		public delegate bool daily_quest_qualityFilter(daily_quest_quality obj);
		public static List<daily_quest_quality> Find(daily_quest_qualityFilter filter)
		{
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<daily_quest_quality> ret = new List<daily_quest_quality>();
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
		/// Converts the number exactly as GetKeyInDict does, but checks only the local dictionary,
		/// so it returns false after TransitionToExternalMode.
		/// </summary>
		public static bool HasInstance(int quest_quality)
		{
			string strKey = quest_quality.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static daily_quest_quality GetInstance(int quest_quality)
		{
			if(!_isInited_) return null;
			string strKey = quest_quality.ToString();
			if(_externalDataSource_ != null)
			{
				// The hook receives the string form of the number, for example "3", not the int.
				return _externalDataSource_(typeof(daily_quest_quality), strKey) as daily_quest_quality;
			}
			daily_quest_quality ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				throw new Exception("在名为daily_quest_quality的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// Afterwards, Find throws NotImplementedException and GetCount returns 0.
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
				externalDumper(typeof(daily_quest_quality), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
