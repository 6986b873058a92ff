/*
 * Keeps building_cavalrycamp records, parsed from string[] rows of a CSV table, in a static
 * dictionary whose keys are the level as decimal text. Data comes in once through Initialize,
 * which builds each record with CreateInstance and files it under GetKeyInDict's key. Reads go
 * through GetInstance, HasInstance, Find and GetCount. TransitionToExternalMode points GetInstance
 * at a caller-supplied delegate and discards the local records after an optional dump.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_cavalrycamp.csv的文件
///</summary>
public sealed class building_cavalrycamp
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_cavalrycampFilter(building_cavalrycamp obj);

    public int cavalrycamp_lv;
    public int troop_capacity;
    public int train_capacity;
    /// <summary>
    /// When non-null, it switches GetInstance to the delegate and makes Find throw. It is read only
    /// by those two methods.
    /// </summary>
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_cavalrycamp> _dict_ = new Dictionary<string,building_cavalrycamp>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // Guards against a second load, which would otherwise hit duplicate keys in
        // Dictionary.Add.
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
    private static building_cavalrycamp CreateInstance(string[] objArr)
    {
        return new building_cavalrycamp()
        {
            cavalrycamp_lv = CSVParser.GetAsInt(objArr[0])
            ,troop_capacity = CSVParser.GetAsInt(objArr[1])
            ,train_capacity = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			// Level 7 becomes "7". Both lookups convert their int argument the same way, so their
			// keys match.
			return cavalrycamp_lv.ToString();
    }
    
    public static List<building_cavalrycamp> Find(building_cavalrycampFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_cavalrycamp> ret = new List<building_cavalrycamp>();
        foreach (var kvp in _dict_)
        {
            // The filter is called once per stored record. The result is an empty list when none
            // match.
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int cavalrycamp_lv)
    {
        string dictKey = cavalrycamp_lv.ToString() ;
        return _dict_.ContainsKey(dictKey);
    }

    public static building_cavalrycamp GetInstance(int cavalrycamp_lv )
    {
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = cavalrycamp_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(building_cavalrycamp),dictKey);
            return fetched as building_cavalrycamp;
        }        
        building_cavalrycamp ret = null;
        // An unknown level, such as 99 when only 1 to 10 were loaded, throws with "99" in the
        // message.
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为building_cavalrycamp的GDS文件中没有发现key : " + dictKey);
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

            // keys[i] and values[i] come from the same entry, so the two lists stay aligned.
            foreach (var kvp in _dict_)
            {
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }

            //将当前所有数据dump出去
            externalDumper(typeof(building_cavalrycamp),keys,values);
        }
        // Emptied even when no dump is made, so GetCount then returns 0 and HasInstance returns
        // false.
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
