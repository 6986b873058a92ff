/*
 * Holds the drop-list table as item_droplist rows, each with an id, a probability and an array of
 * composed_drop_content entries, in a static dictionary keyed by the decimal text of drop_id.
 * Initialize parses the given string[] rows once through CreateInstance and GetKeyInDict, and
 * later calls do nothing. GetInstance, HasInstance, Find and GetCount read that dictionary until
 * TransitionToExternalMode hands lookups to an outside hook, optionally dumps the rows and empties
 * it.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class item_droplist  {
            public int drop_id;
            public int drop_probability;
            /// <summary>
            /// One weighted entry of a drop list; CreateInstance fills its four fields from
            /// positions 0 to 3 of one element's parsed values, in declaration order.
            /// </summary>
            public  class composed_drop_content {
                public int drop_type;
                public string drop_name;
                public int drop_quantity;
                public int drop_weight;
            }
            public  composed_drop_content[] drop_content;
        #region STATIC_MEMBERS
        /// <summary>
        /// Shared store for every loaded row. TransitionToExternalMode empties it and nothing
        /// refills it, because Initialize returns early once _isInited_ is true.
        /// </summary>
        static Dictionary<string, item_droplist> _dict_ = new Dictionary<string, item_droplist>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                item_droplist _item_droplist_ = CreateInstance(objArr);
                string _key_ = _item_droplist_.GetKeyInDict();
                // Dictionary.Add throws on a repeated drop_id. Rows added before that one stay
                // stored, and _isInited_ stays false.
                _dict_.Add(_key_, _item_droplist_);
            }
            _isInited_ = true;
        }
        static item_droplist CreateInstance(string[] objArr) {
            item_droplist _item_droplist_ = new item_droplist();
            // Normal Field
            _item_droplist_.drop_id = CSVParser.GetAsInt(objArr[0]);
            _item_droplist_.drop_probability = CSVParser.GetAsInt(objArr[1]);
            // Composed Class (Struct Array)
                    string[] composed_drop_content_Array = CSVParser.GetAsStructArray(objArr[2]);
                    // The array gets one slot per struct string from the third column, so a cell
                    // that yields none gives an empty array, not null.
                    _item_droplist_.drop_content = new item_droplist.composed_drop_content[composed_drop_content_Array.Length];
                    for(int i = 0; i < composed_drop_content_Array.Length; ++i)
                    {
                        composed_drop_content _composed_drop_content_ = new composed_drop_content();
                        // Normal Field
                        string[] elementArr = CSVParser.GetAsMetaArray(composed_drop_content_Array[i]);
                            _composed_drop_content_.drop_type = CSVParser.GetAsInt(elementArr[0]);
                            // string.Intern makes equal names across rows share one string
                            // instance.
                            _composed_drop_content_.drop_name = string.Intern(CSVParser.GetAsString(elementArr[1]));
                            _composed_drop_content_.drop_quantity = CSVParser.GetAsInt(elementArr[2]);
                            _composed_drop_content_.drop_weight = CSVParser.GetAsInt(elementArr[3]);
                        _item_droplist_.drop_content[i] = _composed_drop_content_;
                    }
            return _item_droplist_;
        }

        string GetKeyInDict() {
            // The key is the decimal text of drop_id, so 1001 becomes "1001". HasInstance and
            // GetInstance build their keys the same way, so int lookups match.
            return this.drop_id.ToString();
        }
        public delegate bool item_droplistFilter(item_droplist obj);
        public static List<item_droplist> Find(item_droplistFilter filter) {
            // Find works only on the local dictionary, so it refuses once a hook is set.
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<item_droplist> list = new List<item_droplist>();
            foreach(KeyValuePair<string, item_droplist> kvpair in _dict_) {
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        /// <summary>
        /// Reads the local dictionary directly, with no init or external-mode check, so it returns
        /// false before Initialize and after the transition.
        /// </summary>
        public static bool HasInstance(int drop_id) {
            string _key_ = drop_id.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static item_droplist GetInstance(int drop_id) {
            // Before Initialize, lookups return null instead of throwing, even when a hook has
            // been set.
            if(_isInited_ == false)
                return null;
            string _key_ = drop_id.ToString();
            // In external mode the hook answers, and an object of another type becomes null
            // through the as cast.
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(item_droplist), _key_) as item_droplist);
            item_droplist ret = null;
            // A missing key throws rather than returning null.
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为item_droplist的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        /// <summary>
        /// Sets the hook first. If doDump is true, it passes the keys and values in two lists whose
        /// entries line up by index. It then clears the local store, so GetCount returns 0 and
        /// HasInstance returns false.
        /// </summary>
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, item_droplist> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(item_droplist), keys, vals);
            }
            _dict_.Clear();
        }
        public static int GetCount() {
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of item_droplist
} //end of namespace
