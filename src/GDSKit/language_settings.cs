/*
 * Loads language rows, each pairing an integer lang_id with interned lang_content text, into a
 * static dictionary keyed by the decimal text of lang_id. Initialize builds the dictionary once
 * from string[] rows and ignores later calls; GetInstance, HasInstance, Find and GetCount then
 * read it. TransitionToExternalMode redirects GetInstance to an outside hook, can first hand all
 * rows to a dumper, and empties the dictionary.
 */
using System;
using System.Collections.Generic;

namespace GDSKit {
    public sealed class language_settings  {
            public int lang_id;
            public string lang_content;
        #region STATIC_MEMBERS
        /// <summary>
        /// Holds every row between Initialize and TransitionToExternalMode; entries are never
        /// removed one by one.
        /// </summary>
        static Dictionary<string, language_settings> _dict_ = new Dictionary<string, language_settings>();
        static bool _isInited_ = false;
        static Func<System.Type, string, object> _externalDataSource_ = null;
        public static void Initialize(List<string[]> data) {
            if(_isInited_)
                return;
            foreach (string[] objArr in data) {
                language_settings _language_settings_ = CreateInstance(objArr);
                string _key_ = _language_settings_.GetKeyInDict();
                // A second row with the same lang_id makes Add throw, which leaves the load partly
                // done with _isInited_ still false.
                _dict_.Add(_key_, _language_settings_);
            }
            _isInited_ = true;
        }
        static language_settings CreateInstance(string[] objArr) {
            language_settings _language_settings_ = new language_settings();
            // Normal Field
            _language_settings_.lang_id = CSVParser.GetAsInt(objArr[0]);
            // Column 1 is interned, so repeated texts share one string instance.
            _language_settings_.lang_content = string.Intern(CSVParser.GetAsString(objArr[1]));
            return _language_settings_;
        }

        string GetKeyInDict() {
            // lang_id 3 is stored under "3", the same text that GetInstance and HasInstance derive
            // from their argument.
            return this.lang_id.ToString();
        }
        public delegate bool language_settingsFilter(language_settings obj);
        public static List<language_settings> Find(language_settingsFilter filter) {
            // Find refuses in external mode because the local dictionary has been emptied.
            if(_externalDataSource_ != null)
                throw new NotImplementedException();
            List<language_settings> list = new List<language_settings>();
            foreach(KeyValuePair<string, language_settings> kvpair in _dict_) {
                if(filter(kvpair.Value))
                    list.Add(kvpair.Value);
            }
            return list;
        }
        public static bool HasInstance(int lang_id) {
            string _key_ = lang_id.ToString();
            return _dict_.ContainsKey(_key_);
        }
        public static language_settings GetInstance(int lang_id) {
            // An uninitialized table answers null, while a missing key after Initialize throws.
            if(_isInited_ == false)
                return null;
            string _key_ = lang_id.ToString();
            if(_externalDataSource_ != null)
                return (_externalDataSource_(typeof(language_settings), _key_) as language_settings);
            language_settings ret = null;
            if(!_dict_.TryGetValue(_key_, out ret))
                throw new Exception("在名为language_settings的GDS文件中没有发现key : " + _key_);
            return ret;
        }
        public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper) {
            _externalDataSource_ = externalHook;
            if(doDump) { // dump data to outside.
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();
                foreach(KeyValuePair<string, language_settings> kvpair in _dict_) {
                    keys.Add(kvpair.Key);
                    vals.Add(kvpair.Value);
                }
                externalDumper(typeof(language_settings), keys, vals);
            }
            // Clearing comes after the optional dump, so the dumper receives every row before the
            // dictionary is emptied.
            _dict_.Clear();
        }
        public static int GetCount() {
            return _dict_.Count;
        }
        #endregion // STATIC_MEMBERS
    } //end of language_settings
} //end of namespace
