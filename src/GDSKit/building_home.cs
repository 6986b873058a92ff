/*
 * Loads building_home records from string[] CSV rows into a static dictionary keyed by the home
 * level's decimal text. Initialize runs once and fills the dictionary; GetInstance, HasInstance,
 * Find and GetCount all read it. TransitionToExternalMode can pass all current records to a
 * dumper, swaps in a lookup delegate for GetInstance, and empties the dictionary. Find is
 * unavailable while the delegate is set.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_home.csv的文件
///</summary>
public sealed class building_home
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_homeFilter(building_home obj);

    public int home_lv;
    public int silver_rate;
    public int silver_collectlimit;
    /// <summary>
    /// Any non-null delegate means external mode. Its value is what GetInstance returns through.
    /// </summary>
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_home> _dict_ = new Dictionary<string,building_home>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // Skips all work once loaded, so a later call with different rows changes nothing.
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
    private static building_home CreateInstance(string[] objArr)
    {
        // The three ints come from columns 0 to 2. A shorter row throws IndexOutOfRangeException.
        return new building_home()
        {
            home_lv = CSVParser.GetAsInt(objArr[0])
            ,silver_rate = CSVParser.GetAsInt(objArr[1])
            ,silver_collectlimit = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			return home_lv.ToString();
    }
    
    public static List<building_home> Find(building_homeFilter filter)
    {
        // Throws NotSupportedException in external mode instead of searching the emptied
        // dictionary.
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_home> ret = new List<building_home>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int home_lv)
    {
        string dictKey = home_lv.ToString() ;
        // This is false before Initialize, false after the dictionary is cleared, and otherwise
        // true for any loaded level.
        return _dict_.ContainsKey(dictKey);
    }

    public static building_home GetInstance(int home_lv )
    {
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = home_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_home),dictKey);
            return fetched as building_home;
        }        
        building_home ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            // With levels 1 to 20 loaded, asking for 21 throws here.
            throw new System.Exception("在名为building_home的GDS文件中没有发现key : " + dictKey);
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
                // Keys are the level texts and values are the records, at matching positions.
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }

            //将当前所有数据dump出去
            externalDumper(typeof(building_home),keys,values);
        }
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
