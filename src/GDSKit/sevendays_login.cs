/*
 * Holds per-day login rewards as records keyed by the day number's decimal string in a static
 * dictionary. Initialize parses every row once via CreateInstance; each row has a day and a list
 * of reward entries. Lookups read the dictionary until TransitionToExternalMode hands GetInstance
 * over to a hook, optionally dumping the records before clearing them.
 */
using System;
using System.Collections.Generic;
using GDSKit;

namespace GDSKit
{
	public sealed partial class sevendays_login
	{
		public int login_day;
		/// <summary>
		/// Each row yields its own array, which is zero-length when the cell has no entries.
		/// </summary>
		public composed_sevendayslogin_reward_content[] sevendayslogin_reward_content;

		public class composed_sevendayslogin_reward_content
		{
			public int reward_type;
			public string reward_name;
			public int item_quantity;
		}
	}

	public sealed partial class sevendays_login
	{
		private static Func<Type, string, object> _externalDataSource_ = null;

		// -------------------------------------------------
		private static Dictionary<string, sevendays_login> _dict_ = new Dictionary<string, sevendays_login>();
		private static bool _isInited_ = false;
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
			{
				return;
			}

			foreach(var linedata in data)
			{
				sevendays_login newInst = CreateInstance(linedata);
				string key = newInst.GetKeyInDict();
				// Two rows for the same day make Add throw, leaving earlier rows stored and
				// _isInited_ false.
				_dict_.Add(key, newInst);
			}

			_isInited_ = true;
		}

		/// <summary>
		/// 根据本行的数据，生成一条配置
		/// </summary>
		private static sevendays_login CreateInstance(string[] objArr)
		{
			sevendays_login ret = new sevendays_login();
			ret.login_day = CSVParser.GetAsInt(objArr[0]);
			{
				// Each list element is split into three parts in fixed order: reward type, reward
				// name and item quantity.
				var tmpArr = CSVParser.GetAsStructArray(objArr[1]);
				ret.sevendayslogin_reward_content = new composed_sevendayslogin_reward_content[tmpArr.Length];
				for (int i = 0; i < tmpArr.Length; i++)
				{
					ret.sevendayslogin_reward_content[i] = new composed_sevendayslogin_reward_content();
					var tmpObjArr = CSVParser.GetAsMetaArray(tmpArr[i]);
					ret.sevendayslogin_reward_content[i].reward_type = CSVParser.GetAsInt(tmpObjArr[0]);
					ret.sevendayslogin_reward_content[i].reward_name = string.Intern(CSVParser.GetAsString(tmpObjArr[1]));
					ret.sevendayslogin_reward_content[i].item_quantity = CSVParser.GetAsInt(tmpObjArr[2]);
				}
			}
			return ret;
		}

		// -------------------------------------------------
		private string GetKeyInDict()
		{
			// For example, day 3 gives the key "3", the same text GetInstance builds with "" +
			// login_day.
			return login_day.ToString();
		}

		public delegate bool sevendays_loginFilter(sevendays_login obj);
		public static List<sevendays_login> Find(sevendays_loginFilter filter)
		{
			if (_externalDataSource_ != null)
			{
				// Find cannot query the hook, so it refuses to run in external mode.
				throw new NotImplementedException();
			}

			var retList = new List<sevendays_login>();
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
		public static bool HasInstance(int login_day)
		{
			string key = login_day.ToString();
			// Reads _dict_ directly without the init or hook checks. It is false before Initialize
			// and after the transition.
			return _dict_.ContainsKey(key);
		}

		public static sevendays_login GetInstance(int login_day)
		{
			if (!_isInited_)
			{
				return null;
			}

			// Same key text as GetKeyInDict, because int concatenation uses ToString.
			string key = "" + login_day;

			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(sevendays_login), key) as sevendays_login;
			}

			sevendays_login ret = null;
			if (!_dict_.TryGetValue(key, out ret))
			{
				// An unknown day throws when no hook is set.
				throw new Exception("在名为" + "sevendays_login" + "的GDS文件中没有发现key : " + key);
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
				externalDumper(typeof(sevendays_login), keyList, instList);
			}
			// Clearing leaves _isInited_ true, so a later Initialize call returns at once.
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
