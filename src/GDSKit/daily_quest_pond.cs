/*
 * Holds daily quest pool rows in a static dictionary keyed by daily_quest_name, the first cell.
 * CreateInstance reads six cells by position: three strings interned with string.Intern and three
 * integers, with no nested entries. Initialize fills the dictionary once, and GetInstance,
 * HasInstance, Find and GetCount read it. TransitionToExternalMode clears it in favour of an
 * external hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	public sealed class daily_quest_pond
	{
		public string daily_quest_name;
		public string daily_quest_type;
		public string daily_quest_target;
		public int daily_quest_target_param1;
		public int daily_quest_target_param2;
		public int daily_quest_weight;
		//------------------------------------------------------
		private static Dictionary<string, daily_quest_pond> _dict_ = new Dictionary<string, daily_quest_pond>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Rows that share a name make Dictionary.Add throw ArgumentException, so names must be
		/// unique across the data.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if(_isInited_) return;
			foreach(string[] strArray in data)
			{
				daily_quest_pond obj = CreateInstance(strArray);
				string key = obj.GetKeyInDict();
				_dict_.Add(key, obj);
			}
			_isInited_ = true;
		}
		
		/// <summary>
		/// Expects at least six cells; a shorter row throws IndexOutOfRangeException.
		/// </summary>
		private static daily_quest_pond CreateInstance(string[] objArr)
		{
			daily_quest_pond _newObj = new daily_quest_pond();
			_newObj.daily_quest_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			_newObj.daily_quest_type = string.Intern(CSVParser.GetAsString(objArr[1]));
			_newObj.daily_quest_target = string.Intern(CSVParser.GetAsString(objArr[2]));
			_newObj.daily_quest_target_param1 = CSVParser.GetAsInt(objArr[3]);
			_newObj.daily_quest_target_param2 = CSVParser.GetAsInt(objArr[4]);
			_newObj.daily_quest_weight = CSVParser.GetAsInt(objArr[5]);
	
			return _newObj;
		}
		
		private string GetKeyInDict()
		{
			return daily_quest_name.ToString();
		}
		
		public delegate bool daily_quest_pondFilter(daily_quest_pond obj);
		/// <summary>
		/// Returns a new list on each call. An empty store gives an empty list, and the filter is
		/// called once per entry.
		/// </summary>
		public static List<daily_quest_pond> Find(daily_quest_pondFilter filter)
		{
			if(_externalDataSource_ != null)
			{
				throw new NotImplementedException();
			}
			List<daily_quest_pond> ret = new List<daily_quest_pond>();
			foreach(var kv in _dict_)
			{
				if(filter(kv.Value))
				{
					ret.Add(kv.Value);
				}
			}
			return ret;
		}
		
			
		public static bool HasInstance(string daily_quest_name)
		{
			string strKey = daily_quest_name.ToString();
			return _dict_.ContainsKey(strKey);
		}

		public static daily_quest_pond GetInstance(string daily_quest_name)
		{
			// This check comes before the external-hook test, so even in external mode the table
			// must have been initialized.
			if(!_isInited_) return null;
			string strKey = daily_quest_name.ToString();
			if(_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(daily_quest_pond), strKey) as daily_quest_pond;
			}
			daily_quest_pond ret = null;
			if(!_dict_.TryGetValue(strKey, out ret))
			{
				throw new Exception("在名为daily_quest_pond的GDS文件中没有发现key : " + strKey);
			}
			return ret;
		}

		private static Func<Type, string, object> _externalDataSource_ = null;
		/// <summary>
		/// When doDump is true, keyList[i] is the key of objList[i], taken from the dictionary just
		/// before it is cleared.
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
				externalDumper(typeof(daily_quest_pond), keyList, objList);
			}
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
