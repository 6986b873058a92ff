/*
 * Holds the level rows of one CSV table as building_archercamp records in a static dictionary
 * keyed by the level's decimal text. Initialize fills the dictionary once from string[] rows, and
 * GetInstance, HasInstance, Find and GetCount read it. TransitionToExternalMode stores a lookup
 * delegate and clears the dictionary. After that, GetInstance forwards each key to the delegate,
 * Find throws NotSupportedException, and the count and existence checks see an empty table.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_archercamp.csv的文件
///</summary>
public sealed class building_archercamp
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_archercampFilter(building_archercamp obj);

    public int archercamp_lv;
    public int troop_capacity;
    public int train_capacity;
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_archercamp> _dict_ = new Dictionary<string,building_archercamp>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // The flag makes a reload a no-op. An empty row list still counts as loaded.
        if (_isInited_) return;
        foreach (string[] objArr in data)
        {
            var gdsRecord = CreateInstance(objArr);
            var key = gdsRecord.GetKeyInDict();
            // Dictionary.Add throws on a repeated level, for example two rows starting with 3, and
            // the flag below then stays false.
            _dict_.Add(key, gdsRecord);
        }

        _isInited_ = true;
    }

    //通过数组来内联创建实体，避免反射性能损失
    private static building_archercamp CreateInstance(string[] objArr)
    {
        // Every column is read as an int by position 0 to 2, so each row needs at least three
        // entries.
        return new building_archercamp()
        {
            archercamp_lv = CSVParser.GetAsInt(objArr[0])
            ,troop_capacity = CSVParser.GetAsInt(objArr[1])
            ,train_capacity = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			return archercamp_lv.ToString();
    }
    
    public static List<building_archercamp> Find(building_archercampFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        // A fresh list is built on each call, so adding or removing items in it does not change
        // the stored set.
        List<building_archercamp> ret = new List<building_archercamp>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int archercamp_lv)
    {
        string dictKey = archercamp_lv.ToString() ;
        return _dict_.ContainsKey(dictKey);
    }

    public static building_archercamp GetInstance(int archercamp_lv )
    {
        // Returns null, not an exception, when called before Initialize.
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = archercamp_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_archercamp),dictKey);
            return fetched as building_archercamp;
        }        
        building_archercamp ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为building_archercamp的GDS文件中没有发现key : " + dictKey);
        }
        return ret;
    }


    public static void TransitionToExternalMode(System.Func<System.Type,string,System.Object> externalHook,bool doDump,System.Action< System.Type,List<string>,List<object> > externalDumper)
    {
        // The delegate is set before the dump and the clear, so external mode is already on if the
        // dumper throws.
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
            externalDumper(typeof(building_archercamp),keys,values);
        }
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
