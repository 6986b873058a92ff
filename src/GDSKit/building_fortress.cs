/*
 * Keeps building_fortress records, two int columns per CSV row, in a static dictionary keyed by
 * the fortress level as text. Initialize fills the dictionary once and sets a flag, and
 * GetInstance returns null while that flag is false. Find, HasInstance and GetCount work on the
 * dictionary alone. TransitionToExternalMode stores a lookup delegate, can dump the records, and
 * clears the dictionary, so later GetInstance calls go through the delegate.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_fortress.csv的文件
///</summary>
public sealed class building_fortress
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_fortressFilter(building_fortress obj);

    public int fortress_lv;
    public int receive_help_time;
    /// <summary>
    /// Written only by TransitionToExternalMode. Passing a null hook there leaves GetInstance on
    /// the now-empty dictionary.
    /// </summary>
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_fortress> _dict_ = new Dictionary<string,building_fortress>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // Only the first call loads anything. An empty list still sets the flag and leaves the
        // table with no records.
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
    private static building_fortress CreateInstance(string[] objArr)
    {
        // Only columns 0 (level) and 1 (help time) are read. Any further entries in a row are
        // ignored.
        return new building_fortress()
        {
            fortress_lv = CSVParser.GetAsInt(objArr[0])
            ,receive_help_time = CSVParser.GetAsInt(objArr[1])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			// Level 10 maps to the key "10". The same conversion is repeated in HasInstance and
			// GetInstance.
			return fortress_lv.ToString();
    }
    
    public static List<building_fortress> Find(building_fortressFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			// Find has no external path, so it throws rather than return a partial result.
			throw new System.NotSupportedException();
        }

        List<building_fortress> ret = new List<building_fortress>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int fortress_lv)
    {
        string dictKey = fortress_lv.ToString() ;
        return _dict_.ContainsKey(dictKey);
    }

    public static building_fortress GetInstance(int fortress_lv )
    {
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = fortress_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_fortress),dictKey);
            return fetched as building_fortress;
        }        
        building_fortress ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            // A missing level is an error here, unlike the null returned before Initialize.
            throw new System.Exception("在名为building_fortress的GDS文件中没有发现key : " + dictKey);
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
            externalDumper(typeof(building_fortress),keys,values);
        }
        // Runs after the optional dump, so the dumper receives the records before they are
        // dropped.
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
