/*
 * Holds a static table of rows with two integer columns, parsed from string arrays and keyed by
 * the decimal text of the first column. Initialize builds one object per row through
 * CreateInstance and stores it under that key, and later lookups turn an int back into the same
 * text. TransitionToExternalMode can hand the table to an external dumper, register a lookup hook
 * and empty the local dictionary. After that, GetInstance forwards to the hook and Find refuses to
 * run. Initialize must be called first, because GetInstance returns null until it has.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class building_secondary_turret
    {
        public int secondary_turret_lv;
        public int wall_health;

        /// <summary>
        /// When non-null, GetInstance asks this hook instead of the dictionary.
        /// </summary>
        private static Func<Type, string, object> _externalDataSource_;




        private static Dictionary<string, building_secondary_turret> _dict_ = new Dictionary<string, building_secondary_turret>();
        /// <summary>
        /// Set only after every row loads and never reset, so a second Initialize call loads
        /// nothing, even after the dictionary is cleared.
        /// </summary>
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                building_secondary_turret obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // Add throws on a repeated level; rows added before it stay in the dictionary and
                // the flag stays false.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static building_secondary_turret CreateInstance(string[] objArr)
        {
            building_secondary_turret obj = new building_secondary_turret();


            // Column order is fixed: index 0 is the level and index 1 the health, so a row shorter
            // than two entries throws.
            obj.secondary_turret_lv = CSVParser.GetAsInt(objArr[0]);
            obj.wall_health = CSVParser.GetAsInt(objArr[1]);


            return obj;
        }


        private string GetKeyInDict()
        {
            return this.secondary_turret_lv.ToString();

        }


        // find

        public delegate bool building_secondary_turretFilter(building_secondary_turret obj);
        public static List<building_secondary_turret> Find(building_secondary_turretFilter filter)
        {
            // Once external mode is on the dictionary is empty, so scanning it would match nothing
            // without any sign of a problem.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<building_secondary_turret> res = new List<building_secondary_turret>();
            foreach (KeyValuePair<string, building_secondary_turret> kv in _dict_)
            {
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int secondary_turret_lv)
        {
            string _key = secondary_turret_lv.ToString();

            // Reads only the dictionary, so after TransitionToExternalMode it returns false for
            // every level.
            return _dict_.ContainsKey(_key);
        }
        public static building_secondary_turret GetInstance(int secondary_turret_lv)
        {
            // Checked before the external hook, so external mode still requires Initialize to have
            // run.
            if (_isInited_ == false) { return null; }

            string _key = secondary_turret_lv.ToString();

            if (_externalDataSource_ != null)
            {
                // The as cast yields null if the hook returns something that is not this type.
                return (_externalDataSource_(typeof(building_secondary_turret), _key)) as building_secondary_turret;
            }


            building_secondary_turret obj = null;
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为building_secondary_turret的GDS文件中没有发现key : " + _key); }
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

                foreach (KeyValuePair<string, building_secondary_turret> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // keys[i] and vals[i] come from the same entry, so the dumper can pair them by
                // index.
                externalDumper(typeof(building_secondary_turret), keys, vals);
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
