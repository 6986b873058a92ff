/*
 * Loads rows of first-recharge table data into a static dictionary keyed by first_recharge_id and
 * answers lookups from it. Initialize turns each string row into an instance through
 * CreateInstance, which also turns column 2 into an array of nested reward records, and stores the
 * instance under the key from GetKeyInDict. GetInstance, HasInstance, Find and GetCount all read
 * that shared dictionary. After TransitionToExternalMode the dictionary is empty, GetInstance
 * forwards to the supplied hook, and Find throws.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: first_recharge.gds; type: basetable;

	public sealed class first_recharge
	{
		//---------------Fields in GDS file
		public string first_recharge_id;
		public string internal_id;
		public composed_first_recharge_reward_content[] first_recharge_reward_content;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		/// <summary>
		/// Shared by every caller; filled only by Initialize and emptied by
		/// TransitionToExternalMode.
		/// </summary>
		private static Dictionary<string, first_recharge> _dict_ = new Dictionary<string, first_recharge>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Loads only on the first call; later calls return at once, even after external mode has
		/// emptied the dictionary. A repeated first_recharge_id makes Dictionary.Add throw
		/// ArgumentException, which leaves the earlier rows stored and the flag unset.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				first_recharge instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		/// <summary>
		/// A row needs at least three cells, or an IndexOutOfRangeException is thrown. Column 2
		/// yields one reward record per element from GetAsStructArray, and each record's fields are
		/// read by position 0 to 2 from GetAsMetaArray.
		/// </summary>
		private static first_recharge CreateInstance(string[] objArr)
		{
			first_recharge instance = new first_recharge();
			instance.first_recharge_id = string.Intern(CSVParser.GetAsString(objArr[0]));
			instance.internal_id = string.Intern(CSVParser.GetAsString(objArr[1]));
			// 循环创建数组和composed类 : first_recharge_reward_content
			string[] first_recharge_reward_contentStrs = CSVParser.GetAsStructArray(objArr[2]);
			instance.first_recharge_reward_content = new composed_first_recharge_reward_content[first_recharge_reward_contentStrs.Length];
			for (int first_recharge_reward_contentIndex = 0; first_recharge_reward_contentIndex < first_recharge_reward_contentStrs.Length; ++first_recharge_reward_contentIndex)
			{
				composed_first_recharge_reward_content composed_first_recharge_reward_contentObj = new composed_first_recharge_reward_content();
				string[] first_recharge_reward_contentInnerStrs = CSVParser.GetAsMetaArray(first_recharge_reward_contentStrs[first_recharge_reward_contentIndex]);
				composed_first_recharge_reward_contentObj.reward_type = CSVParser.GetAsInt(first_recharge_reward_contentInnerStrs[0]);
				composed_first_recharge_reward_contentObj.reward_name = string.Intern(CSVParser.GetAsString(first_recharge_reward_contentInnerStrs[1]));
				composed_first_recharge_reward_contentObj.item_quantity = CSVParser.GetAsInt(first_recharge_reward_contentInnerStrs[2]);
				instance.first_recharge_reward_content[first_recharge_reward_contentIndex] = composed_first_recharge_reward_contentObj;
			}
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return first_recharge_id;
		}
		public delegate bool first_rechargeFilter(first_recharge obj);
		public static List<first_recharge> Find(first_rechargeFilter filter)
		{
			// Filtering is refused once a hook is set, because the local dictionary has been
			// cleared by then.
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<first_recharge> retLst = new List<first_recharge>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(string first_recharge_id)
		{
			
			// Checks only the local dictionary, with no init or hook check, so it returns false
			// before Initialize and after TransitionToExternalMode. A null id throws
			// NullReferenceException here.
			string keyInDict = first_recharge_id.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static first_recharge GetInstance(string first_recharge_id)
		{
			// Returns null before Initialize; after that, an unknown id throws with a message
			// naming the table and the key.
			if (!_isInited_) { return null; }
			string keyInDict = first_recharge_id.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(first_recharge), keyInDict) as first_recharge;
			}
			first_recharge instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为first_recharge的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			// The hook is set before the dump, so a dumper that throws leaves the hook set and the
			// dictionary still filled.
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				// Filled in step, so the key at each index belongs to the object at the same
				// index.
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, first_recharge> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(first_recharge), keyLst, objLst);
			}
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
		//-----------------------------Class members
		public class composed_first_recharge_reward_content
		{
			public int reward_type;
			public string reward_name;
			public int item_quantity;
		}
	}
}
