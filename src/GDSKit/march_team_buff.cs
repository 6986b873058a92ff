/*
 * Turns rows of eight cells into march_team_buff objects and stores them in a static dictionary
 * keyed by the march_team_buff_id string. Each object has string and int fields and one float
 * value. Initialize runs once and ignores later calls; GetInstance throws on an unknown id,
 * HasInstance tests presence, Find filters with a delegate, and GetCount counts.
 * TransitionToExternalMode moves GetInstance to an outside hook, optionally dumps all rows and
 * empties the local dictionary.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class march_team_buff  {
            public string march_team_buff_id;
            public string march_team_buff_condition;
            public int march_team_buff_condition_target;
            public string march_team_buff_condition_attr;
            public string march_team_buff_effect;
            public int march_team_buff_effect_target;
            public string march_team_buff_effect_attr;
            public float march_team_buff_value;
        #region STATIC_MEMBERS
        /// <summary>
        /// Rows are added in the order of data; Find returns its matches in this dictionary's
        /// enumeration order.
        /// </summary>
        static Dictionary<string, march_team_buff> _dict_ = new Dictionary<string, march_team_buff>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                march_team_buff _march_team_buff_ = CreateInstance(objArr);
                string _key_ = _march_team_buff_.GetKeyInDict();
                // A repeated id makes Add throw partway through the load, and _isInited_ stays
                // false.
                _dict_.Add(_key_, _march_team_buff_);
            }
            _isInited_ = true;
        }
        static march_team_buff CreateInstance(string[] objArr) {
            march_team_buff _march_team_buff_ = new march_team_buff();
            // Normal Field
            _march_team_buff_.march_team_buff_id = string.Intern(CSVParser.GetAsString(objArr[0]));
            _march_team_buff_.march_team_buff_condition = string.Intern(CSVParser.GetAsString(objArr[1]));
            _march_team_buff_.march_team_buff_condition_target = CSVParser.GetAsInt(objArr[2]);
            _march_team_buff_.march_team_buff_condition_attr = string.Intern(CSVParser.GetAsString(objArr[3]));
            _march_team_buff_.march_team_buff_effect = string.Intern(CSVParser.GetAsString(objArr[4]));
            _march_team_buff_.march_team_buff_effect_target = CSVParser.GetAsInt(objArr[5]);
            _march_team_buff_.march_team_buff_effect_attr = string.Intern(CSVParser.GetAsString(objArr[6]));
            // Only column 7 is read as a float; the other numeric columns are ints.
            _march_team_buff_.march_team_buff_value = CSVParser.GetAsFloat(objArr[7]);
            return _march_team_buff_;
        }

        string GetKeyInDict() {
            return this.march_team_buff_id.ToString();
        }
        public delegate bool march_team_buffFilter(march_team_buff obj);
        public static List<march_team_buff> Find(march_team_buffFilter filter) {
            // Find refuses in external mode because local rows no longer exist.
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<march_team_buff> list = new List<march_team_buff>();
            // The filter runs once per stored row. A null filter throws as soon as a row exists,
            // and an empty store returns an empty list without calling it.
            foreach(KeyValuePair<string, march_team_buff> kvpair in _dict_) {
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        /// <summary>
        /// There is no init check; before Initialize the dictionary is empty, so this returns
        /// false.
        /// </summary>
        public static bool HasInstance(string march_team_buff_id) {
            string _key_ = march_team_buff_id.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static march_team_buff GetInstance(string march_team_buff_id) {
            if(_isInited_ == false)
                return null;
            string _key_ = march_team_buff_id.ToString();
            // The hook's result is cast with as, so a wrong type yields null rather than an
            // exception.
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(march_team_buff), _key_) as march_team_buff);
            march_team_buff ret = null;
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为march_team_buff的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            // On an initialized table, a null hook still leads to the store being cleared, after
            // which GetInstance throws for every id.
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, march_team_buff> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(march_team_buff), keys, vals);
            }
            _dict_.Clear();
        }
        public static int GetCount() {
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of march_team_buff
} //end of namespace
