/*
 * Keeps a static table of rows keyed by block number, each carrying a list of building name
 * strings. CreateInstance reads the number from column 0 and splits column 1 with
 * CSVParser.GetAsMetaArray into separate strings, interning each one. Initialize loads all rows
 * once, and GetInstance returns a row by its block number. TransitionToExternalMode can dump the
 * table to a caller-supplied action before switching lookups to a hook and clearing local storage.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class city_block
    {
        public int block;
        /// <summary>
        /// Created together with the object, so it is never null; if the column yields no metas,
        /// the list stays empty.
        /// </summary>
        public List<string> building = new List<string>();

        private static Func<Type, string, object> _externalDataSource_;




        private static Dictionary<string, city_block> _dict_ = new Dictionary<string, city_block>();
        /// <summary>
        /// Also gates GetInstance, which returns null while this is false.
        /// </summary>
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                city_block obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // A second row with the same block number throws here and ends the load early.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static city_block CreateInstance(string[] objArr)
        {
            city_block obj = new city_block();


            obj.block = CSVParser.GetAsInt(objArr[0]);
            // Each meta becomes one list entry, in the order the parser returns them.
            string[] building_metas = CSVParser.GetAsMetaArray(objArr[1]);
            foreach (string building_meta in building_metas)
            {
                // Interning lets rows that name the same building share a single string.
                obj.building.Add(string.Intern(CSVParser.GetAsString(building_meta)));
            }


            return obj;
        }


        private string GetKeyInDict()
        {
            return this.block.ToString();

        }


        // find

        public delegate bool city_blockFilter(city_block obj);
        public static List<city_block> Find(city_blockFilter filter)
        {
            // A registered hook makes this throw, because only single-key lookups are forwarded.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<city_block> res = new List<city_block>();
            foreach (KeyValuePair<string, city_block> kv in _dict_)
            {
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int block)
        {
            string _key = block.ToString();

            // Uses no hook, so after the transition it returns false for any block.
            return _dict_.ContainsKey(_key);
        }
        public static city_block GetInstance(int block)
        {
            if (_isInited_ == false) { return null; }

            string _key = block.ToString();

            if (_externalDataSource_ != null)
            {
                // The key passed to the hook is the block number as text, for example "7" for
                // block 7.
                return (_externalDataSource_(typeof(city_block), _key)) as city_block;
            }


            city_block obj = null;
            // A missing block number raises an Exception whose message includes the key.
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为city_block的GDS文件中没有发现key : " + _key); }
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

                foreach (KeyValuePair<string, city_block> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // Runs only when doDump is true; the lists are built fresh for each call.
                externalDumper(typeof(city_block), keys, vals);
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
