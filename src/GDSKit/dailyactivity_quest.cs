/*
 * Loads daily activity rows into a static dictionary keyed by dailyactivity_name, the first cell.
 * CreateInstance reads six cells by position: two strings interned with string.Intern and four
 * integers, with no nested data. Initialize must run before GetInstance returns anything but null.
 * TransitionToExternalMode later empties the dictionary and forwards GetInstance to a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class dailyactivity_quest
	{
		public string dailyactivity_name;/*活动*/
		public string dailyactivity_icon;/*活动图标*/
		public int dailyactivity_order;/*6日活动排序*/
		public int dailyactivity_guideable;/*是否可以寻路*/
		public int dailyactivity_maxcount;/*活动最大次数*/
		public int dailyactivity_score;/*活动积分*/
		//------------------------------------------------------
		private static Dictionary<string, dailyactivity_quest> _dict_ = new Dictionary<string, dailyactivity_quest>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Builds every row in list order. A duplicate name throws ArgumentException from
		/// Dictionary.Add, and the flag stays false.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				dailyactivity_quest obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		/// <summary>
		/// Needs at least six cells; indices beyond the row length throw IndexOutOfRangeException.
		/// </summary>
		private static dailyactivity_quest CreateInstance(string[] objArr)
		{
			dailyactivity_quest _newObj = new dailyactivity_quest();
			_newObj.dailyactivity_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			_newObj.dailyactivity_icon = string.Intern(CSVParser.GetAsString(objArr[1]));
			_newObj.dailyactivity_order = CSVParser.GetAsInt(objArr[2]);
			_newObj.dailyactivity_guideable = CSVParser.GetAsInt(objArr[3]);
			_newObj.dailyactivity_maxcount = CSVParser.GetAsInt(objArr[4]);
			_newObj.dailyactivity_score = CSVParser.GetAsInt(objArr[5]);
	
			return _newObj;
		}
		
		private string GetKeyInDict()
		{
			return dailyactivity_name.ToString();
		}
		
		public delegate bool dailyactivity_questFilter(dailyactivity_quest obj);
		/// <summary>
		/// Calls the filter once per stored entry and returns a fresh list, which is empty when
		/// nothing matches.
		/// </summary>
		public static List<dailyactivity_quest> Find(dailyactivity_questFilter filter)
		{
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<dailyactivity_quest> ret = new List<dailyactivity_quest>();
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
		/// Looks only at local data, so it can return false while GetInstance would still succeed
		/// through the hook.
		/// </summary>
		public static bool HasInstance(string dailyactivity_name)
		{
			string strKey = dailyactivity_name.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static dailyactivity_quest GetInstance(string dailyactivity_name)
		{
			if(!_isInited_) return null;
			string strKey = dailyactivity_name.ToString();
			if(_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(dailyactivity_quest), strKey) as dailyactivity_quest;
			}
			dailyactivity_quest ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				// Thrown only in local mode, when Initialize saw no row with this name.
				throw new Exception("在名为dailyactivity_quest的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// After this call, GetCount returns 0 and Find throws, because they depend on the cleared
		/// dictionary and the hook being set.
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
				externalDumper(typeof(dailyactivity_quest), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
