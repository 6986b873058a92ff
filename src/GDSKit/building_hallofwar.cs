/*
 * Stores building_hallofwar records read from string[] CSV rows in a static dictionary keyed by
 * the level's decimal text. Initialize builds each record with CreateInstance, keys it with
 * GetKeyInDict and marks the table loaded. Lookups by level, filtered searches and the count all
 * share that dictionary. After TransitionToExternalMode installs a delegate and clears the
 * dictionary, GetInstance asks the delegate, Find throws NotSupportedException, and HasInstance
 * and GetCount see nothing.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为building_hallofwar.csv的文件
///</summary>
public sealed class building_hallofwar
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool building_hallofwarFilter(building_hallofwar obj);

    public int hallofwar_lv;
    public int squad_count;
    public int stamina_limit;
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,building_hallofwar> _dict_ = new Dictionary<string,building_hallofwar>();
	/// <summary>
	/// Set only after every row has been added, so it stays false if Initialize throws partway.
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
            // A second row with the same level makes Add throw ArgumentException.
            _dict_.Add(key, gdsRecord);
        }

        _isInited_ = true;
    }

    //通过数组来内联创建实体，避免反射性能损失
    private static building_hallofwar CreateInstance(string[] objArr)
    {
        // Columns 0, 1 and 2 are parsed as ints into level, squad count and stamina limit.
        return new building_hallofwar()
        {
            hallofwar_lv = CSVParser.GetAsInt(objArr[0])
            ,squad_count = CSVParser.GetAsInt(objArr[1])
            ,stamina_limit = CSVParser.GetAsInt(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			return hallofwar_lv.ToString();
    }
    
    public static List<building_hallofwar> Find(building_hallofwarFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<building_hallofwar> ret = new List<building_hallofwar>();
        foreach (var kvp in _dict_)
        {
            // Results keep the dictionary's enumeration order, and each accepted record is added
            // once.
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int hallofwar_lv)
    {
        string dictKey = hallofwar_lv.ToString() ;
        return _dict_.ContainsKey(dictKey);
    }

    public static building_hallofwar GetInstance(int hallofwar_lv )
    {
        // No load yet means null, whether or not a delegate has been installed.
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = hallofwar_lv.ToString() ;
        if (_externalDataSource_ != null)
        {
            // The delegate receives this type and the key text, for example "4" for level 4.
            var fetched = _externalDataSource_(typeof(building_hallofwar),dictKey);
            return fetched as building_hallofwar;
        }        
        building_hallofwar ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为building_hallofwar的GDS文件中没有发现key : " + dictKey);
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
            externalDumper(typeof(building_hallofwar),keys,values);
        }
        // After this, GetCount returns 0 until Initialize is called again, but the flag blocks any
        // reload.
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
