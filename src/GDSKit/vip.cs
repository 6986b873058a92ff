/*
 * Loads VIP level rows from parsed CSV into a static dictionary keyed by the level as a decimal
 * string; each row gives that level's recharge threshold, rewards, purchase counts and speed
 * values. The reward list in column 3 is parsed into typed entries after the scalar columns.
 * Initialize fills the table once, and GetInstance and HasInstance turn the int level into the
 * same string key. TransitionToExternalMode can hand the data to an outside store, after which
 * lookups use a hook and Find throws.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GDSKit
{
    // ---------------------------------------------
    // vip
    // ---------------------------------------------
    public sealed class vip
    {
        // vip等级
        public int vip_level;

        // vip图标
        public string vip_icon;

        // 需要累计充值的金额
        public int need_recharge_gold;

        // 奖励内容
        public composed_vip_reward_content[] vip_reward_content;

        // 购买体力的次数
        public int buy_stamina_times;

        // 神秘商店刷新时间
        public int mystery_shop_refresh_time;

        // 购买技能点的次数
        public int buy_skillpoint_time;

        // 每日任务领取的级别
        public string vip_dailyquest_auto_legendary;

        // 每日免费抽英雄幸运值次数
        public string vip_gacha;

        // 每日奖励扫荡卷
        public int daily_rewards_sweep_ticket;

        // 食物生产速度
        public float food_production_speed;

        // 木材生产速度
        public float wood_production_speed;

        // 银币生产速度
        public float silver_production_speed;

        // 建筑升级速度
        public float construction_speed;

        // 行军速度
        public float march_speed;

        public int free_time;

        public int help_times;

        public int skill_count_limit;

        // 将领攻击力提升
        public float troop_attack;

        // 将领防御力提升
        public float troop_defense;


        // --------------------
        // data access interface
        // -------------------
        public delegate bool vipFilter(vip obj);

        /// <summary>
        /// When non-null, GetInstance asks this hook with the type and level key instead of reading
        /// the dictionary.
        /// </summary>
        private static System.Func<System.Type, string, object> _externalDataSource_;

        // -------------------
        // 运行时使用的数据
        // -------------------
        private static Dictionary<string, vip> _dict_ = new Dictionary<string, vip>();

        // 是否初始化完毕
        private static bool _isInited_ = false;

        public static void Initialize(List<string[]> data)
        {
            // Only the first call loads data; later calls return at once.
            if (_isInited_) return;

            foreach (string[] objArr in data)
            {
                vip tmpInstance = vip.CreateInstance(objArr);
                string key = tmpInstance.GetKeyInDict();
                // A repeated vip_level gives a repeated key; Add throws and the load stops with
                // _isInited_ still false.
                _dict_.Add(key, tmpInstance);
            }

            _isInited_ = true;
        }

        private static vip CreateInstance(string[] objArr)
        {
            // Column 3 is left null here and filled below; every other column from 0 to 19 maps in
            // order.
            vip newInstance = new vip()
            {
                vip_level = CSVParser.GetAsInt(objArr[0]), 
                vip_icon = string.Intern(CSVParser.GetAsString(objArr[1])), 
                need_recharge_gold = CSVParser.GetAsInt(objArr[2]), 
                vip_reward_content = null, // set later 
                buy_stamina_times = CSVParser.GetAsInt(objArr[4]), 
                mystery_shop_refresh_time = CSVParser.GetAsInt(objArr[5]), 
                buy_skillpoint_time = CSVParser.GetAsInt(objArr[6]), 
                vip_dailyquest_auto_legendary = string.Intern(CSVParser.GetAsString(objArr[7])), 
                vip_gacha = string.Intern(CSVParser.GetAsString(objArr[8])), 
                daily_rewards_sweep_ticket = CSVParser.GetAsInt(objArr[9]), 
                food_production_speed = CSVParser.GetAsFloat(objArr[10]), 
                wood_production_speed = CSVParser.GetAsFloat(objArr[11]), 
                silver_production_speed = CSVParser.GetAsFloat(objArr[12]), 
                construction_speed = CSVParser.GetAsFloat(objArr[13]), 
                march_speed = CSVParser.GetAsFloat(objArr[14]), 
                free_time = CSVParser.GetAsInt(objArr[15]), 
                help_times = CSVParser.GetAsInt(objArr[16]), 
                skill_count_limit = CSVParser.GetAsInt(objArr[17]), 
                troop_attack = CSVParser.GetAsFloat(objArr[18]), 
                troop_defense = CSVParser.GetAsFloat(objArr[19]), 
            };

            // Column 3 is split into one string per reward, then each into three parts: type as
            // int, name, and quantity as int. An entry with fewer than three parts raises an index
            // error.
            string[] temp_vip_reward_content = CSVParser.GetAsStructArray(objArr[3]);
            newInstance.vip_reward_content = new composed_vip_reward_content[temp_vip_reward_content.Length];
            for (int i = 0; i < temp_vip_reward_content.Length; i++)
            {
                composed_vip_reward_content composedObj = new composed_vip_reward_content();
                string[] values = CSVParser.GetAsMetaArray(temp_vip_reward_content[i]);
                composedObj.reward_type = CSVParser.GetAsInt(values[0]);
                composedObj.reward_name = string.Intern(CSVParser.GetAsString(values[1]));
                composedObj.item_quantity = CSVParser.GetAsInt(values[2]);
                newInstance.vip_reward_content[i] = composedObj;
            }

            return newInstance;
        }

        /// <summary>
        /// One parsed reward entry; CreateInstance is its only filler.
        /// </summary>
        public class composed_vip_reward_content
        {
            // rewardType
            public int reward_type;

            // rewardName
            public string reward_name;

            // itemQuantity
            public int item_quantity;
        }
			
        private string GetKeyInDict()
        {
            // Level 5 becomes key "5"; HasInstance and GetInstance build the key the same way from
            // their int argument.
            return (vip_level).ToString();
        }

        public static List<vip> Find(vipFilter filter)
        {
            // Only the local dictionary is scanned, and it is empty in external mode, so Find
            // throws there.
            if (_externalDataSource_ != null)
                throw new System.NotSupportedException();

            List<vip> resultData = new List<vip>();
            foreach (var kv in _dict_)
            {
                if (filter(kv.Value))
                    resultData.Add(kv.Value);
            }

            return resultData;
        }

        public static bool HasInstance(int vip_level)
        {
            // Checks only the local dictionary, without looking at init state or the hook.
            string key = (vip_level).ToString();
            return _dict_.ContainsKey(key);
        }

        public static vip GetInstance(int vip_level)
        {
            // Returns null before Initialize instead of throwing.
            if (!_isInited_) return null;

            string key = (vip_level).ToString();

            // 如果外挂数据源存在则从外部设定中获取配置（大数据量配置GDS）
            if (_externalDataSource_ != null)
                return _externalDataSource_(typeof(vip), key) as vip;

            vip ret = null;
            // A level missing in local mode throws, with the key in the message.
            if (!_dict_.TryGetValue(key, out ret))
                throw new System.Exception("在名为vip的GDS文件中没有发现key : "+ key);

            return ret;
        }

        // 可以通过设定外挂数据源的方式完成外部接管字典数据的读取
        // 主要是为了适配某些大数据量配置办法 GDS
        // 读取配置的外挂方法
        // 上层逻辑可以决定是否将已有数据导出
        public static void TransitionToExternalMode(System.Func<System.Type, string, object> externalHook, bool doDump, 
            System.Action<System.Type, List<string>, List<object>> externalDumper)
        {
            // Stores the hook. With doDump, all keys and records are handed to externalDumper as
            // two parallel lists, and the dictionary is then cleared whether or not it was dumped.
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
                externalDumper(typeof(vip), keyList, valueList);
            }

            _dict_.Clear();
        }

        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
