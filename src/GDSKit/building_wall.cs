/*
 * Parses rows of two integers into objects and keeps them in a static dictionary keyed by wall_lv
 * as text. Lookups require Initialize to have run first. After that, GetInstance reads the
 * dictionary, or forwards the key to a hook once TransitionToExternalMode has registered one. That
 * one transition call also dumps and clears the table, which leaves HasInstance and GetCount
 * seeing an empty dictionary and makes Find throw.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class building_wall
    {
        public int wall_lv;
        public int wall_health;

        private static Func<Type, string, object> _externalDataSource_;




        /// <summary>
        /// Keyed by the text of wall_lv; lookups convert their int argument the same way, so level
        /// 3 is found under "3".
        /// </summary>
        private static Dictionary<string, building_wall> _dict_ = new Dictionary<string, building_wall>();
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            // Returns at once if a load has already finished, ignoring the new data.
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                building_wall obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static building_wall CreateInstance(string[] objArr)
        {
            building_wall obj = new building_wall();


            // Index 0 feeds the key and index 1 the health value; extra entries in the row are
            // ignored.
            obj.wall_lv = CSVParser.GetAsInt(objArr[0]);
            obj.wall_health = CSVParser.GetAsInt(objArr[1]);


            return obj;
        }


        private string GetKeyInDict()
        {
            return this.wall_lv.ToString();

        }


        // find

        public delegate bool building_wallFilter(building_wall obj);
        public static List<building_wall> Find(building_wallFilter filter)
        {
            // Throws as soon as a hook is registered, even when the filter would match nothing.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<building_wall> res = new List<building_wall>();
            foreach (KeyValuePair<string, building_wall> kv in _dict_)
            {
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int wall_lv)
        {
            string _key = wall_lv.ToString();

            return _dict_.ContainsKey(_key);
        }
        public static building_wall GetInstance(int wall_lv)
        {
            // Returns null rather than throwing while no data has been loaded.
            if (_isInited_ == false) { return null; }

            string _key = wall_lv.ToString();

            if (_externalDataSource_ != null)
            {
                return (_externalDataSource_(typeof(building_wall), _key)) as building_wall;
            }


            building_wall obj = null;
            // A level absent from the table throws instead of returning null, so callers unsure of
            // a level can test HasInstance first, which only works before the transition.
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为building_wall的GDS文件中没有发现key : " + _key); }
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

                // Copies every key and object into two lists that stay aligned by index.
                foreach (KeyValuePair<string, building_wall> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                externalDumper(typeof(building_wall), keys, vals);
            }


            // 3.清理内源数据，以减少内存占用
            _dict_.Clear();
        }



        public static int GetCount()
        {
            // Counts only local rows, so it drops to 0 once the dictionary is cleared.
            return _dict_.Count;
        }







    }
}
