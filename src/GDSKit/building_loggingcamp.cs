/*
 * Holds the rows of one CSV table as building_loggingcamp records in a static dictionary whose
 * keys are the level's decimal text. Initialize parses every row with CreateInstance, stores it
 * under GetKeyInDict's key, and then sets the load flag. GetInstance checks that flag, then uses
 * either the external delegate or the dictionary. TransitionToExternalMode installs the delegate,
 * can dump the records, and clears the dictionary, which leaves Find throwing and GetCount at
 * zero.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_loggingcamp.csv的文件
///</summary>
public sealed class building_loggingcamp
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_loggingcampFilter(building_loggingcamp obj);

    public int loggingcamp_lv;
    public int wood_rate;
    public int wood_collectlimit;
    /// <summary>
    /// Null means lookups use the dictionary. It is set only through TransitionToExternalMode.
    /// </summary>
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_loggingcamp> _dict_ = new Dictionary<string,building_loggingcamp>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // A repeat call returns at once. A failure inside the loop leaves the flag false and keeps
        // the rows already added.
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
    private static building_loggingcamp CreateInstance(string[] objArr)
    {
        // Columns 0 to 2 are parsed as ints for level, wood rate and wood limit.
        return new building_loggingcamp()
        {
            loggingcamp_lv = CSVParser.GetAsInt(objArr[0])
            ,wood_rate = CSVParser.GetAsInt(objArr[1])
            ,wood_collectlimit = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			// Level 8 yields the key "8", the same text both lookups build.
			return loggingcamp_lv.ToString();
    }
    
    public static List<building_loggingcamp> Find(building_loggingcampFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_loggingcamp> ret = new List<building_loggingcamp>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int loggingcamp_lv)
    {
        string dictKey = loggingcamp_lv.ToString() ;
        // Looks only in the dictionary, so it ignores any installed delegate.
        return _dict_.ContainsKey(dictKey);
    }

    public static building_loggingcamp GetInstance(int loggingcamp_lv )
    {
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = loggingcamp_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_loggingcamp),dictKey);
            return fetched as building_loggingcamp;
        }        
        building_loggingcamp ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            // Reached only in local mode after loading, when the level has no row.
            throw new System.Exception("在名为building_loggingcamp的GDS文件中没有发现key : " + dictKey);
        }
        return ret;
    }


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
            externalDumper(typeof(building_loggingcamp),keys,values);
        }
        // Runs whether or not a dump was made, so the local records are always dropped.
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
