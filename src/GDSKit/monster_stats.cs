/*
 * Loads monster rows into a static dictionary keyed by monster_name; each row holds a name, a type
 * text and seven integer stats. Initialize parses each string[] row in column order with
 * CreateInstance and adds it, once. GetInstance, HasInstance, Find and GetCount then read that
 * dictionary. After TransitionToExternalMode the dictionary is empty, GetInstance asks the
 * supplied hook, and Find throws.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class monster_stats  {
            public string monster_name;
            public string monster_type;
            public int attack;
            public int defense;
            public int life;
            public int range;
            public int attack_speed;
            public int move;
            public int power;
        #region STATIC_MEMBERS
        /// <summary>
        /// Keys use the default string comparer, which is ordinal and case-sensitive, so "Orc" and
        /// "orc" are different entries.
        /// </summary>
        static Dictionary<string, monster_stats> _dict_ = new Dictionary<string, monster_stats>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            // Repeat calls return at once, so a second data set is ignored rather than merged.
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                monster_stats _monster_stats_ = CreateInstance(objArr);
                string _key_ = _monster_stats_.GetKeyInDict();
                _dict_.Add(_key_, _monster_stats_);
            }
            _isInited_ = true;
        }
        static monster_stats CreateInstance(string[] objArr) {
            monster_stats _monster_stats_ = new monster_stats();
            // Normal Field
            _monster_stats_.monster_name = string.Intern(CSVParser.GetAsString(objArr[0]));
            _monster_stats_.monster_type = string.Intern(CSVParser.GetAsString(objArr[1]));
            _monster_stats_.attack = CSVParser.GetAsInt(objArr[2]);
            _monster_stats_.defense = CSVParser.GetAsInt(objArr[3]);
            _monster_stats_.life = CSVParser.GetAsInt(objArr[4]);
            _monster_stats_.range = CSVParser.GetAsInt(objArr[5]);
            _monster_stats_.attack_speed = CSVParser.GetAsInt(objArr[6]);
            _monster_stats_.move = CSVParser.GetAsInt(objArr[7]);
            _monster_stats_.power = CSVParser.GetAsInt(objArr[8]);
            return _monster_stats_;
        }

        string GetKeyInDict() {
            // The interned name itself is the key, unchanged by ToString.
            return this.monster_name.ToString();
        }
        public delegate bool monster_statsFilter(monster_stats obj);
        public static List<monster_stats> Find(monster_statsFilter filter) {
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<monster_stats> list = new List<monster_stats>();
            foreach(KeyValuePair<string, monster_stats> kvpair in _dict_) {
                // The filter is called once per stored monster, and the matches are collected in
                // enumeration order.
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        public static bool HasInstance(string monster_name) {
            // A null monster_name throws at ToString.
            string _key_ = monster_name.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static monster_stats GetInstance(string monster_name) {
            // Returns null before Initialize, so a null result can mean the table was never
            // loaded.
            if(_isInited_ == false)
                return null;
            string _key_ = monster_name.ToString();
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(monster_stats), _key_) as monster_stats);
            monster_stats ret = null;
            // After Initialize, an unknown name throws an Exception whose message includes the
            // key.
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为monster_stats的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, monster_stats> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(monster_stats), keys, vals);
            }
            // Emptying happens after the optional dump, and Initialize cannot refill the
            // dictionary, because _isInited_ remains true.
            _dict_.Clear();
        }
        public static int GetCount() {
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of monster_stats
} //end of namespace
