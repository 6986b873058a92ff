/*
 * Keeps a static table of two-int rows keyed by the first column's decimal text. Initialize fills
 * it once through CreateInstance. GetInstance, HasInstance, Find and GetCount read it.
 * TransitionToExternalMode optionally dumps the rows, redirects GetInstance to a hook and empties
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class growth_fund
    {
	    public int fortress_lv; // 要塞等级
	    public int fund_gold; // 必须元宝 
	    
		/// <summary>
		/// Non-null makes GetInstance ask this hook and makes Find throw.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		static Dictionary<string, growth_fund> _dict_ = new Dictionary<string, growth_fund>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Later calls do nothing. A repeated fortress_lv throws from Dictionary.Add, with
		/// _isInited_ left false and the earlier rows kept.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				growth_fund obj = growth_fund.CreateInstance(i);
				string key = obj.GetKeyInDict();
				growth_fund._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		private static growth_fund CreateInstance(string[] objArr)
		{
			#region 自动构建
			growth_fund obj = new growth_fund();
			obj.fortress_lv = CSVParser.GetAsInt(objArr[0]);
			obj.fund_gold = CSVParser.GetAsInt(objArr[1]);
    
			#endregion
			return obj;
		}

		/// <summary>
		/// Level 10 is stored under "10".
		/// </summary>
		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += fortress_lv.ToString();
			return _tmp_;
		}
		public static List<growth_fund> Find(growth_fundFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<growth_fund> _arr = new List<growth_fund>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		public static bool HasInstance(int fortress_lv)
		{
			string _tmp_ = "";
			_tmp_ += fortress_lv.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize and the hook's result in external mode. A level not
		/// loaded throws.
		/// </summary>
		public static growth_fund GetInstance (int fortress_lv)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += fortress_lv.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(growth_fund), _tmp_) as growth_fund;
			
			growth_fund obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为growth_fund的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// Hands keys and rows over as matching lists when doDump is true, and clears the
		/// dictionary in every case, so GetCount becomes 0.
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
				externalDumper(typeof(growth_fund), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool growth_fundFilter(growth_fund obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}
	}
}
