/*
 * Holds border fortress tile rules, one per parsed row and keyed by the string tile_id, in a
 * static table. Initialize fills the table once through CreateInstance. GetInstance, HasInstance,
 * Find and GetCount then read it. TransitionToExternalMode can dump the rows, send GetInstance to
 * a hook and empty the table. Each rule also keeps a list of strings unpacked from one cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class border_fortress_rule
    {
        public string tile_id;
        public int squad_count;
        /// <summary>
        /// Created with each object, so CreateInstance can append to it directly; a row with no
        /// entries leaves it empty, never null.
        /// </summary>
        public List<string> belongs_to = new List<string>();
        public string buff_icon;
        public int buff_type;
        public int buff_id;
        public int buff_triggercondition;
        public delegate bool border_fortress_ruleFilter(border_fortress_rule obj);

        private static System.Func<Type, string, object> _externalDataSource_;

        static Dictionary<string, border_fortress_rule> _dict_ = new Dictionary<string, border_fortress_rule>();
        static bool _isInited_ = false;
        /// <summary>
        /// Loads only once; a repeated tile_id makes Add throw, leaving the earlier rules stored
        /// but _isInited_ false.
        /// </summary>
        public static void Initialize(List<string[]> data)
        {
            if(_isInited_)
            {
                return;
            }
            foreach(var arr in data)
            {
                var obj = CreateInstance(arr);
                var key = obj.GetKeyInDict();
                _dict_.Add(key, obj);
            }
            _isInited_ = true;
        }

        /// <summary>
        /// Expects at least seven cells: id, squad count, the packed list at position 2, then buff
        /// fields at 3 to 6.
        /// </summary>
        static border_fortress_rule CreateInstance(string[] objArr)
        {
            border_fortress_rule obj = new border_fortress_rule();
            obj.tile_id = String.Intern(CSVParser.GetAsString(objArr[0]));
            obj.squad_count = CSVParser.GetAsInt(objArr[1]);
            {
                // Cell 2 is split into items that are added in order and interned, so repeated
                // names across rules share one instance.
                var arr = CSVParser.GetAsMetaArray(objArr[2]);
                foreach (var item in arr)
                {
                    obj.belongs_to.Add(String.Intern(CSVParser.GetAsString(item)));
                }
            }
            obj.buff_icon = String.Intern(CSVParser.GetAsString(objArr[3]));
            obj.buff_type = CSVParser.GetAsInt(objArr[4]);
            obj.buff_id = CSVParser.GetAsInt(objArr[5]);
            obj.buff_triggercondition = CSVParser.GetAsInt(objArr[6]);
            return obj;
        }
        String  GetKeyInDict()
        {
            return tile_id.ToString();
        }
        /// <summary>
        /// Throws NotImplementedException in external mode. Otherwise it returns a new list of
        /// every matching rule.
        /// </summary>
        public static  List<border_fortress_rule> Find(border_fortress_rule.border_fortress_ruleFilter filter)
        {
            if(_externalDataSource_ != null)
            {
                throw new System.NotImplementedException();
            }
            List<border_fortress_rule> result = new List<border_fortress_rule>();
            foreach(var pair in _dict_)
            {
                if (filter(pair.Value))
                {
                    result.Add(pair.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// Looks only at the local table, and a null tile_id throws from ToString.
        /// </summary>
        public static bool HasInstance( string tile_id)
        {
			string key = tile_id.ToString();
			return _dict_.ContainsKey(key);

        }
        public static border_fortress_rule GetInstance(string tile_id)
        {
            if (!_isInited_)
            {
                return null;
            }
			
			string key = tile_id.ToString();
			// Once a hook is set, the answer comes from it, and the as cast yields null for any
			// other type.
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(border_fortress_rule), key) as border_fortress_rule;
			}
            border_fortress_rule obj = null;
            if (!_dict_.TryGetValue(key, out obj))
            {
                throw new System.Exception(@"在名为border_fortress_rule的GDS文件中没有发现key : " + key);
            }
		
            return obj;
        }
        
        /// <summary>
        /// Rows are handed over as parallel lists before _dict_.Clear. Initialize will not reload
        /// them because the init flag remains set.
        /// </summary>
        public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, System.Action<Type, List<string>, List<object>> externalDumper)
        {
            _externalDataSource_ = externalHook;
            if (doDump)
            {
                List<string> keys = new List<string>();
                List<object> values = new List<object>();
                foreach (var pair in _dict_)
                {
                    keys.Add(pair.Key);
                    values.Add(pair.Value);
                }
                externalDumper(typeof(border_fortress_rule), keys, values);
                
            }
            _dict_.Clear();
        }
        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
