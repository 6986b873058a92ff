/*
 * Loads quest scoring rows into a static table keyed by the quest_type string. Initialize fills it
 * once through CreateInstance. GetInstance, HasInstance and Find then read from it. After
 * TransitionToExternalMode, GetInstance goes through a hook and the local table is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class border_fortress_score
    {
        public string quest_type;
        public int count;
        public int complete_score;
        public delegate bool border_fortress_scoreFilter(border_fortress_score obj);

        private static System.Func<Type, string, object> _externalDataSource_;

        static Dictionary<string, border_fortress_score> _dict_ = new Dictionary<string, border_fortress_score>();
        static bool _isInited_ = false;
        /// <summary>
        /// Runs only until the first successful load, and a repeated quest_type throws from Add
        /// before the flag is set.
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
        /// Reads exactly positions 0 to 2: quest type, count and score; a shorter row throws
        /// IndexOutOfRangeException.
        /// </summary>
        static border_fortress_score CreateInstance(string[] objArr)
        {
            border_fortress_score obj = new border_fortress_score();
            // Interning lets equal quest types share one string instance with other interned
            // strings.
            obj.quest_type = String.Intern(CSVParser.GetAsString(objArr[0]));
            obj.count = CSVParser.GetAsInt(objArr[1]);
            obj.complete_score = CSVParser.GetAsInt(objArr[2]);
            return obj;
        }
        String  GetKeyInDict()
        {
            return quest_type.ToString();
        }
        /// <summary>
        /// Returns the matching rows in a new list, or an empty list if none match or nothing is
        /// loaded; in external mode it throws instead.
        /// </summary>
        public static  List<border_fortress_score> Find(border_fortress_score.border_fortress_scoreFilter filter)
        {
            if(_externalDataSource_ != null)
            {
                throw new System.NotImplementedException();
            }
            List<border_fortress_score> result = new List<border_fortress_score>();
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
        /// Reflects only the local table, so it is false before loading and after the external
        /// switch.
        /// </summary>
        public static bool HasInstance( string quest_type)
        {
			string key = quest_type.ToString();
			return _dict_.ContainsKey(key);

        }
        /// <summary>
        /// Returns null before loading. Afterwards it asks the hook if one is set, or else throws
        /// for an unknown quest type.
        /// </summary>
        public static border_fortress_score GetInstance(string quest_type)
        {
            if (!_isInited_)
            {
                return null;
            }
			
			string key = quest_type.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(border_fortress_score), key) as border_fortress_score;
			}
            border_fortress_score obj = null;
            if (!_dict_.TryGetValue(key, out obj))
            {
                throw new System.Exception(@"在名为border_fortress_score的GDS文件中没有发现key : " + key);
            }
		
            return obj;
        }
        
        /// <summary>
        /// Clears the table after the optional dump, so GetCount returns 0 from then on.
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
                externalDumper(typeof(border_fortress_score), keys, values);
                
            }
            _dict_.Clear();
        }
        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
