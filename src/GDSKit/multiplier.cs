/*
 * Keeps named float values as multiplier objects in a static dictionary keyed by their key text.
 * Initialize reads column 0 as the interned key and column 1 as a float for each row, once.
 * GetInstance returns the entry or throws on an unknown key, and HasInstance, Find and GetCount
 * query the same store until TransitionToExternalMode hands lookups to an outside hook and clears
 * it.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class multiplier  {
            public string key;
            public float value;
        #region STATIC_MEMBERS
        /// <summary>
        /// Holds one object per distinct key; the key field and the dictionary key are the same
        /// interned string.
        /// </summary>
        static Dictionary<string, multiplier> _dict_ = new Dictionary<string, multiplier>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                multiplier _multiplier_ = CreateInstance(objArr);
                string _key_ = _multiplier_.GetKeyInDict();
                // A repeated key makes Add throw, and the rows read before it stay in the store.
                _dict_.Add(_key_, _multiplier_);
            }
            _isInited_ = true;
        }
        static multiplier CreateInstance(string[] objArr) {
            multiplier _multiplier_ = new multiplier();
            // Normal Field
            _multiplier_.key = string.Intern(CSVParser.GetAsString(objArr[0]));
            _multiplier_.value = CSVParser.GetAsFloat(objArr[1]);
            return _multiplier_;
        }

        string GetKeyInDict() {
            return this.key.ToString();
        }
        public delegate bool multiplierFilter(multiplier obj);
        public static List<multiplier> Find(multiplierFilter filter) {
            // Find is unavailable once an external hook is set.
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<multiplier> list = new List<multiplier>();
            foreach(KeyValuePair<string, multiplier> kvpair in _dict_) {
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        public static bool HasInstance(string key) {
            // A null key throws at ToString; before Initialize this returns false.
            string _key_ = key.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static multiplier GetInstance(string key) {
            // Before Initialize the lookup returns null rather than throwing.
            if(_isInited_ == false)
                return null;
            string _key_ = key.ToString();
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(multiplier), _key_) as multiplier);
            multiplier ret = null;
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为multiplier的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            // Storing the hook comes first, then the optional dump of parallel key and value
            // lists, then the clear.
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, multiplier> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(multiplier), keys, vals);
            }
            _dict_.Clear();
        }
        public static int GetCount() {
            // Counts local rows only, so it is 0 both before Initialize and after the transition.
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of multiplier
} //end of namespace
