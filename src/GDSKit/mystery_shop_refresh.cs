/*
 * Maps a refresh count to its refresh_price through a static dictionary keyed by the decimal text
 * of refresh_counts. Initialize parses each two-cell row once. GetInstance(n) returns the row for
 * count n or throws if there is none, and HasInstance, Find and GetCount read the same store.
 * TransitionToExternalMode redirects GetInstance to an outside hook, optionally dumps the rows and
 * empties the store.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class mystery_shop_refresh  {
            public int refresh_counts;
            public int refresh_price;
        #region STATIC_MEMBERS
        /// <summary>
        /// Only counts present in the data have entries, and none are filled in between, so data
        /// holding 1, 2 and 4 makes GetInstance(3) throw.
        /// </summary>
        static Dictionary<string, mystery_shop_refresh> _dict_ = new Dictionary<string, mystery_shop_refresh>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                mystery_shop_refresh _mystery_shop_refresh_ = CreateInstance(objArr);
                string _key_ = _mystery_shop_refresh_.GetKeyInDict();
                // Two rows with the same refresh_counts make Add throw and stop the load with
                // _isInited_ still false.
                _dict_.Add(_key_, _mystery_shop_refresh_);
            }
            _isInited_ = true;
        }
        static mystery_shop_refresh CreateInstance(string[] objArr) {
            mystery_shop_refresh _mystery_shop_refresh_ = new mystery_shop_refresh();
            // Normal Field
            _mystery_shop_refresh_.refresh_counts = CSVParser.GetAsInt(objArr[0]);
            _mystery_shop_refresh_.refresh_price = CSVParser.GetAsInt(objArr[1]);
            return _mystery_shop_refresh_;
        }

        string GetKeyInDict() {
            // A count of 2 is stored under "2", matching the key that GetInstance(2) and
            // HasInstance(2) build.
            return this.refresh_counts.ToString();
        }
        public delegate bool mystery_shop_refreshFilter(mystery_shop_refresh obj);
        public static List<mystery_shop_refresh> Find(mystery_shop_refreshFilter filter) {
            // Find works only on the local rows, which the transition removes.
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<mystery_shop_refresh> list = new List<mystery_shop_refresh>();
            foreach(KeyValuePair<string, mystery_shop_refresh> kvpair in _dict_) {
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        public static bool HasInstance(int refresh_counts) {
            // Can be used before GetInstance to avoid its exception for counts missing from the
            // data.
            string _key_ = refresh_counts.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static mystery_shop_refresh GetInstance(int refresh_counts) {
            // An uninitialized table returns null, unlike a missing count after Initialize, which
            // throws.
            if(_isInited_ == false)
                return null;
            string _key_ = refresh_counts.ToString();
            // In external mode the hook decides every result, and the local dictionary is not
            // consulted.
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(mystery_shop_refresh), _key_) as mystery_shop_refresh);
            mystery_shop_refresh ret = null;
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为mystery_shop_refresh的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            // The hook is stored before the dump and the clear, so GetInstance is already
            // redirected once the dictionary is empty.
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, mystery_shop_refresh> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(mystery_shop_refresh), keys, vals);
            }
            _dict_.Clear();
        }
        public static int GetCount() {
            // Reports only rows held locally: the loaded count after Initialize, and 0 after the
            // transition.
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of mystery_shop_refresh
} //end of namespace
