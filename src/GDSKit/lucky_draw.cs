/*
 * Parses lucky-draw rows into lucky_draw objects and stores them in a static dictionary keyed by
 * the luckydraw_type string. Each row has scalar fields, one nested composed_luckydraw_consume
 * built from a struct cell, and an array of composed_general_show built from a struct-array cell.
 * Initialize fills the dictionary once; GetInstance and HasInstance look up by that string, Find
 * filters the stored rows, and GetCount reports how many there are. TransitionToExternalMode
 * switches GetInstance to an outside hook, can dump the rows first, and then empties the
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class lucky_draw  {
            public string luckydraw_type;
            public int luckydraw_id;
            public int need_condition;
            public int free_time_day;
            public int free_countdown;
            /// <summary>
            /// Cost of one draw, read from positions 0 to 2 of the parsed struct cell in column 5.
            /// </summary>
            public  class composed_luckydraw_consume {
                public int consume_type;
                public string consume_name;
                public int consume_quantity;
            }
            public composed_luckydraw_consume luckydraw_consume;
            public int draw_time;
            public int special_luckydraw_id;
            /// <summary>
            /// One entry of the show list, holding only position 0 of its element.
            /// </summary>
            public  class composed_general_show {
                public string show_general_name;
            }
            public  composed_general_show[] general_show;
        #region STATIC_MEMBERS
        /// <summary>
        /// Keyed by the luckydraw_type text, not by luckydraw_id, so two rows that share a type
        /// make Initialize throw at Add.
        /// </summary>
        static Dictionary<string, lucky_draw> _dict_ = new Dictionary<string, lucky_draw>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                lucky_draw _lucky_draw_ = CreateInstance(objArr);
                string _key_ = _lucky_draw_.GetKeyInDict();
                _dict_.Add(_key_, _lucky_draw_);
            }
            _isInited_ = true;
        }
        static lucky_draw CreateInstance(string[] objArr) {
            lucky_draw _lucky_draw_ = new lucky_draw();
            // Normal Field
            _lucky_draw_.luckydraw_type = string.Intern(CSVParser.GetAsString(objArr[0]));
            _lucky_draw_.luckydraw_id = CSVParser.GetAsInt(objArr[1]);
            _lucky_draw_.need_condition = CSVParser.GetAsInt(objArr[2]);
            _lucky_draw_.free_time_day = CSVParser.GetAsInt(objArr[3]);
            _lucky_draw_.free_countdown = CSVParser.GetAsInt(objArr[4]);
            // Composed Class (Struct)
            string[] composed_luckydraw_consume_Arr = CSVParser.GetAsStructData(objArr[5]);
            // Exactly one nested object is created per row, from positions 0, 1 and 2. The struct
            // uses only column 5, so draw_time and special_luckydraw_id follow in columns 6 and 7.
            _lucky_draw_.luckydraw_consume = new lucky_draw.composed_luckydraw_consume();
            _lucky_draw_.luckydraw_consume.consume_type = CSVParser.GetAsInt(composed_luckydraw_consume_Arr[0]);
            _lucky_draw_.luckydraw_consume.consume_name = string.Intern(CSVParser.GetAsString(composed_luckydraw_consume_Arr[1]));
            _lucky_draw_.luckydraw_consume.consume_quantity = CSVParser.GetAsInt(composed_luckydraw_consume_Arr[2]);
            // Normal Field
            _lucky_draw_.draw_time = CSVParser.GetAsInt(objArr[6]);
            _lucky_draw_.special_luckydraw_id = CSVParser.GetAsInt(objArr[7]);
            // Composed Class (Struct Array)
                    string[] composed_general_show_Array = CSVParser.GetAsStructArray(objArr[8]);
                    // One slot per struct string from column 8. For three strings the loop runs
                    // with i = 0, 1 and 2 and fills every slot; for none the array stays empty.
                    _lucky_draw_.general_show = new lucky_draw.composed_general_show[composed_general_show_Array.Length];
                    for(int i = 0; i < composed_general_show_Array.Length; ++i)
                    {
                        composed_general_show _composed_general_show_ = new composed_general_show();
                        // Normal Field
                        string[] elementArr = CSVParser.GetAsMetaArray(composed_general_show_Array[i]);
                            _composed_general_show_.show_general_name = string.Intern(CSVParser.GetAsString(elementArr[0]));
                        _lucky_draw_.general_show[i] = _composed_general_show_;
                    }
            return _lucky_draw_;
        }

        string GetKeyInDict() {
            // luckydraw_type is already a string, so ToString returns the same text unchanged.
            return this.luckydraw_type.ToString();
        }
        public delegate bool lucky_drawFilter(lucky_draw obj);
        public static List<lucky_draw> Find(lucky_drawFilter filter) {
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<lucky_draw> list = new List<lucky_draw>();
            foreach(KeyValuePair<string, lucky_draw> kvpair in _dict_) {
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        public static bool HasInstance(string luckydraw_type) {
            // A null luckydraw_type throws at ToString before any lookup happens.
            string _key_ = luckydraw_type.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static lucky_draw GetInstance(string luckydraw_type) {
            // The init check runs first, so before Initialize even a hooked table returns null.
            if(_isInited_ == false)
                return null;
            string _key_ = luckydraw_type.ToString();
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(lucky_draw), _key_) as lucky_draw);
            lucky_draw ret = null;
            // Outside external mode, an unknown type throws an Exception whose message includes
            // the key.
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为lucky_draw的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, lucky_draw> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(lucky_draw), keys, vals);
            }
            // After this line GetCount returns 0 and Find throws, whether or not the rows were
            // dumped.
            _dict_.Clear();
        }
        public static int GetCount() {
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of lucky_draw
} //end of namespace
