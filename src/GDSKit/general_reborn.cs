/*
 * Builds a static, keyed table of rows from parsed string arrays. Each row holds one int, five
 * floats and an array of three-part consume entries. Initialize sends each row through
 * CreateInstance and stores the result under the text of general_quality. GetInstance,
 * HasInstance, Find and GetCount all read that one dictionary. TransitionToExternalMode can pass
 * the rows to a dumper, install a lookup hook and empty the dictionary. After that, GetInstance
 * asks the hook, while Find throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class general_reborn
    {
	    public int general_quality; // 武将品质
	    public float generl_reborn_exp_multiply; // 武将经验加成
	    public float generl_reborn_growth_multiply; // 武将成长加成
	    public float generl_reborn_silver_multiply; // 银币加成
	    public float generl_reborn_fragment_multiply; // 武将碎片加成
	    public float generl_reborn_item_multiply; // 道具奖励加成
	    public  composed_generl_reborn_consume[] generl_reborn_consume; // 重生消耗(代价)
	    
		/// <summary>
		/// While this is non-null, GetInstance sends every lookup to the hook with the type and the
		/// string key, and Find throws instead of scanning.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		/// <summary>
		/// Keyed by the decimal text of general_quality, so quality 4 is stored under "4". Every
		/// static lookup below builds its key the same way.
		/// </summary>
		static Dictionary<string, general_reborn> _dict_ = new Dictionary<string, general_reborn>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Only the first call loads rows; later calls return at once, even when given different
		/// data. A repeated quality makes Dictionary.Add throw ArgumentException, which leaves
		/// _isInited_ false while the rows before it stay stored.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				general_reborn obj = general_reborn.CreateInstance(i);
				string key = obj.GetKeyInDict();
				general_reborn._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		private static general_reborn CreateInstance(string[] objArr)
		{
			#region 自动构建
			general_reborn obj = new general_reborn();
			obj.general_quality = CSVParser.GetAsInt(objArr[0]);
			obj.generl_reborn_exp_multiply = CSVParser.GetAsFloat(objArr[1]);
			obj.generl_reborn_growth_multiply = CSVParser.GetAsFloat(objArr[2]);
			obj.generl_reborn_silver_multiply = CSVParser.GetAsFloat(objArr[3]);
			obj.generl_reborn_fragment_multiply = CSVParser.GetAsFloat(objArr[4]);
			obj.generl_reborn_item_multiply = CSVParser.GetAsFloat(objArr[5]);
			// Each element from GetAsStructArray goes through GetAsMetaArray, and entries 0, 1 and
			// 2 fill type, name and quantity in that order. The array is sized to the element
			// count, so zero elements give an empty array, not null.
			var generl_reborn_consumeArr = CSVParser.GetAsStructArray(objArr[6]);
			obj.generl_reborn_consume = new composed_generl_reborn_consume[generl_reborn_consumeArr.Length];
			for (int i = 0; i < generl_reborn_consumeArr.Length; i++)
		    {
				composed_generl_reborn_consume _tempObj = new composed_generl_reborn_consume();
				var _meta = CSVParser.GetAsMetaArray(generl_reborn_consumeArr[i]);
				_tempObj.consume_type = CSVParser.GetAsInt(_meta[0]);
				_tempObj.consume_name = string.Intern(CSVParser.GetAsString(_meta[1]));
				_tempObj.consume_quantity = CSVParser.GetAsInt(_meta[2]);
				obj.generl_reborn_consume[i] = _tempObj;
			}
    
			#endregion
			return obj;
		}

		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += general_quality.ToString();
			return _tmp_;
		}
		/// <summary>
		/// Applies the filter to every stored row and returns the matches in dictionary enumeration
		/// order. An empty table gives an empty list.
		/// </summary>
		public static List<general_reborn> Find(general_rebornFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<general_reborn> _arr = new List<general_reborn>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		/// <summary>
		/// Reads only the local dictionary. It returns false before Initialize, and for every key
		/// once TransitionToExternalMode has cleared the table.
		/// </summary>
		public static bool HasInstance(int general_quality)
		{
			string _tmp_ = "";
			_tmp_ += general_quality.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize. In external mode it returns the hook's result, or null
		/// when that result is not a general_reborn. Otherwise a missing key throws rather than
		/// returning null.
		/// </summary>
		public static general_reborn GetInstance (int general_quality)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += general_quality.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(general_reborn), _tmp_) as general_reborn;
			
			general_reborn obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为general_reborn的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// The hook is stored first. If doDump is set, keys and values are then passed as two lists
		/// in matching order. The dictionary is cleared either way, so GetCount drops to 0. With a
		/// null hook, later lookups fall back to the empty dictionary and throw.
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
				externalDumper(typeof(general_reborn), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool general_rebornFilter(general_reborn obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}

		public class composed_generl_reborn_consume
		{
			public int consume_type;
			public string consume_name;
			public int consume_quantity;
		}
	}
}
