/*
 * Holds a config table of rule ids and float score factors, built once from parsed CSV rows into a
 * static dictionary keyed by rule_id. Initialize must run before GetInstance returns anything.
 * After TransitionToExternalMode the dictionary is emptied, GetInstance asks the supplied hook
 * instead, and Find refuses to run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GDSKit
{
    // ---------------------------------------------
    // 竞技场 -战力规则
    // ---------------------------------------------
    public sealed class tournament_rule_general_exp
    {
        // 规则ID
        public string rule_id;

        // 扣分系数，该值越小扣分越多
        public float score_factor;

        // --------------------
        // data access interface
        // -------------------
        public delegate bool tournament_rule_general_expFilter(tournament_rule_general_exp obj);

        /// <summary>
        /// When non-null, lookups pass the type and string key to this hook instead of using the
        /// dictionary; only TransitionToExternalMode sets it.
        /// </summary>
        private static System.Func<System.Type, string, object> _externalDataSource_;

        // -------------------
        // 运行时使用的数据
        // -------------------
        private static Dictionary<string, tournament_rule_general_exp> _dict_ = new Dictionary<string, tournament_rule_general_exp>();

        // 是否初始化完毕
        private static bool _isInited_ = false;

        public static void Initialize(List<string[]> data)
        {
            // A second call is ignored, so rows cannot be reloaded or appended once the table is
            // built.
            if (_isInited_) return;

            foreach (string[] objArr in data)
            {
                tournament_rule_general_exp tmpInstance = tournament_rule_general_exp.CreateInstance(objArr);
                string key = tmpInstance.GetKeyInDict();
                // Dictionary.Add throws on a repeated key, so two rows with the same rule_id abort
                // loading, with the earlier rows already stored and _isInited_ still false.
                _dict_.Add(key, tmpInstance);
            }

            _isInited_ = true;
        }

        private static tournament_rule_general_exp CreateInstance(string[] objArr)
        {
            // Column 0 is the key and column 1 the factor; interning makes equal rule ids share
            // one string instance.
            tournament_rule_general_exp newInstance = new tournament_rule_general_exp()
            {
                rule_id = string.Intern(CSVParser.GetAsString(objArr[0])), 
                score_factor = CSVParser.GetAsFloat(objArr[1]), 
            };

            return newInstance;
        }
			
        private string GetKeyInDict()
        {
            return (rule_id).ToString();
        }

        public static List<tournament_rule_general_exp> Find(tournament_rule_general_expFilter filter)
        {
            // Find scans only the local dictionary, which is empty in external mode, so it throws
            // here.
            if (_externalDataSource_ != null)
                throw new System.NotSupportedException();

            List<tournament_rule_general_exp> resultData = new List<tournament_rule_general_exp>();
            foreach (var kv in _dict_)
            {
                if (filter(kv.Value))
                    resultData.Add(kv.Value);
            }

            return resultData;
        }

        public static bool HasInstance(string rule_id)
        {
            string key = (rule_id).ToString();
            // Checks only the local dictionary; it looks at neither _isInited_ nor the external
            // hook.
            return _dict_.ContainsKey(key);
        }

        public static tournament_rule_general_exp GetInstance(string rule_id)
        {
            // Before Initialize this returns null rather than throwing; in external mode a null or
            // wrongly typed hook result also comes back as null through the as cast.
            if (!_isInited_) return null;

            string key = (rule_id).ToString();

            // 如果外挂数据源存在则从外部设定中获取配置（大数据量配置GDS）
            if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(tournament_rule_general_exp), key) as tournament_rule_general_exp;

            tournament_rule_general_exp ret = null;
            // In local mode a missing key is an error, and the message carries the key that was
            // asked for.
            if (!_dict_.TryGetValue(key, out ret))
                throw new System.Exception("在名为tournament_rule_general_exp的GDS文件中没有发现key : "+ key);

            return ret;
        }

        // 可以通过设定外挂数据源的方式完成外部接管字典数据的读取
        // 主要是为了适配某些大数据量配置办法 GDS
        // 读取配置的外挂方法
        // 上层逻辑可以决定是否将已有数据导出
        public static void TransitionToExternalMode(System.Func<System.Type, string, object> externalHook, bool doDump, 
            System.Action<System.Type, List<string>, List<object>> externalDumper)
        {
            _externalDataSource_ = externalHook;
            if (doDump)
            {
                // The dump passes keys and records as two parallel lists in the dictionary's
                // enumeration order; the dictionary is cleared afterwards in either case, so
                // GetCount then returns 0 and HasInstance returns false.
                var keyList = new List<string>();
                var valueList = new List<object>();
                foreach (var kv in _dict_)
                {
                    keyList.Add(kv.Key);
                    valueList.Add(kv.Value);
                }
                externalDumper(typeof(tournament_rule_general_exp), keyList, valueList);
            }

            _dict_.Clear();
        }

        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
