/*
 * Turns the rows of one CSV table into building_farm records and keeps them in a static dictionary
 * keyed by the farm level's decimal text. Initialize must run first: it builds and stores every
 * record and sets the flag that GetInstance checks before anything else. Find, HasInstance and
 * GetCount read the dictionary directly. TransitionToExternalMode hands lookups to a delegate, can
 * pass all records to a dumper as parallel key and value lists, and then clears the dictionary.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_farm.csv的文件
///</summary>
public sealed class building_farm
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_farmFilter(building_farm obj);

    public int farm_lv;
    public int food_rate;
    public int food_collectlimit;
    /// <summary>
    /// Shared by every building_farm lookup. While it is null, records come from the local
    /// dictionary.
    /// </summary>
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_farm> _dict_ = new Dictionary<string,building_farm>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        if (_isInited_) return;
        foreach (string[] objArr in data)
        {
            var gdsRecord = CreateInstance(objArr);
            var key = gdsRecord.GetKeyInDict();
            _dict_.Add(key, gdsRecord);
        }

        _isInited_ = true;
    }

    //通过数组来内联创建实体，避免反射性能损失
    private static building_farm CreateInstance(string[] objArr)
    {
        // Level, rate and limit come from columns 0, 1 and 2, in that order.
        return new building_farm()
        {
            farm_lv = CSVParser.GetAsInt(objArr[0])
            ,food_rate = CSVParser.GetAsInt(objArr[1])
            ,food_collectlimit = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			return farm_lv.ToString();
    }
    
    public static List<building_farm> Find(building_farmFilter filter)
    {
        // The delegate answers only single keys, so filtering over all records is refused.
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_farm> ret = new List<building_farm>();
        foreach (var kvp in _dict_)
        {
            // The filter is invoked directly, so a null filter throws as soon as one record is
            // stored.
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int farm_lv)
    {
        string dictKey = farm_lv.ToString() ;
        // For level 5 this tests the key "5". It does not consult the external delegate.
        return _dict_.ContainsKey(dictKey);
    }

    public static building_farm GetInstance(int farm_lv )
    {
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = farm_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_farm),dictKey);
            // The as cast turns a foreign object, or a null from the delegate, into null.
            return fetched as building_farm;
        }        
        building_farm ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为building_farm的GDS文件中没有发现key : " + dictKey);
        }
        return ret;
    }


    /// <summary>
    /// When doDump is false the dumper is never called, so it may be null.
    /// </summary>
    public static void TransitionToExternalMode(System.Func<System.Type,string,System.Object> externalHook,bool doDump,System.Action< System.Type,List<string>,List<object> > externalDumper)
    {
        _externalDataSource_ = externalHook;
        if (doDump)
        {
            List<string> keys = new List<string>();
            List<System.Object> values = new List<object>();

            foreach (var kvp in _dict_)
            {
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }

            //将当前所有数据dump出去
            externalDumper(typeof(building_farm),keys,values);
        }
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
