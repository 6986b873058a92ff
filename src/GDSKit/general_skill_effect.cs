/*
 * Loads rows of eleven columns, ints, floats and one interned string, into a static dictionary
 * keyed by skill_effect_id. Initialize runs once and routes each row through CreateInstance and
 * GetKeyInDict. The static readers share that dictionary, and GetInstance alone can be redirected
 * to an external hook by TransitionToExternalMode, which also clears the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class general_skill_effect
    {
	    public int skill_effect_id; // 战法技能效果ID
	    public int basic_effect_id; // 基础效果ID（效果表）
	    public string skill_effect_desc; // 效果说明
	    public int target_type; // 目标类型
	    public int target_id; // 目标
	    public int triggercondition; // 触发条件
	    public int triggered_logic; // 触发逻辑
	    public int value_type; // 数量类型
	    public float value; // 值数量
	    public float triggered_probability; // 触发概率
	    public int last_time; // 持续时间
	    
		/// <summary>
		/// Set by TransitionToExternalMode. While non-null, GetInstance asks it and Find throws.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		/// <summary>
		/// Keyed by the decimal text of skill_effect_id, so id 2001 is stored under "2001".
		/// </summary>
		static Dictionary<string, general_skill_effect> _dict_ = new Dictionary<string, general_skill_effect>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// A second call returns without reading its data. Two rows with the same id make
		/// Dictionary.Add throw, with _isInited_ left false and the earlier rows kept.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				general_skill_effect obj = general_skill_effect.CreateInstance(i);
				string key = obj.GetKeyInDict();
				general_skill_effect._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		/// <summary>
		/// Columns are read by fixed position 0 through 10, so the row array must have at least
		/// eleven entries or indexing throws.
		/// </summary>
		private static general_skill_effect CreateInstance(string[] objArr)
		{
			#region 自动构建
			general_skill_effect obj = new general_skill_effect();
			obj.skill_effect_id = CSVParser.GetAsInt(objArr[0]);
			obj.basic_effect_id = CSVParser.GetAsInt(objArr[1]);
			// Interning lets equal description texts across rows share one string instance.
			obj.skill_effect_desc = string.Intern(CSVParser.GetAsString(objArr[2]));
			obj.target_type = CSVParser.GetAsInt(objArr[3]);
			obj.target_id = CSVParser.GetAsInt(objArr[4]);
			obj.triggercondition = CSVParser.GetAsInt(objArr[5]);
			obj.triggered_logic = CSVParser.GetAsInt(objArr[6]);
			obj.value_type = CSVParser.GetAsInt(objArr[7]);
			obj.value = CSVParser.GetAsFloat(objArr[8]);
			obj.triggered_probability = CSVParser.GetAsFloat(objArr[9]);
			obj.last_time = CSVParser.GetAsInt(objArr[10]);
    
			#endregion
			return obj;
		}

		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += skill_effect_id.ToString();
			return _tmp_;
		}
		/// <summary>
		/// Tests every stored row with the filter and returns matches in enumeration order. It
		/// throws in external mode, because the local table is empty by then.
		/// </summary>
		public static List<general_skill_effect> Find(general_skill_effectFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<general_skill_effect> _arr = new List<general_skill_effect>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		public static bool HasInstance(int skill_effect_id)
		{
			string _tmp_ = "";
			_tmp_ += skill_effect_id.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize and the hook's result in external mode. Otherwise it
		/// throws for an id that was not loaded.
		/// </summary>
		public static general_skill_effect GetInstance (int skill_effect_id)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += skill_effect_id.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(general_skill_effect), _tmp_) as general_skill_effect;
			
			general_skill_effect obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为general_skill_effect的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// The hook is stored before the optional dump, and the dictionary is cleared after it in
		/// every case.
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
				externalDumper(typeof(general_skill_effect), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool general_skill_effectFilter(general_skill_effect obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
