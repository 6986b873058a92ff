/*
 * Holds a static lookup table, keyed by one int, of rows that each carry two ints. Initialize
 * parses each string row once through CreateInstance into the dictionary. GetInstance reads that
 * dictionary, or an external hook after TransitionToExternalMode has emptied it. HasInstance, Find
 * and GetCount see only the local dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class general_skill_buy
    {
	    public int general_skill_buy_counts; // 购买技能点次数
	    public int general_skill_buy_price; // 购买价格
	    
		/// <summary>
		/// Once set, every GetInstance call goes through this hook, and Find throws.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		static Dictionary<string, general_skill_buy> _dict_ = new Dictionary<string, general_skill_buy>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Repeat calls are ignored after the first success. A repeated count value throws
		/// ArgumentException from Dictionary.Add and leaves the table partly filled, with
		/// _isInited_ still false.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				general_skill_buy obj = general_skill_buy.CreateInstance(i);
				string key = obj.GetKeyInDict();
				general_skill_buy._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		private static general_skill_buy CreateInstance(string[] objArr)
		{
			#region 自动构建
			general_skill_buy obj = new general_skill_buy();
			obj.general_skill_buy_counts = CSVParser.GetAsInt(objArr[0]);
			obj.general_skill_buy_price = CSVParser.GetAsInt(objArr[1]);
    
			#endregion
			return obj;
		}

		/// <summary>
		/// The key is just the count's decimal text, so count 3 is stored under "3".
		/// </summary>
		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += general_skill_buy_counts.ToString();
			return _tmp_;
		}
		public static List<general_skill_buy> Find(general_skill_buyFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<general_skill_buy> _arr = new List<general_skill_buy>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		public static bool HasInstance(int general_skill_buy_counts)
		{
			string _tmp_ = "";
			_tmp_ += general_skill_buy_counts.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize. In external mode it returns the hook's result, or null
		/// if that is not a general_skill_buy. Otherwise a missing key throws.
		/// </summary>
		public static general_skill_buy GetInstance (int general_skill_buy_counts)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += general_skill_buy_counts.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(general_skill_buy), _tmp_) as general_skill_buy;
			
			general_skill_buy obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为general_skill_buy的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// If doDump is set, the keys and rows are handed over as two lists with matching positions
		/// before the dictionary is cleared. HasInstance is then false and GetCount is 0.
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
				externalDumper(typeof(general_skill_buy), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool general_skill_buyFilter(general_skill_buy obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
