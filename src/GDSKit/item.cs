/*
 * Builds a static table of eleven-column rows keyed by the item_name string. Initialize converts
 * each string array through CreateInstance and stores it once. GetInstance, HasInstance, Find and
 * GetCount read the shared dictionary. TransitionToExternalMode optionally dumps the rows, points
 * GetInstance at an external hook and clears the local table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class item
    {
	    public string item_name; // 名称
	    public string item_icon; // 图标
	    public int item_quality; // 品级
	    public int item_order; // 序列号
	    public int item_sort; // 分类
	    public int item_type; // 类型
	    public int is_usable; // 是否可用
	    public int is_usable_all; // 全体使用
	    public int parameter_1; // 参数1
	    public int parameter_2; // 参数2
	    public int item_source; // 来源
	    
		/// <summary>
		/// While set, GetInstance forwards the type and name here, and Find throws.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		/// <summary>
		/// Lookups use the default ordinal, case-sensitive string comparison on the name.
		/// </summary>
		static Dictionary<string, item> _dict_ = new Dictionary<string, item>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Only the first call loads. A duplicate name throws ArgumentException, leaving a partial
		/// table and _isInited_ false.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				item obj = item.CreateInstance(i);
				string key = obj.GetKeyInDict();
				item._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		/// <summary>
		/// Reads columns 0 to 10 by fixed index, and interns the two text columns so equal texts
		/// share one instance.
		/// </summary>
		private static item CreateInstance(string[] objArr)
		{
			#region 自动构建
			item obj = new item();
			obj.item_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			obj.item_icon = string.Intern(CSVParser.GetAsString(objArr[1]));
			obj.item_quality = CSVParser.GetAsInt(objArr[2]);
			obj.item_order = CSVParser.GetAsInt(objArr[3]);
			obj.item_sort = CSVParser.GetAsInt(objArr[4]);
			obj.item_type = CSVParser.GetAsInt(objArr[5]);
			obj.is_usable = CSVParser.GetAsInt(objArr[6]);
			obj.is_usable_all = CSVParser.GetAsInt(objArr[7]);
			obj.parameter_1 = CSVParser.GetAsInt(objArr[8]);
			obj.parameter_2 = CSVParser.GetAsInt(objArr[9]);
			obj.item_source = CSVParser.GetAsInt(objArr[10]);
    
			#endregion
			return obj;
		}

		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += item_name.ToString();
			return _tmp_;
		}
		public static List<item> Find(itemFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<item> _arr = new List<item>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		/// <summary>
		/// Only the local table is checked. A null name throws NullReferenceException.
		/// </summary>
		public static bool HasInstance(string item_name)
		{
			string _tmp_ = "";
			_tmp_ += item_name.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize and the hook's result in external mode. A name not loaded
		/// throws, naming the key in the message.
		/// </summary>
		public static item GetInstance (string item_name)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += item_name.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(item), _tmp_) as item;
			
			item obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为item的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// The dump lists keep keys and rows at matching positions. Clearing always follows, so
		/// HasInstance is false afterwards.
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
				externalDumper(typeof(item), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool itemFilter(item obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
