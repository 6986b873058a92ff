/*
 * Builds a table of contribution entries, one per parsed row and keyed by contribute_id as text,
 * and serves lookups from it. Initialize fills the table once through CreateInstance. GetInstance
 * and Find then read it. TransitionToExternalMode can hand the rows to a dumper, route GetInstance
 * to a hook and empty the table. Each entry carries one nested contribute_content record unpacked
 * from a single cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class alliance_contribute
    {
        public int contribute_id;
        /// <summary>
        /// Holds the three parts of cell 1, taken in order type, name, quantity from the parsed
        /// struct data.
        /// </summary>
        public class composed_contribute_content
        {
            public int contribute_type;
            public string contribute_name;
            public int contribute_quantity;
        }
        public composed_contribute_content contribute_content;
        public int contribute;
        public int alliance_resource;
        public delegate bool alliance_contributeFilter(alliance_contribute obj);

        private static System.Func<Type, string, object> _externalDataSource_;

        static Dictionary<string, alliance_contribute> _dict_ = new Dictionary<string, alliance_contribute>();
        static bool _isInited_ = false;
        /// <summary>
        /// Guarded by _isInited_ so only the first successful call loads data; two rows with the
        /// same contribute_id make Add throw before the flag is set.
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
        /// Expects at least four cells: 0 is the id, 1 the packed content, 2 and 3 plain ints.
        /// </summary>
        static alliance_contribute CreateInstance(string[] objArr)
        {
            alliance_contribute obj = new alliance_contribute();
            obj.contribute_id = CSVParser.GetAsInt(objArr[0]);
            {
                // Cell 1 is split into a sub-array whose positions 0 to 2 map onto the nested
                // record; fewer than three parts throws IndexOutOfRangeException.
                var arr = CSVParser.GetAsStructData(objArr[1]);
                
                obj.contribute_content = new alliance_contribute.composed_contribute_content();
                obj.contribute_content.contribute_type = CSVParser.GetAsInt(arr[0]);
                // Interning makes equal names from different rows share one string instance.
                obj.contribute_content.contribute_name = String.Intern(CSVParser.GetAsString(arr[1]));
                obj.contribute_content.contribute_quantity = CSVParser.GetAsInt(arr[2]);
                
            }
            obj.contribute = CSVParser.GetAsInt(objArr[2]);
            obj.alliance_resource = CSVParser.GetAsInt(objArr[3]);
            return obj;
        }
        String  GetKeyInDict()
        {
            return contribute_id.ToString();
        }
        /// <summary>
        /// Fails with NotImplementedException once a hook is installed, because the local rows are
        /// gone by then.
        /// </summary>
        public static  List<alliance_contribute> Find(alliance_contribute.alliance_contributeFilter filter)
        {
            if(_externalDataSource_ != null)
            {
                throw new System.NotImplementedException();
            }
            List<alliance_contribute> result = new List<alliance_contribute>();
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
        /// Answers from _dict_ alone, so it returns false in external mode even when the hook could
        /// supply the entry.
        /// </summary>
        public static bool HasInstance( int contribute_id)
        {
			string key = contribute_id.ToString();
			return _dict_.ContainsKey(key);

        }
        public static alliance_contribute GetInstance(int contribute_id)
        {
            // Before loading, null is returned instead of an exception; callers must handle both
            // null and a throw for an unknown id.
            if (!_isInited_)
            {
                return null;
            }
			
			string key = contribute_id.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(alliance_contribute), key) as alliance_contribute;
			}
            alliance_contribute obj = null;
            if (!_dict_.TryGetValue(key, out obj))
            {
                throw new System.Exception(@"在名为alliance_contribute的GDS文件中没有发现key : " + key);
            }
		
            return obj;
        }
        
        /// <summary>
        /// When doDump is true the dumper must be non-null, or invoking it throws before the table
        /// is cleared.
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
                externalDumper(typeof(alliance_contribute), keys, values);
                
            }
            _dict_.Clear();
        }
        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
