/*
 * Keeps building_infantrycamp records, three int columns per CSV row, in a static dictionary keyed
 * by the level as decimal text. Initialize must run before GetInstance returns anything other than
 * null, and it loads only once. HasInstance, Find and GetCount read the dictionary without
 * checking the load flag. TransitionToExternalMode stores a lookup delegate, can dump the records
 * as parallel lists, and clears the dictionary, after which GetInstance uses the delegate and Find
 * throws.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_infantrycamp.csv的文件
///</summary>
public sealed class building_infantrycamp
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_infantrycampFilter(building_infantrycamp obj);

    public int infantrycamp_lv;
    public int troop_capacity;
    public int train_capacity;
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_infantrycamp> _dict_ = new Dictionary<string,building_infantrycamp>();
	/// <summary>
	/// Shared by every caller, and never reset by any method of this class.
	/// </summary>
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        if (_isInited_) return;
        foreach (string[] objArr in data)
        {
            var gdsRecord = CreateInstance(objArr);
            var key = gdsRecord.GetKeyInDict();
            // The key is the level text, so two rows with the same level make Add throw
            // ArgumentException.
            _dict_.Add(key, gdsRecord);
        }

        _isInited_ = true;
    }

    //通过数组来内联创建实体，避免反射性能损失
    private static building_infantrycamp CreateInstance(string[] objArr)
    {
        // Level, troop capacity and train capacity are read as ints from columns 0, 1 and 2.
        return new building_infantrycamp()
        {
            infantrycamp_lv = CSVParser.GetAsInt(objArr[0])
            ,troop_capacity = CSVParser.GetAsInt(objArr[1])
            ,train_capacity = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			// Level 2 gives "2". Any other key format would stop HasInstance and GetInstance from
			// matching.
			return infantrycamp_lv.ToString();
    }
    
    public static List<building_infantrycamp> Find(building_infantrycampFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_infantrycamp> ret = new List<building_infantrycamp>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                // The same stored instances are returned, so changing a field through one changes
                // it for every lookup.
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int infantrycamp_lv)
    {
        string dictKey = infantrycamp_lv.ToString() ;
        return _dict_.ContainsKey(dictKey);
    }

    public static building_infantrycamp GetInstance(int infantrycamp_lv )
    {
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = infantrycamp_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_infantrycamp),dictKey);
            // Null from the delegate, or an object of another type, comes back as null.
            return fetched as building_infantrycamp;
        }        
        building_infantrycamp ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为building_infantrycamp的GDS文件中没有发现key : " + dictKey);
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
            externalDumper(typeof(building_infantrycamp),keys,values);
        }
        // Clearing does not touch the load flag, so Initialize cannot refill the dictionary
        // afterwards.
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
