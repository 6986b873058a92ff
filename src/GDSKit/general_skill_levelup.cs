/*
 * Keeps a static table of three-int rows keyed by the first column. Initialize parses each row
 * once through CreateInstance and stores it under that value's text. GetInstance, HasInstance,
 * Find and GetCount read the same dictionary. TransitionToExternalMode can dump the rows, hand
 * GetInstance to an external hook and empty the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class general_skill_levelup
    {
	    public int skill_level; // 技能等级
	    public int skill_point_cost; // 技能点（消耗）
	    public int silver_cost; // 银币（消耗）
	    
		/// <summary>
		/// Non-null means GetInstance delegates to this hook and Find throws.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		static Dictionary<string, general_skill_levelup> _dict_ = new Dictionary<string, general_skill_levelup>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Loads only once; later calls are ignored. A duplicate level throws ArgumentException
		/// from Dictionary.Add, keeping the rows added so far and leaving _isInited_ false.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				general_skill_levelup obj = general_skill_levelup.CreateInstance(i);
				string key = obj.GetKeyInDict();
				general_skill_levelup._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		private static general_skill_levelup CreateInstance(string[] objArr)
		{
			#region 自动构建
			general_skill_levelup obj = new general_skill_levelup();
			obj.skill_level = CSVParser.GetAsInt(objArr[0]);
			obj.skill_point_cost = CSVParser.GetAsInt(objArr[1]);
			obj.silver_cost = CSVParser.GetAsInt(objArr[2]);
    
			#endregion
			return obj;
		}

		/// <summary>
		/// Level 5 is stored under "5". HasInstance and GetInstance must rebuild the key the same
		/// way.
		/// </summary>
		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += skill_level.ToString();
			return _tmp_;
		}
		public static List<general_skill_levelup> Find(general_skill_levelupFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<general_skill_levelup> _arr = new List<general_skill_levelup>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		/// <summary>
		/// Looks only at the local dictionary, so it is false before Initialize and for all keys
		/// after the switch to external mode.
		/// </summary>
		public static bool HasInstance(int skill_level)
		{
			string _tmp_ = "";
			_tmp_ += skill_level.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize and the hook's result in external mode, or null if the
		/// cast with as fails. A level that was not loaded throws.
		/// </summary>
		public static general_skill_levelup GetInstance (int skill_level)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += skill_level.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(general_skill_levelup), _tmp_) as general_skill_levelup;
			
			general_skill_levelup obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为general_skill_levelup的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// The dumper receives keys and rows as two lists in the same order. The table is then
		/// cleared whether or not a dump happened.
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
				externalDumper(typeof(general_skill_levelup), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool general_skill_levelupFilter(general_skill_levelup obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
