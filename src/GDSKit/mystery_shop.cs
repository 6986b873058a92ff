/*
 * Parses shop rows into mystery_shop objects keyed by the decimal text of ware_id. Each row has
 * one nested composed_ware_content read from a struct cell and three integer price fields.
 * Initialize fills the static dictionary once, and GetInstance, HasInstance, Find and GetCount
 * read it. TransitionToExternalMode makes GetInstance ask an outside hook, can pass every row to a
 * dumper first, and clears the dictionary.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class mystery_shop  {
            public int ware_id;
            /// <summary>
            /// The single item a shop row holds, with four int or string values taken from fixed
            /// positions of the struct cell.
            /// </summary>
            public  class composed_ware_content {
                public int ware_type;
                public string ware_name;
                public int ware_quantity;
                public int ware_weight;
            }
            public composed_ware_content ware_content;
            public int coin_price_type;
            public int coin_price;
            public int off_price;
        #region STATIC_MEMBERS
        static Dictionary<string, mystery_shop> _dict_ = new Dictionary<string, mystery_shop>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                mystery_shop _mystery_shop_ = CreateInstance(objArr);
                string _key_ = _mystery_shop_.GetKeyInDict();
                _dict_.Add(_key_, _mystery_shop_);
            }
            _isInited_ = true;
        }
        static mystery_shop CreateInstance(string[] objArr) {
            mystery_shop _mystery_shop_ = new mystery_shop();
            // Normal Field
            _mystery_shop_.ware_id = CSVParser.GetAsInt(objArr[0]);
            // Composed Class (Struct)
            string[] composed_ware_content_Arr = CSVParser.GetAsStructData(objArr[1]);
            // Exactly one nested object is made per row; its four fields come from positions 0 to
            // 3 of the parsed struct cell in column 1.
            _mystery_shop_.ware_content = new mystery_shop.composed_ware_content();
            _mystery_shop_.ware_content.ware_type = CSVParser.GetAsInt(composed_ware_content_Arr[0]);
            _mystery_shop_.ware_content.ware_name = string.Intern(CSVParser.GetAsString(composed_ware_content_Arr[1]));
            _mystery_shop_.ware_content.ware_quantity = CSVParser.GetAsInt(composed_ware_content_Arr[2]);
            _mystery_shop_.ware_content.ware_weight = CSVParser.GetAsInt(composed_ware_content_Arr[3]);
            // Normal Field
            _mystery_shop_.coin_price_type = CSVParser.GetAsInt(objArr[2]);
            // The struct used only column 1, so the price fields come from columns 2, 3 and 4, and
            // a row needs at least five cells.
            _mystery_shop_.coin_price = CSVParser.GetAsInt(objArr[3]);
            _mystery_shop_.off_price = CSVParser.GetAsInt(objArr[4]);
            return _mystery_shop_;
        }

        string GetKeyInDict() {
            // ware_id 20 is stored under "20", the text that GetInstance(20) and HasInstance(20)
            // also build.
            return this.ware_id.ToString();
        }
        public delegate bool mystery_shopFilter(mystery_shop obj);
        public static List<mystery_shop> Find(mystery_shopFilter filter) {
            // In external mode the local rows are gone, so Find throws instead of returning an
            // empty list.
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<mystery_shop> list = new List<mystery_shop>();
            foreach(KeyValuePair<string, mystery_shop> kvpair in _dict_) {
                // Each stored row is passed to the filter once; only rows it accepts go into the
                // result.
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        public static bool HasInstance(int ware_id) {
            // Checks the local dictionary only, so it returns false after the transition even if
            // the hook knows the id.
            string _key_ = ware_id.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static mystery_shop GetInstance(int ware_id) {
            // The init check comes before the hook check, so an uninitialized table returns null
            // in either mode.
            if(_isInited_ == false)
                return null;
            string _key_ = ware_id.ToString();
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(mystery_shop), _key_) as mystery_shop);
            mystery_shop ret = null;
            // An id absent from the loaded rows throws an Exception naming the key.
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为mystery_shop的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            // The dump lists are built only when doDump is true, and externalDumper is called only
            // then.
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, mystery_shop> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(mystery_shop), keys, vals);
            }
            // Clearing happens in both cases, so the rows survive only through the dumper.
            _dict_.Clear();
        }
        public static int GetCount() {
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of mystery_shop
} //end of namespace
