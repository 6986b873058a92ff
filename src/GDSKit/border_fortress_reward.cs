/*
 * Loads border fortress reward rows, keyed by their string reward_id, into a static table. Each
 * row carries score and rank bounds and an array of reward records parsed from one cell.
 * Initialize fills the table once via CreateInstance. GetInstance and Find then serve reads until
 * TransitionToExternalMode routes GetInstance through a hook and empties the table. Keys here are
 * strings, so HasInstance and GetInstance use the id as given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class border_fortress_reward
    {
        public string reward_id;
        public int is_rank_reward;
        public int score_needed;
        public int start_rank;
        public int end_rank;
        /// <summary>
        /// One reward record. Its fields come from positions 0, 1 and 2 of one element of cell 5.
        /// </summary>
        public class composed_rewards
        {
            public int type;
            public string id;
            public int number;
        }
        public composed_rewards[] rewards;
        public delegate bool border_fortress_rewardFilter(border_fortress_reward obj);

        private static System.Func<Type, string, object> _externalDataSource_;

        static Dictionary<string, border_fortress_reward> _dict_ = new Dictionary<string, border_fortress_reward>();
        static bool _isInited_ = false;
        /// <summary>
        /// The first successful call wins, and later calls return immediately. Two rows with the
        /// same reward_id make Add throw before _isInited_ is set.
        /// </summary>
        public static void Initialize(List<string[]> data)
        {
            if(_isInited_)
            {
                return;
            }
            foreach(var arr in data)
            {
                var obj = CreateInstance(arr);
                var key = obj.GetKeyInDict();
                _dict_.Add(key, obj);
            }
            _isInited_ = true;
        }

        /// <summary>
        /// Cells 0 to 4 are read directly, and cell 5 holds the reward list, so at least six cells
        /// are needed.
        /// </summary>
        static border_fortress_reward CreateInstance(string[] objArr)
        {
            border_fortress_reward obj = new border_fortress_reward();
            obj.reward_id = String.Intern(CSVParser.GetAsString(objArr[0]));
            obj.is_rank_reward = CSVParser.GetAsInt(objArr[1]);
            obj.score_needed = CSVParser.GetAsInt(objArr[2]);
            obj.start_rank = CSVParser.GetAsInt(objArr[3]);
            obj.end_rank = CSVParser.GetAsInt(objArr[4]);
            {
                // Cell 5 is first split into elements, and each element into its own fields. The
                // resulting array has one slot per element, so three elements give rewards.Length
                // == 3, filled in the same order.
                var arr = CSVParser.GetAsStructArray(objArr[5]);
                obj.rewards = new border_fortress_reward.composed_rewards[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    border_fortress_reward.composed_rewards obj_inst = new border_fortress_reward.composed_rewards();
                    var marr = CSVParser.GetAsMetaArray(arr[i]);
                    obj_inst.type = CSVParser.GetAsInt(marr[0]);
                    obj_inst.id = String.Intern(CSVParser.GetAsString(marr[1]));
                    // Each element needs at least three fields, otherwise marr[2] throws
                    // IndexOutOfRangeException.
                    obj_inst.number = CSVParser.GetAsInt(marr[2]);
                    obj.rewards[i] = obj_inst;
                }
                
            }
            return obj;
        }
        /// <summary>
        /// ToString on a string returns that same string, so the key is the interned reward_id
        /// itself.
        /// </summary>
        String  GetKeyInDict()
        {
            return reward_id.ToString();
        }
        /// <summary>
        /// Unavailable after the switch to external mode; it throws instead of asking the hook.
        /// </summary>
        public static  List<border_fortress_reward> Find(border_fortress_reward.border_fortress_rewardFilter filter)
        {
            if(_externalDataSource_ != null)
            {
                throw new System.NotImplementedException();
            }
            List<border_fortress_reward> result = new List<border_fortress_reward>();
            foreach(var pair in _dict_)
            {
                if (filter(pair.Value))
                {
                    result.Add(pair.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// A null reward_id throws NullReferenceException from ToString. The check covers only the
        /// local table.
        /// </summary>
        public static bool HasInstance( string reward_id)
        {
			string key = reward_id.ToString();
			return _dict_.ContainsKey(key);

        }
        /// <summary>
        /// Returns null before loading. After loading, it throws for an unknown id, or asks the
        /// hook in external mode.
        /// </summary>
        public static border_fortress_reward GetInstance(string reward_id)
        {
            if (!_isInited_)
            {
                return null;
            }
			
			string key = reward_id.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(border_fortress_reward), key) as border_fortress_reward;
			}
            border_fortress_reward obj = null;
            if (!_dict_.TryGetValue(key, out obj))
            {
                throw new System.Exception(@"在名为border_fortress_reward的GDS文件中没有发现key : " + key);
            }
		
            return obj;
        }
        
        /// <summary>
        /// The dumper receives keys and values in matching order. The table is cleared afterwards
        /// whether or not it dumped.
        /// </summary>
        public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, System.Action<Type, List<string>, List<object>> externalDumper)
        {
            _externalDataSource_ = externalHook;
            if (doDump)
            {
                List<string> keys = new List<string>();
                List<object> values = new List<object>();
                foreach (var pair in _dict_)
                {
                    keys.Add(pair.Key);
                    values.Add(pair.Value);
                }
                externalDumper(typeof(border_fortress_reward), keys, values);
                
            }
            _dict_.Clear();
        }
        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
