/*
 * Builds a static table of rows keyed by both name and level, each row being a name, twelve
 * integers and three packed lists read from sixteen columns. Columns 11, 12 and 13 pack
 * variable-length lists. CreateInstance splits each of them with CSVParser.GetAsStructArray, then
 * splits each struct with GetAsMetaArray into a name and a number, producing arrays of the three
 * nested composed types. Name and level are joined with a caret to form the dictionary key, and
 * HasInstance and GetInstance rebuild that same joined key from their two arguments. As with the
 * other tables, Initialize must run first, and TransitionToExternalMode dumps, clears and reroutes
 * GetInstance to an external hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class city_building
    {
        /// <summary>
        /// First half of the key; it is interned on load, so rows with the same name share one
        /// string.
        /// </summary>
        public string name;
        /// <summary>
        /// Second half of the key; several rows can share a name as long as their levels differ.
        /// </summary>
        public int level;
        public int building_type;
        public int isdefault;
        public int destroy;
        public int need_food;
        public int need_wood;
        public int need_silver;
        public int need_time;
        public int need_ruby;
        public int need_playerlv;
        /// <summary>
        /// Parsed from column 11; each element pairs a name with a count.
        /// </summary>
        public composed_need_item[] need_item;
        /// <summary>
        /// Filled from metas 0 and 1 of one struct in column 11.
        /// </summary>
        public class composed_need_item
        {
            public string name;
            public int num;
        }

        /// <summary>
        /// Parsed from column 12; each element pairs a name with a level.
        /// </summary>
        public composed_need_building[] need_building;
        public class composed_need_building
        {
            public string name;
            public int lv;
        }

        /// <summary>
        /// Parsed from column 13 the same way as need_building.
        /// </summary>
        public composed_need_research[] need_research;
        public class composed_need_research
        {
            public string name;
            public int lv;
        }

        public int power;
        public int exp;

        private static Func<Type, string, object> _externalDataSource_;




        private static Dictionary<string, city_building> _dict_ = new Dictionary<string, city_building>();
        /// <summary>
        /// Set only after every row is stored; a row that throws leaves it false.
        /// </summary>
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                city_building obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // A second row with the same name and level throws on the joined key.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static city_building CreateInstance(string[] objArr)
        {
            city_building obj = new city_building();


            // The array must have at least sixteen entries: index 0 is the name, and indexes 1 to
            // 10 are the integers that follow it.
            obj.name = string.Intern(CSVParser.GetAsString(objArr[0]));
            obj.level = CSVParser.GetAsInt(objArr[1]);
            obj.building_type = CSVParser.GetAsInt(objArr[2]);
            obj.isdefault = CSVParser.GetAsInt(objArr[3]);
            obj.destroy = CSVParser.GetAsInt(objArr[4]);
            obj.need_food = CSVParser.GetAsInt(objArr[5]);
            obj.need_wood = CSVParser.GetAsInt(objArr[6]);
            obj.need_silver = CSVParser.GetAsInt(objArr[7]);
            obj.need_time = CSVParser.GetAsInt(objArr[8]);
            obj.need_ruby = CSVParser.GetAsInt(objArr[9]);
            obj.need_playerlv = CSVParser.GetAsInt(objArr[10]);
            string[] need_item_structs = CSVParser.GetAsStructArray(objArr[11]);
            // Each struct array's length fixes the size of its result array, so a column with two
            // structs yields two elements.
            obj.need_item = new composed_need_item[need_item_structs.Length];
            for (int i = 0; i < need_item_structs.Length; ++i)
            {
                composed_need_item composedObj = new composed_need_item();
                // Every struct must yield at least two metas, with the name first and the number
                // second.
                string[] need_item_metas = CSVParser.GetAsMetaArray(need_item_structs[i]);
                composedObj.name = string.Intern(CSVParser.GetAsString(need_item_metas[0]));
                composedObj.num = CSVParser.GetAsInt(need_item_metas[1]);
                obj.need_item[i] = composedObj;
            }
            string[] need_building_structs = CSVParser.GetAsStructArray(objArr[12]);
            obj.need_building = new composed_need_building[need_building_structs.Length];
            // Separate counters i, j and k keep the three list loops independent of each other.
            for (int j = 0; j < need_building_structs.Length; ++j)
            {
                composed_need_building composedObj = new composed_need_building();
                string[] need_building_metas = CSVParser.GetAsMetaArray(need_building_structs[j]);
                composedObj.name = string.Intern(CSVParser.GetAsString(need_building_metas[0]));
                composedObj.lv = CSVParser.GetAsInt(need_building_metas[1]);
                obj.need_building[j] = composedObj;
            }
            string[] need_research_structs = CSVParser.GetAsStructArray(objArr[13]);
            obj.need_research = new composed_need_research[need_research_structs.Length];
            for (int k = 0; k < need_research_structs.Length; ++k)
            {
                composed_need_research composedObj = new composed_need_research();
                string[] need_research_metas = CSVParser.GetAsMetaArray(need_research_structs[k]);
                composedObj.name = string.Intern(CSVParser.GetAsString(need_research_metas[0]));
                composedObj.lv = CSVParser.GetAsInt(need_research_metas[1]);
                obj.need_research[k] = composedObj;
            }
            // These two integers follow the three packed columns, at indexes 14 and 15.
            obj.power = CSVParser.GetAsInt(objArr[14]);
            obj.exp = CSVParser.GetAsInt(objArr[15]);


            return obj;
        }


        private string GetKeyInDict()
        {
            // Name "A" with level 3 gives the key "A^3", with the caret separating the two parts.
            return this.name.ToString() + "^" + this.level.ToString();

        }


        // find

        public delegate bool city_buildingFilter(city_building obj);
        public static List<city_building> Find(city_buildingFilter filter)
        {
            // Filtering is local only; a registered hook makes this throw.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<city_building> res = new List<city_building>();
            foreach (KeyValuePair<string, city_building> kv in _dict_)
            {
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(string name , int level)
        {
            // A null name throws here because ToString is called on it.
            string _key = name.ToString() + "^" + level.ToString();

            // Does not ask the hook, so it returns false for every pair after the transition.
            return _dict_.ContainsKey(_key);
        }
        public static city_building GetInstance(string name , int level)
        {
            // Returns null until Initialize has completed.
            if (_isInited_ == false) { return null; }

            string _key = name.ToString() + "^" + level.ToString();

            if (_externalDataSource_ != null)
            {
                // The hook receives the joined key, so it must handle the name^level form.
                return (_externalDataSource_(typeof(city_building), _key)) as city_building;
            }


            city_building obj = null;
            // A missing name and level pair throws, with the joined key in the message.
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为city_building的GDS文件中没有发现key : " + _key); }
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

                foreach (KeyValuePair<string, city_building> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // Sends every joined key and its object, aligned by index, before the table is
                // cleared.
                externalDumper(typeof(city_building), keys, vals);
            }


            // 3.清理内源数据，以减少内存占用
            _dict_.Clear();
        }



        public static int GetCount()
        {
            // Counts rows, so each distinct name and level pair counts once.
            return _dict_.Count;
        }







    }
}
