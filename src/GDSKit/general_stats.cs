/*
 * Loads rows of sixteen columns into a static dictionary keyed by the general_name string. Each
 * row holds interned strings, ints, floats and an array of three-int entries. Initialize runs
 * once, converting each row with CreateInstance. GetInstance reads the dictionary until
 * TransitionToExternalMode clears it and installs a hook. HasInstance, Find and GetCount always
 * use the local dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class general_stats
    {
	    public string general_name; // 武将名称
	    public string general_type; // 武将兵种
	    public string general_icon; // 武将图标路径和文件名
	    public string general_image; // 武将招募图片路径和文件名
	    public int general_quality; // 武将品质
	    public int initial_attack; // 初始武力
	    public int initial_life; // 初始生命
	    public int initial_defense; // 初始防御
	    public int initial_leadership; // 初始带兵
	    public float initial_growrate; // 初始成长率
	    public float coefficient_attack; // 升级增加武力系数
	    public float coefficient_defense; // 升级增加防御系数
	    public float coefficient_life; // 升级增加生命系数
	    public float coefficient_leadership; // 升级增加带兵系数
	    public  composed_skill_information[] skill_information; // 技能信息[|^位置,技能ID,解锁等级]
	    public string recommend_troop; // 推荐兵种
	    
		/// <summary>
		/// While non-null, GetInstance passes the type and name to this hook, and Find throws
		/// NotImplementedException.
		/// </summary>
		private static Func<Type, string, object> _externalDataSource_;
		
		/// <summary>
		/// Uses the default string comparer, which is ordinal and case-sensitive, so "Guan" and
		/// "guan" are separate keys.
		/// </summary>
		static Dictionary<string, general_stats> _dict_ = new Dictionary<string, general_stats>();
		
		static bool _isInited_ = false;
		/// <summary>
		/// Runs once only. Two rows with the same name make Dictionary.Add throw, leaving
		/// _isInited_ false with the earlier rows already stored.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_)
				return;
			foreach (var i in data)
			{
				general_stats obj = general_stats.CreateInstance(i);
				string key = obj.GetKeyInDict();
				general_stats._dict_.Add(key, obj);
			}
				
			_isInited_ = true;
		}

		/// <summary>
		/// Columns are read at fixed positions 0 to 15, so a row with fewer entries throws on
		/// indexing.
		/// </summary>
		private static general_stats CreateInstance(string[] objArr)
		{
			#region 自动构建
			general_stats obj = new general_stats();
			obj.general_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			obj.general_type = string.Intern(CSVParser.GetAsString(objArr[1]));
			obj.general_icon = string.Intern(CSVParser.GetAsString(objArr[2]));
			obj.general_image = string.Intern(CSVParser.GetAsString(objArr[3]));
			obj.general_quality = CSVParser.GetAsInt(objArr[4]);
			obj.initial_attack = CSVParser.GetAsInt(objArr[5]);
			obj.initial_life = CSVParser.GetAsInt(objArr[6]);
			obj.initial_defense = CSVParser.GetAsInt(objArr[7]);
			obj.initial_leadership = CSVParser.GetAsInt(objArr[8]);
			obj.initial_growrate = CSVParser.GetAsFloat(objArr[9]);
			obj.coefficient_attack = CSVParser.GetAsFloat(objArr[10]);
			obj.coefficient_defense = CSVParser.GetAsFloat(objArr[11]);
			obj.coefficient_life = CSVParser.GetAsFloat(objArr[12]);
			obj.coefficient_leadership = CSVParser.GetAsFloat(objArr[13]);
			// Each element of column 14 is passed to GetAsMetaArray, and its entries 0, 1 and 2
			// become position, id and unlock level in that order. The array length equals the
			// element count, so no elements give an empty array.
			var skill_informationArr = CSVParser.GetAsStructArray(objArr[14]);
			obj.skill_information = new composed_skill_information[skill_informationArr.Length];
			for (int i = 0; i < skill_informationArr.Length; i++)
		    {
				composed_skill_information _tempObj = new composed_skill_information();
				var _meta = CSVParser.GetAsMetaArray(skill_informationArr[i]);
				_tempObj.skill_position = CSVParser.GetAsInt(_meta[0]);
				_tempObj.skill_id = CSVParser.GetAsInt(_meta[1]);
				_tempObj.skill_unlock_level = CSVParser.GetAsInt(_meta[2]);
				obj.skill_information[i] = _tempObj;
			}
    		// Read after the loop, from the last fixed column.
    		obj.recommend_troop = string.Intern(CSVParser.GetAsString(objArr[15]));
    
			#endregion
			return obj;
		}

		/// <summary>
		/// The key is the name itself, so the row for "A" is stored under "A".
		/// </summary>
		private string GetKeyInDict()
		{
			string _tmp_ = "";
			_tmp_ += general_name.ToString();
			return _tmp_;
		}
		public static List<general_stats> Find(general_statsFilter filter)
        {
			if (_externalDataSource_ != null)
                throw new System.NotImplementedException();

            List<general_stats> _arr = new List<general_stats>();
            foreach (var _pair in _dict_)
            {
                if (filter(_pair.Value))
                    _arr.Add(_pair.Value);
            }
            return _arr;
        }
		/// <summary>
		/// Reads only the local dictionary. A null name throws NullReferenceException when ToString
		/// is called on it.
		/// </summary>
		public static bool HasInstance(string general_name)
		{
			string _tmp_ = "";
			_tmp_ += general_name.ToString();
			
			return _dict_.ContainsKey(_tmp_);
		}


		/// <summary>
		/// Returns null before Initialize, before the name is touched. After that, a null name
		/// throws NullReferenceException. In external mode the hook's result is cast with as. A
		/// name not loaded throws.
		/// </summary>
		public static general_stats GetInstance (string general_name)
		{
			if (_isInited_ == false)
                return null;
			
			string _tmp_ = "";
			_tmp_ += general_name.ToString();

			
			if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(general_stats), _tmp_) as general_stats;
			
			general_stats obj = null;
			if ( _dict_.TryGetValue(_tmp_, out obj))
			{
				return obj;
			}
			else
			{
				throw new Exception("在名为general_stats的GDS文件中没有发现key : " + _tmp_);
			}
		}
				
		/// <summary>
		/// The hook is stored, the rows are optionally dumped as parallel key and value lists, then
		/// the dictionary is always cleared.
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
				externalDumper(typeof(general_stats), _keyList, _valueList);
			}
			
			_dict_.Clear();
		}
		public delegate bool general_statsFilter(general_stats obj);
		public static int GetCount()
		{
			return _dict_.Count;
		}

		public class composed_skill_information
		{
			public int skill_position;
			public int skill_id;
			public int skill_unlock_level;
		}
	}
}
