/*
 * Stores building_market records, four int columns per CSV row, in a static dictionary keyed by
 * the market level as decimal text. Initialize fills it once, and GetInstance, HasInstance, Find
 * and GetCount read it. TransitionToExternalMode sets a lookup delegate, optionally hands every
 * key and record to a dumper, then clears the dictionary. From then on GetInstance calls the
 * delegate and Find throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_market.csv的文件
///</summary>
public sealed class building_market
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_marketFilter(building_market obj);

    public int market_lv;
    public int max_resource_transportation;
    public int tax_rate;
    public int squad_count;
    /// <summary>
    /// A non-null delegate takes over GetInstance for this type only, since the field is per class.
    /// </summary>
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_market> _dict_ = new Dictionary<string,building_market>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // Only the first call loads. An empty list marks the table loaded with zero records.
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
    private static building_market CreateInstance(string[] objArr)
    {
        // This class reads four columns, 0 to 3, so each row needs at least four entries.
        return new building_market()
        {
            market_lv = CSVParser.GetAsInt(objArr[0])
            ,max_resource_transportation = CSVParser.GetAsInt(objArr[1])
            ,tax_rate = CSVParser.GetAsInt(objArr[2])
            ,squad_count = CSVParser.GetAsInt(objArr[3])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			// Level 3 becomes "3". HasInstance and GetInstance convert their argument the same
			// way.
			return market_lv.ToString();
    }
    
    public static List<building_market> Find(building_marketFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_market> ret = new List<building_market>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        // Returns a new list, which is empty when no record passes the filter.
        return ret;
    }

    public static bool HasInstance(int market_lv)
    {
        string dictKey = market_lv.ToString() ;
        return _dict_.ContainsKey(dictKey);
    }

    public static building_market GetInstance(int market_lv )
    {
        if (!_isInited_)
        {
            // Null before loading. After loading, an unknown level throws instead.
            return null;
        }
        string dictKey = market_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_market),dictKey);
            return fetched as building_market;
        }        
        building_market ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为building_market的GDS文件中没有发现key : " + dictKey);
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
            externalDumper(typeof(building_market),keys,values);
        }
        // Cleared after the dump, so GetCount reports 0 from here on.
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
