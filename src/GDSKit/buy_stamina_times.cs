/*
 * Keeps a static table of two-integer rows keyed by the first column, stamina_times, with
 * need_gold as the second. Each row is parsed by CreateInstance and stored under stamina_times as
 * text, so GetInstance(4) looks for the key "4". The table works in two modes. In local mode,
 * reads come from the dictionary. In external mode, entered through TransitionToExternalMode,
 * GetInstance calls a registered hook, Find throws, and the local dictionary has been cleared.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class buy_stamina_times
    {
        public int stamina_times;
        public int need_gold;

        /// <summary>
        /// Holds the hook passed to TransitionToExternalMode; null means local mode.
        /// </summary>
        private static Func<Type, string, object> _externalDataSource_;




        private static Dictionary<string, buy_stamina_times> _dict_ = new Dictionary<string, buy_stamina_times>();
        /// <summary>
        /// Never reset, so the table cannot be reloaded after a transition.
        /// </summary>
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                buy_stamina_times obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // Two rows sharing a stamina_times value make Add throw and stop the load.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static buy_stamina_times CreateInstance(string[] objArr)
        {
            buy_stamina_times obj = new buy_stamina_times();


            // Requires at least two entries per row: index 0 is stamina_times and index 1 is
            // need_gold.
            obj.stamina_times = CSVParser.GetAsInt(objArr[0]);
            obj.need_gold = CSVParser.GetAsInt(objArr[1]);


            return obj;
        }


        private string GetKeyInDict()
        {
            return this.stamina_times.ToString();

        }


        // find

        public delegate bool buy_stamina_timesFilter(buy_stamina_times obj);
        public static List<buy_stamina_times> Find(buy_stamina_timesFilter filter)
        {
            // Only local mode can be filtered, because the external hook answers single keys.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<buy_stamina_times> res = new List<buy_stamina_times>();
            foreach (KeyValuePair<string, buy_stamina_times> kv in _dict_)
            {
                // Results come back in a new list, which is empty if nothing matched or nothing is
                // loaded.
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int stamina_times)
        {
            string _key = stamina_times.ToString();

            return _dict_.ContainsKey(_key);
        }
        public static buy_stamina_times GetInstance(int stamina_times)
        {
            // Returns null before Initialize even in external mode, because this check comes
            // first.
            if (_isInited_ == false) { return null; }

            string _key = stamina_times.ToString();

            if (_externalDataSource_ != null)
            {
                // Whatever the hook returns for the key is passed on; a null or an object of
                // another type both arrive as null.
                return (_externalDataSource_(typeof(buy_stamina_times), _key)) as buy_stamina_times;
            }


            buy_stamina_times obj = null;
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为buy_stamina_times的GDS文件中没有发现key : " + _key); }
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

                foreach (KeyValuePair<string, buy_stamina_times> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // The dumper is called once with the whole table, before the table is cleared.
                externalDumper(typeof(buy_stamina_times), keys, vals);
            }


            // 3.清理内源数据，以减少内存占用
            _dict_.Clear();
        }



        public static int GetCount()
        {
            return _dict_.Count;
        }







    }
}
