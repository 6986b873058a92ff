/*
 * Loads per-level alliance settings from parsed string rows into a static dictionary keyed by the
 * level as decimal text, and serves lookups from it. Initialize must run before anything else: it
 * turns each row into an object through CreateInstance, and until it has finished GetInstance
 * returns null. TransitionToExternalMode later installs a hook and empties the dictionary. After
 * that, GetInstance asks the hook, Find throws, and HasInstance and GetCount see an empty table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class alliance
    {
        public int alliance_level;
        public int quantity_limit;
        public int rank_1_limit;
        public int rank_2_limit;
        public int rank_3_limit;
        public int rank_4_limit;
        public int rank_5_limit;
        public int need_fund;
        public int need_time;
        public int alliance_gold_summon_time;
        public int gold_summon_time;
        public int disband_time;
        public int contribute_limit;
        public delegate bool allianceFilter(alliance obj);

        /// <summary>
        /// Stays null until TransitionToExternalMode sets it; once it is set, GetInstance asks it
        /// instead of _dict_ and Find refuses to run.
        /// </summary>
        private static System.Func<Type, string, object> _externalDataSource_;

        static Dictionary<string, alliance> _dict_ = new Dictionary<string, alliance>();
        static bool _isInited_ = false;
        /// <summary>
        /// A second call after a successful load returns at once. A repeated level makes
        /// Dictionary.Add throw, and the flag then stays false while the earlier rows remain
        /// stored.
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
        /// Cells are read by fixed position 0 to 12, so a row shorter than 13 cells throws
        /// IndexOutOfRangeException.
        /// </summary>
        static alliance CreateInstance(string[] objArr)
        {
            alliance obj = new alliance();
            obj.alliance_level = CSVParser.GetAsInt(objArr[0]);
            obj.quantity_limit = CSVParser.GetAsInt(objArr[1]);
            obj.rank_1_limit = CSVParser.GetAsInt(objArr[2]);
            obj.rank_2_limit = CSVParser.GetAsInt(objArr[3]);
            obj.rank_3_limit = CSVParser.GetAsInt(objArr[4]);
            obj.rank_4_limit = CSVParser.GetAsInt(objArr[5]);
            obj.rank_5_limit = CSVParser.GetAsInt(objArr[6]);
            obj.need_fund = CSVParser.GetAsInt(objArr[7]);
            obj.need_time = CSVParser.GetAsInt(objArr[8]);
            obj.alliance_gold_summon_time = CSVParser.GetAsInt(objArr[9]);
            obj.gold_summon_time = CSVParser.GetAsInt(objArr[10]);
            obj.disband_time = CSVParser.GetAsInt(objArr[11]);
            obj.contribute_limit = CSVParser.GetAsInt(objArr[12]);
            return obj;
        }
        /// <summary>
        /// Level 5 gives the key "5"; HasInstance and GetInstance format their int argument the
        /// same way, so both sides match.
        /// </summary>
        String  GetKeyInDict()
        {
            return alliance_level.ToString();
        }
        /// <summary>
        /// Returns a new list of the stored rows the filter accepts, in dictionary enumeration
        /// order; with no rows it is empty.
        /// </summary>
        public static  List<alliance> Find(alliance.allianceFilter filter)
        {
            if(_externalDataSource_ != null)
            {
                throw new System.NotImplementedException();
            }
            List<alliance> result = new List<alliance>();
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
        /// Reads only the local dictionary, ignoring the hook and the init flag, so it gives false
        /// both before loading and after the switch to external mode.
        /// </summary>
        public static bool HasInstance( int alliance_level)
        {
			string key = alliance_level.ToString();
			return _dict_.ContainsKey(key);

        }
        public static alliance GetInstance(int alliance_level)
        {
            if (!_isInited_)
            {
                return null;
            }
			
			string key = alliance_level.ToString();
			if (_externalDataSource_ != null)
			{
				// The cast uses as, so anything the hook returns that is not an alliance arrives
				// as null.
				return _externalDataSource_(typeof(alliance), key) as alliance;
			}
            alliance obj = null;
            if (!_dict_.TryGetValue(key, out obj))
            {
                throw new System.Exception(@"在名为alliance的GDS文件中没有发现key : " + key);
            }
		
            return obj;
        }
        
        /// <summary>
        /// The dump lists are parallel: keys[i] belongs to values[i]. The dictionary is cleared
        /// even without a dump. _isInited_ stays true, so Initialize will not refill it.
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
                externalDumper(typeof(alliance), keys, values);
                
            }
            _dict_.Clear();
        }
        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
