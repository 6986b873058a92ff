/*
 * Keeps flag-placing scoring rules, each a rule id with two integer factors, in a static
 * dictionary keyed by the rule id string itself. Initialize fills it once from string rows.
 * GetInstance reads it, or a hook set by TransitionToExternalMode, which may dump the entries
 * before clearing them.
 */
using System;
using System.Collections.Generic;
using GDSKit;

namespace GDSKit
{
	public sealed partial class tournament_rule_flagplacing
	{
		public string rule_id;
		public int domestic_score_factor;
		public int foreign_score_factor;
	}

	public sealed partial class tournament_rule_flagplacing
	{
		private static Func<Type, string, object> _externalDataSource_ = null;

		// -------------------------------------------------
		private static Dictionary<string, tournament_rule_flagplacing> _dict_ = new Dictionary<string, tournament_rule_flagplacing>();
		private static bool _isInited_ = false;
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
			{
				return;
			}

			foreach(var linedata in data)
			{
				tournament_rule_flagplacing newInst = CreateInstance(linedata);
				string key = newInst.GetKeyInDict();
				// A repeated rule id makes Add throw, stopping the load with earlier rows kept.
				_dict_.Add(key, newInst);
			}

			_isInited_ = true;
		}

		/// <summary>
		/// 根据本行的数据，生成一条配置
		/// </summary>
		private static tournament_rule_flagplacing CreateInstance(string[] objArr)
		{
			tournament_rule_flagplacing ret = new tournament_rule_flagplacing();
			// Three cells are read, indices 0 to 2.
			ret.rule_id = string.Intern(CSVParser.GetAsString(objArr[0]));
			ret.domestic_score_factor = CSVParser.GetAsInt(objArr[1]);
			ret.foreign_score_factor = CSVParser.GetAsInt(objArr[2]);
			return ret;
		}

		// -------------------------------------------------
		private string GetKeyInDict()
		{
			// The rule id is the key unchanged, with no separator or conversion.
			return rule_id;
		}

		public delegate bool tournament_rule_flagplacingFilter(tournament_rule_flagplacing obj);
		public static List<tournament_rule_flagplacing> Find(tournament_rule_flagplacingFilter filter)
		{
			if (_externalDataSource_ != null)
			{
				// This path throws rather than filtering hook data.
				throw new NotImplementedException();
			}

			var retList = new List<tournament_rule_flagplacing>();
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
		public static bool HasInstance(string rule_id)
		{
			string key = (rule_id);
			// Dictionary.ContainsKey throws ArgumentNullException if rule_id is null.
			return _dict_.ContainsKey(key);
		}

		public static tournament_rule_flagplacing GetInstance(string rule_id)
		{
			if (!_isInited_)
			{
				return null;
			}

			// Concatenating with "" turns a null rule_id into the empty key, so GetInstance(null)
			// looks up "" instead of throwing.
			string key = "" + rule_id;

			if (_externalDataSource_ != null)
			{
				// The as cast yields null if the hook returns another type.
				return _externalDataSource_(typeof(tournament_rule_flagplacing), key) as tournament_rule_flagplacing;
			}

			tournament_rule_flagplacing ret = null;
			if (!_dict_.TryGetValue(key, out ret))
			{
				throw new Exception("在名为" + "tournament_rule_flagplacing" + "的GDS文件中没有发现key : " + key);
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
				externalDumper(typeof(tournament_rule_flagplacing), keyList, instList);
			}
			// After this, GetCount reports 0 and HasInstance finds nothing.
			_dict_.Clear();
		}

		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
