/*
 * Keeps a static table of rows with three integer columns, keyed by the string form of the first
 * column. Rows come in as string arrays through Initialize, which parses each one with
 * CreateInstance and adds it under the key from GetKeyInDict. GetInstance and HasInstance rebuild
 * the same key from an int, so a level of 5 is stored and looked up as "5". After
 * TransitionToExternalMode the dictionary is emptied and GetInstance goes through the supplied
 * hook instead.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class building_sentry
    {
        public int sentry_level;
        public int spy_level;
        public int warning_level;

        private static Func<Type, string, object> _externalDataSource_;




        /// <summary>
        /// Filled once by Initialize and emptied by TransitionToExternalMode; GetCount and
        /// HasInstance read it directly.
        /// </summary>
        private static Dictionary<string, building_sentry> _dict_ = new Dictionary<string, building_sentry>();
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            // A repeated call does nothing, so new data cannot replace rows already loaded.
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                building_sentry obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // A duplicate sentry_level throws here and stops the load partway through.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static building_sentry CreateInstance(string[] objArr)
        {
            building_sentry obj = new building_sentry();


            // Columns 0, 1 and 2 map to sentry_level, spy_level and warning_level in that order.
            obj.sentry_level = CSVParser.GetAsInt(objArr[0]);
            obj.spy_level = CSVParser.GetAsInt(objArr[1]);
            obj.warning_level = CSVParser.GetAsInt(objArr[2]);


            return obj;
        }


        private string GetKeyInDict()
        {
            return this.sentry_level.ToString();

        }


        // find

        public delegate bool building_sentryFilter(building_sentry obj);
        public static List<building_sentry> Find(building_sentryFilter filter)
        {
            // Find has no external path, so it throws rather than scan the empty dictionary.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<building_sentry> res = new List<building_sentry>();
            foreach (KeyValuePair<string, building_sentry> kv in _dict_)
            {
                // A null filter throws on the first entry; an empty dictionary returns an empty
                // list without calling the filter.
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int sentry_level)
        {
            string _key = sentry_level.ToString();

            return _dict_.ContainsKey(_key);
        }
        public static building_sentry GetInstance(int sentry_level)
        {
            // Before Initialize this returns null instead of throwing, unlike a missing key later.
            if (_isInited_ == false) { return null; }

            string _key = sentry_level.ToString();

            if (_externalDataSource_ != null)
            {
                return (_externalDataSource_(typeof(building_sentry), _key)) as building_sentry;
            }


            building_sentry obj = null;
            // Outside external mode, a missing level raises a plain Exception whose message
            // carries the type name and the key.
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为building_sentry的GDS文件中没有发现key : " + _key); }
            return obj;

        }



        public static void TransitionToExternalMode(
                Func<Type, string, object> externalHook,
                bool doDump,
                Action<Type, List<string>, List<object>> externalDumper
                )
        {

            // 1.登记外部接口
            _externalDataSource_ = externalHook;


            // 2.需要时执行数据转储
            if (doDump)
            {
                List<string> keys = new List<string>();
                List<object> vals = new List<object>();

                foreach (KeyValuePair<string, building_sentry> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // If doDump is true and the dumper is null, this throws after the hook is already
                // registered but before the dictionary is cleared.
                externalDumper(typeof(building_sentry), keys, vals);
            }


            // 3.清理内源数据，以减少内存占用
            _dict_.Clear();
        }



        public static int GetCount()
        {
            // Returns 0 after TransitionToExternalMode, whatever the hook can still serve.
            return _dict_.Count;
        }







    }
}
