/*
 * Loads a static table of rows, each holding a level and six integer limits, and answers lookups
 * by level. Initialize turns each string array into an object with CreateInstance and keys it by
 * the level's decimal text. HasInstance, GetInstance and Find read that dictionary.
 * TransitionToExternalMode registers an outside lookup hook, optionally passes every key and
 * object to a dumper, then clears the dictionary. From that point GetInstance goes to the hook and
 * Find throws.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class building_storehouse
    {
        /// <summary>
        /// The key column; two rows with the same value cannot both load.
        /// </summary>
        public int storehouse_lv;
        public int own_foodlimit;
        public int own_woodlimit;
        public int own_silverlimit;
        public int protect_foodlimit;
        public int protect_woodlimit;
        public int protect_silverlimit;

        /// <summary>
        /// Null until TransitionToExternalMode; once set, it switches GetInstance and Find away
        /// from the dictionary.
        /// </summary>
        private static Func<Type, string, object> _externalDataSource_;




        private static Dictionary<string, building_storehouse> _dict_ = new Dictionary<string, building_storehouse>();
        /// <summary>
        /// Guards Initialize; GetInstance also reads it and returns null while it is false.
        /// </summary>
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                building_storehouse obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // Keys must be unique: Add throws on a repeat, leaving earlier rows in place and
                // the table still marked uninitialized.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static building_storehouse CreateInstance(string[] objArr)
        {
            building_storehouse obj = new building_storehouse();


            // The array needs at least seven entries: index 0 is the level, and indexes 1 to 6
            // fill the three own limits and then the three protect limits, each in food, wood,
            // silver order.
            obj.storehouse_lv = CSVParser.GetAsInt(objArr[0]);
            obj.own_foodlimit = CSVParser.GetAsInt(objArr[1]);
            obj.own_woodlimit = CSVParser.GetAsInt(objArr[2]);
            obj.own_silverlimit = CSVParser.GetAsInt(objArr[3]);
            obj.protect_foodlimit = CSVParser.GetAsInt(objArr[4]);
            obj.protect_woodlimit = CSVParser.GetAsInt(objArr[5]);
            obj.protect_silverlimit = CSVParser.GetAsInt(objArr[6]);


            return obj;
        }


        private string GetKeyInDict()
        {
            // A level of 12 becomes the key "12", which matches what HasInstance and GetInstance
            // build from their argument.
            return this.storehouse_lv.ToString();

        }


        // find

        public delegate bool building_storehouseFilter(building_storehouse obj);
        public static List<building_storehouse> Find(building_storehouseFilter filter)
        {
            // The external hook offers only single-key lookup, so filtering over all rows is not
            // supported in that mode.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<building_storehouse> res = new List<building_storehouse>();
            foreach (KeyValuePair<string, building_storehouse> kv in _dict_)
            {
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int storehouse_lv)
        {
            string _key = storehouse_lv.ToString();

            // Does not consult the hook, so in external mode it reports false even for levels the
            // hook can return.
            return _dict_.ContainsKey(_key);
        }
        public static building_storehouse GetInstance(int storehouse_lv)
        {
            if (_isInited_ == false) { return null; }

            string _key = storehouse_lv.ToString();

            if (_externalDataSource_ != null)
            {
                // The hook receives the type and the string key, for example
                // typeof(building_storehouse) and "12".
                return (_externalDataSource_(typeof(building_storehouse), _key)) as building_storehouse;
            }


            building_storehouse obj = null;
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为building_storehouse的GDS文件中没有发现key : " + _key); }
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

                foreach (KeyValuePair<string, building_storehouse> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // Runs before the clear below, so the dumper still sees every loaded row.
                externalDumper(typeof(building_storehouse), keys, vals);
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
