/*
 * Builds a static table of rows keyed by camp_id, where each row's second column packs a variable
 * number of reward entries. CreateInstance splits that column with CSVParser.GetAsStructArray into
 * one string per entry. It then splits each entry with GetAsMetaArray into type, name and
 * quantity, filling a nested composed_camp_reward_content object. Initialize stores the parsed
 * rows by camp_id text. GetInstance, Find and HasInstance read them until TransitionToExternalMode
 * hands lookups to an outside hook and clears the table.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{

    public sealed class camp_reward
    {
        public int camp_id;
        /// <summary>
        /// Sized to the number of structs parsed from column 1, so it can be zero-length but is not
        /// null once CreateInstance returns.
        /// </summary>
        public composed_camp_reward_content[] camp_reward_content;
        /// <summary>
        /// One parsed reward entry; its three fields come from meta positions 0, 1 and 2 of that
        /// entry.
        /// </summary>
        public class composed_camp_reward_content
        {
            public int reward_type;
            public string reward_name;
            public int reward_quantity;
        }

        private static Func<Type, string, object> _externalDataSource_;




        private static Dictionary<string, camp_reward> _dict_ = new Dictionary<string, camp_reward>();
        /// <summary>
        /// Set true only after the whole data list has been parsed and stored without error.
        /// </summary>
        private static bool _isInited_ = false;


        public static void Initialize(List<string[]> data)
        {
            if (_isInited_) { return; }

            foreach (string[] objArr in data)
            {
                camp_reward obj = CreateInstance(objArr);
                string _key = obj.GetKeyInDict();
                // A repeated camp_id throws here, so each camp may appear on one row only.
                _dict_.Add(_key, obj);
            }

        _isInited_ = true;
        }


        private static camp_reward CreateInstance(string[] objArr)
        {
            camp_reward obj = new camp_reward();


            obj.camp_id = CSVParser.GetAsInt(objArr[0]);
            string[] camp_reward_content_structs = CSVParser.GetAsStructArray(objArr[1]);
            // The array length equals the entry count: a column holding three packed entries gives
            // a three-element array, filled by the loop below.
            obj.camp_reward_content = new composed_camp_reward_content[camp_reward_content_structs.Length];
            for (int i = 0; i < camp_reward_content_structs.Length; ++i)
            {
                composed_camp_reward_content composedObj = new composed_camp_reward_content();
                // Each entry needs at least three metas; fewer makes the indexing below throw.
                string[] camp_reward_content_metas = CSVParser.GetAsMetaArray(camp_reward_content_structs[i]);
                composedObj.reward_type = CSVParser.GetAsInt(camp_reward_content_metas[0]);
                // Interning makes equal reward names across rows share one string instance.
                composedObj.reward_name = string.Intern(CSVParser.GetAsString(camp_reward_content_metas[1]));
                composedObj.reward_quantity = CSVParser.GetAsInt(camp_reward_content_metas[2]);
                obj.camp_reward_content[i] = composedObj;
            }


            return obj;
        }


        private string GetKeyInDict()
        {
            return this.camp_id.ToString();

        }


        // find

        public delegate bool camp_rewardFilter(camp_reward obj);
        public static List<camp_reward> Find(camp_rewardFilter filter)
        {
            // Refuses to run in external mode, where the local table has already been cleared.
            if (_externalDataSource_ != null) { throw new NotImplementedException(); }

            List<camp_reward> res = new List<camp_reward>();
            foreach (KeyValuePair<string, camp_reward> kv in _dict_)
            {
                if (filter.Invoke(kv.Value)) { res.Add(kv.Value); }
            }
            return res;


        }




        public static bool HasInstance(int camp_id)
        {
            string _key = camp_id.ToString();

            // Checks only the local dictionary, so it returns false for every camp after the
            // transition.
            return _dict_.ContainsKey(_key);
        }
        public static camp_reward GetInstance(int camp_id)
        {
            if (_isInited_ == false) { return null; }

            string _key = camp_id.ToString();

            if (_externalDataSource_ != null)
            {
                return (_externalDataSource_(typeof(camp_reward), _key)) as camp_reward;
            }


            camp_reward obj = null;
            // A camp_id with no row throws rather than returning null.
            if (!_dict_.TryGetValue(_key, out obj)) { throw new Exception("在名为camp_reward的GDS文件中没有发现key : " + _key); }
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

                foreach (KeyValuePair<string, camp_reward> kv in _dict_)
                {
                    keys.Add(kv.Key);
                    vals.Add(kv.Value);
                }

                // The dumper receives the keys and objects in matching order, so keys[i] belongs
                // to vals[i].
                externalDumper(typeof(camp_reward), keys, vals);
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
