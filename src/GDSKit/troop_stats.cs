/*
 * Builds troop stat records, one per troop name and level pair, from parsed CSV rows into a static
 * dictionary keyed by a name^level string. Each row holds twenty scalar columns followed by two
 * list columns, building and research requirements, which are split into small name/level objects.
 * Initialize fills the table once. GetInstance and HasInstance rebuild the same composite key from
 * their arguments, and after TransitionToExternalMode lookups go through an external hook while
 * Find is refused.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GDSKit
{
    // ---------------------------------------------
    // 兵种属性
    // ---------------------------------------------
    public sealed class troop_stats
    {
        // TroopName
        public string troop_name;

        // TroopLevel
        public int troop_level;

        // txtAttack
        public int txt_attack;

        // txtDefense
        public int txt_defense;

        // txtLife
        public int txt_life;

        // txtAttackSpeed
        public int txt_attackspeed;

        // txtRange
        public int txt_range;

        // txtMoveSpeed
        public int txt_movespeed;

        // BattlePower
        public int graph_1;

        // Sofrness
        public int graph_2;

        // Mobility
        public int graph_3;

        // MaxWave
        public int graph_4;

        // Speed
        public int graph_5;

        // Hardwork
        public int graph_6;

        // txtReinContentLoad
        public int txt_load;

        // NeedFood
        public int need_food;

        // NeedWood
        public int need_wood;

        // NeedSilver
        public int need_silver;

        // NeedTime
        public int need_time;

        // NeedRuby
        public int need_ruby;

        // NeedLevelBuilding
        public composed_need_building[] need_building;

        // NeedLevelResearch
        public composed_need_research[] need_research;


        // --------------------
        // data access interface
        // -------------------
        public delegate bool troop_statsFilter(troop_stats obj);

        /// <summary>
        /// When non-null, GetInstance passes the type and the name^level key to this hook instead
        /// of reading the dictionary.
        /// </summary>
        private static System.Func<System.Type, string, object> _externalDataSource_;

        // -------------------
        // 运行时使用的数据
        // -------------------
        private static Dictionary<string, troop_stats> _dict_ = new Dictionary<string, troop_stats>();

        // 是否初始化完毕
        private static bool _isInited_ = false;

        public static void Initialize(List<string[]> data)
        {
            // A second call is ignored, so the table cannot be reloaded or extended.
            if (_isInited_) return;

            foreach (string[] objArr in data)
            {
                troop_stats tmpInstance = troop_stats.CreateInstance(objArr);
                string key = tmpInstance.GetKeyInDict();
                // Two rows with the same name and level produce the same key; Add then throws,
                // stopping the load with _isInited_ still false.
                _dict_.Add(key, tmpInstance);
            }

            _isInited_ = true;
        }

        private static troop_stats CreateInstance(string[] objArr)
        {
            // Columns 0 to 19 map in order to the scalar fields; the two arrays start as null and
            // are filled from columns 20 and 21 below.
            troop_stats newInstance = new troop_stats()
            {
                troop_name = string.Intern(CSVParser.GetAsString(objArr[0])), 
                troop_level = CSVParser.GetAsInt(objArr[1]), 
                txt_attack = CSVParser.GetAsInt(objArr[2]), 
                txt_defense = CSVParser.GetAsInt(objArr[3]), 
                txt_life = CSVParser.GetAsInt(objArr[4]), 
                txt_attackspeed = CSVParser.GetAsInt(objArr[5]), 
                txt_range = CSVParser.GetAsInt(objArr[6]), 
                txt_movespeed = CSVParser.GetAsInt(objArr[7]), 
                graph_1 = CSVParser.GetAsInt(objArr[8]), 
                graph_2 = CSVParser.GetAsInt(objArr[9]), 
                graph_3 = CSVParser.GetAsInt(objArr[10]), 
                graph_4 = CSVParser.GetAsInt(objArr[11]), 
                graph_5 = CSVParser.GetAsInt(objArr[12]), 
                graph_6 = CSVParser.GetAsInt(objArr[13]), 
                txt_load = CSVParser.GetAsInt(objArr[14]), 
                need_food = CSVParser.GetAsInt(objArr[15]), 
                need_wood = CSVParser.GetAsInt(objArr[16]), 
                need_silver = CSVParser.GetAsInt(objArr[17]), 
                need_time = CSVParser.GetAsInt(objArr[18]), 
                need_ruby = CSVParser.GetAsInt(objArr[19]), 
                need_building = null, // set later 
                need_research = null, // set later 
            };

            // GetAsStructArray splits column 20 into one string per requirement, and
            // GetAsMetaArray splits each of those into parts: part 0 is the building name and part
            // 1 its level. An entry with fewer than two parts makes values[1] go out of range and
            // the whole load stops.
            string[] temp_need_building = CSVParser.GetAsStructArray(objArr[20]);
            newInstance.need_building = new composed_need_building[temp_need_building.Length];
            for (int i = 0; i < temp_need_building.Length; i++)
            {
                composed_need_building composedObj = new composed_need_building();
                string[] values = CSVParser.GetAsMetaArray(temp_need_building[i]);
                composedObj.name = string.Intern(CSVParser.GetAsString(values[0]));
                composedObj.lv = CSVParser.GetAsInt(values[1]);
                newInstance.need_building[i] = composedObj;
            }

            // The same two-step split for column 21 gives research name and level pairs.
            string[] temp_need_research = CSVParser.GetAsStructArray(objArr[21]);
            newInstance.need_research = new composed_need_research[temp_need_research.Length];
            for (int i = 0; i < temp_need_research.Length; i++)
            {
                composed_need_research composedObj = new composed_need_research();
                string[] values = CSVParser.GetAsMetaArray(temp_need_research[i]);
                composedObj.name = string.Intern(CSVParser.GetAsString(values[0]));
                composedObj.lv = CSVParser.GetAsInt(values[1]);
                newInstance.need_research[i] = composedObj;
            }

            return newInstance;
        }

        /// <summary>
        /// Plain holders for one requirement entry, with no behaviour; CreateInstance fills them.
        /// </summary>
        public class composed_need_building
        {
            // NeedBuilding
            public string name;

            // LevelBuilding
            public int lv;
        }

        public class composed_need_research
        {
            // NeedResearch
            public string name;

            // LevelResearch
            public int lv;
        }
			
        /// <summary>
        /// The key joins name and level with a caret, so name Archer and level 3 give "Archer^3";
        /// HasInstance and GetInstance must build exactly the same string or lookups miss.
        /// </summary>
        private string GetKeyInDict()
        {
            string key = string.Empty;
            key += (troop_name).ToString();
            key += "^";
            key += (troop_level).ToString();
            return key;
        }

        public static List<troop_stats> Find(troop_statsFilter filter)
        {
            // Find scans only the local dictionary, which is empty after TransitionToExternalMode,
            // so it throws in that mode.
            if (_externalDataSource_ != null)
                throw new System.NotSupportedException();

            List<troop_stats> resultData = new List<troop_stats>();
            foreach (var kv in _dict_)
            {
                if (filter(kv.Value))
                    resultData.Add(kv.Value);
            }

            return resultData;
        }

        public static bool HasInstance(string troop_name, int troop_level)
        {
            // Rebuilds the name^level key and checks only the local dictionary, whatever the init
            // or external state.
            string key = string.Empty;
            key += (troop_name).ToString();
            key += "^";
            key += (troop_level).ToString();
            return _dict_.ContainsKey(key);
        }

        public static troop_stats GetInstance(string troop_name, int troop_level)
        {
            // Returns null before Initialize instead of throwing.
            if (!_isInited_) return null;

            // This composite string is also the key the external hook receives.
            string key = string.Empty;
            key += (troop_name).ToString();
            key += "^";
            key += (troop_level).ToString();

            // 如果外挂数据源存在则从外部设定中获取配置（大数据量配置GDS）
            if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(troop_stats), key) as troop_stats;

            troop_stats ret = null;
            // In local mode a missing key throws, and the message shows the key, for example
            // Archer^3.
            if (!_dict_.TryGetValue(key, out ret))
                throw new System.Exception("在名为troop_stats的GDS文件中没有发现key : "+ key);

            return ret;
        }

        // 可以通过设定外挂数据源的方式完成外部接管字典数据的读取
        // 主要是为了适配某些大数据量配置办法 GDS
        // 读取配置的外挂方法
        // 上层逻辑可以决定是否将已有数据导出
        public static void TransitionToExternalMode(System.Func<System.Type, string, object> externalHook, bool doDump, 
            System.Action<System.Type, List<string>, List<object>> externalDumper)
        {
            // Stores the hook. With doDump, the current keys and records go to externalDumper as
            // two parallel lists in enumeration order. In every case the local dictionary is then
            // cleared, so GetCount becomes 0.
            _externalDataSource_ = externalHook;
            if (doDump)
            {
                var keyList = new List<string>();
                var valueList = new List<object>();
                foreach (var kv in _dict_)
                {
                    keyList.Add(kv.Key);
                    valueList.Add(kv.Value);
                }
                externalDumper(typeof(troop_stats), keyList, valueList);
            }

            _dict_.Clear();
        }

        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
