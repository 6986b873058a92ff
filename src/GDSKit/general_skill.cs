/*
 * Keeps a static table of parsed rows keyed by two ints joined with "^". Initialize converts each
 * string array through CreateInstance and fills the dictionary once. GetInstance, HasInstance,
 * Find and GetCount read it. TransitionToExternalMode can dump the rows, switch GetInstance to an
 * external hook and clear the local table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class general_skill
    {
	    public int skill_id; // 技能ID
	    public int skill_level; // 技能等级
	    public string skill_name; // 技能名称
	    public string skill_icon; // 技能图标
	    public int corresponding_table; // 达标等级id
	    /// <summary>
	    /// Created with the object so CreateInstance can append to it directly. A column with no
	    /// entries leaves it empty rather than null.
	    /// </summary>
	    public List<int> table_id = new List<int>(); // 匹配条件
	    public int skill_point_cost; // 升级技能点（消耗）
	    public int silver_cost; // 升级银币（消耗）
	    public int skill_power; // 技能战力
	    
		/// <summary>
		/// Non-null switches GetInstance to this hook and makes Find throw NotImplementedException.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		static Dictionary<string, general_skill> _dict_ = new Dictionary<string, general_skill>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Loads only on the first call. A duplicate composite key makes Dictionary.Add throw, and
		/// _isInited_ stays false with the earlier rows kept.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				general_skill obj = general_skill.CreateInstance(i);
				string key = obj.GetKeyInDict();
				general_skill._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		private static general_skill CreateInstance(string[] objArr)
		{
			#region 自动构建
			general_skill obj = new general_skill();
			obj.skill_id = CSVParser.GetAsInt(objArr[0]);
			obj.skill_level = CSVParser.GetAsInt(objArr[1]);
			obj.skill_name = string.Intern(CSVParser.GetAsString(objArr[2]));
			obj.skill_icon = string.Intern(CSVParser.GetAsString(objArr[3]));
			obj.corresponding_table = CSVParser.GetAsInt(objArr[4]);
			// Each entry returned for column 5 is parsed as an int and appended in order.
			var table_idArr = CSVParser.GetAsMetaArray(objArr[5]);
			foreach (var _tmp in table_idArr)
			{
				obj.table_id.Add(CSVParser.GetAsInt(_tmp));
			}
			obj.skill_point_cost = CSVParser.GetAsInt(objArr[6]);
			obj.silver_cost = CSVParser.GetAsInt(objArr[7]);
			obj.skill_power = CSVParser.GetAsInt(objArr[8]);
    
			#endregion
			return obj;
		}

		/// <summary>
		/// The separator keeps pairs apart: id 1 with level 12 gives "1^12", while id 11 with level
		/// 2 gives "11^2". HasInstance and GetInstance must build keys in exactly this form.
		/// </summary>
		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += skill_id.ToString();
			_tmp_ += "^";
			_tmp_ += skill_level.ToString();
			return _tmp_;
		}
		public static List<general_skill> Find(general_skillFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<general_skill> _arr = new List<general_skill>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		public static bool HasInstance(int skill_id, int skill_level)
		{
			string _tmp_ = "";
			_tmp_ += skill_id.ToString();
			_tmp_ += "^";
			_tmp_ += skill_level.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize, and the hook's result cast with as in external mode.
		/// Otherwise it throws when, say, "1001^3" is absent.
		/// </summary>
		public static general_skill GetInstance (int skill_id, int skill_level)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += skill_id.ToString();
			_tmp_ += "^";
			_tmp_ += skill_level.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(general_skill), _tmp_) as general_skill;
			
			general_skill obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为general_skill的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// Stores the hook, optionally dumps keys and values in parallel lists, then always empties
		/// the dictionary.
		/// </summary>
		public static void TransitionToExternalMode(Func<Type, string, object> externalHook, 
			bool doDump, Action<Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			
			if (doDump)
			{
				var _keyList = new List<string>();
				var _valueList = new List<object>();
				// 这一步说明: 非buildin/object类型数据对象也支持多主键
				foreach (var _pair in _dict_)
				{
					_keyList.Add(_pair.Key);
					_valueList.Add(_pair.Value);
				}
				externalDumper(typeof(general_skill), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool general_skillFilter(general_skill obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
