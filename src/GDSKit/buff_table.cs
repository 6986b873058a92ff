/*
 * Loads one CSV table into buff_table records kept in a static dictionary and serves them by
 * integer id. Initialize runs each string[] row through CreateInstance and GetKeyInDict, then sets
 * a load-once flag. GetInstance, HasInstance, Find and GetCount all read that shared dictionary.
 * TransitionToExternalMode installs a lookup delegate, can dump every record, and then empties the
 * dictionary. From then on GetInstance asks the delegate and Find throws.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
///<summary>
///自动生成的静态数据访问类
///代表了名为buff_table.csv的文件
///</summary>
public sealed class buff_table
{
	
    //## symbol CONSTRUCTION_START ##
    //This section will remain unchanged after code-gen!

    public delegate bool buff_tableFilter(buff_table obj);

    public int buff_id;
    public string buff_type;
    public float buff_value;
    private static System.Func<System.Type,string,object> _externalDataSource_ = null;

    //## CONSTRUCTION_END ##

    //存储key-GDS记录的键值对
	private static Dictionary<string,buff_table> _dict_ = new Dictionary<string,buff_table>();
	private static bool _isInited_ = false;
	
    //根据string[]创建一个GDSRecord实例, 并存储进缓存中
    public static void Initialize(List<string[]> data)
    {
        // A repeat call does nothing. A duplicate id makes Dictionary.Add throw before the flag is
        // set, and the rows added so far stay stored.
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
    private static buff_table CreateInstance(string[] objArr)
    {
        // Columns are read by position: 0 is the id and 1 is the type text, interned so that equal
        // texts share one string instance. Column 2 is the value.
        return new buff_table()
        {
            buff_id = CSVParser.GetAsInt(objArr[0])
            ,buff_type = string.Intern(CSVParser.GetAsString(objArr[1]))
            ,buff_value = CSVParser.GetAsFloat(objArr[2])
        };
    }

    //获得这条实例的键
    private string GetKeyInDict()
    {
			// Id 42 gives the key "42", the same text HasInstance and GetInstance build from their
			// argument.
			return buff_id.ToString();
    }
    
    public static List<buff_table> Find(buff_tableFilter filter)
    {
        if (_externalDataSource_ != null)
        {
			throw new System.NotSupportedException();
        }

        List<buff_table> ret = new List<buff_table>();
        foreach (var kvp in _dict_)
        {
            if (filter(kvp.Value))
            {
                ret.Add(kvp.Value);
            }
        }

        return ret;
    }

    public static bool HasInstance(int buff_id)
    {
        string dictKey = buff_id.ToString() ;
        // Only the local dictionary is checked, so this is false for every id after the switch to
        // external mode.
        return _dict_.ContainsKey(dictKey);
    }

    public static buff_table GetInstance(int buff_id )
    {
        // This is checked before the external source, so null comes back until Initialize has run,
        // even in external mode.
        if (!_isInited_)
        {
            return null;
        }
        string dictKey = buff_id.ToString() ;
        if (_externalDataSource_ != null)
        {
            var fetched = _externalDataSource_(typeof(buff_table),dictKey);
            // A wrong type or a null from the delegate yields null rather than an exception.
            return fetched as buff_table;
        }        
        buff_table ret = null;
        if (!_dict_.TryGetValue(dictKey, out ret))
        {
            throw new System.Exception("在名为buff_table的GDS文件中没有发现key : " + dictKey);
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
            externalDumper(typeof(buff_table),keys,values);
        }
        _dict_.Clear();

    }

    public static int GetCount()
    {
        return _dict_.Count;
    }

}

}
