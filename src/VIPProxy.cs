/*
 * Derives VIP levels and perk lists from the VIP table rows. Levels come from walking the recharge
 * thresholds for levels 1 to 12. A synthetic record stands in for level 0, and GetGds and
 * CurrentLevelGDS return it instead of a table row. GetVIPProps turns a row's public fields into
 * typed perk entries by reflection, and their Visible check decides which entries a UI shows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class VIPProxy : Proxy
{
    public class VIPPropertyVO
    {
        public VIPPropType propType;
        public string keyName;
        public float percentVal;
        public float intVal;
        public bool boolVal;

        /// <summary>
        /// An entry counts as visible only when its value is set: true for Unlock, above zero for
        /// the other types, and false for any other type.
        /// </summary>
        public bool Visible()
        {
            if (propType == VIPPropType.Unlock)
            {
                return boolVal;
            }
            if (propType == VIPPropType.Percentage)
            {
                return percentVal > 0;
            }
            if (propType == VIPPropType.Value)
            {
                return intVal > 0;
            }
            return false;
        }
    }

    public enum VIPPropType
    {
        Percentage = 0,
        Value = 1,
        Unlock = 2
    }

    private GDSKit.vip _vipZeroGdsInfo = null;

    public int MaxVIPLevel
    {
        get { return 12; }
    }

    public int SweepVIPLevel
    {
        get { return 0; }
    }

    public GDSKit.vip VipZeroGdsInfo
    {
        get { return _vipZeroGdsInfo; }
    }

    /// <summary>
    /// In the level 0 record only these two fields are set to 1; every other field keeps its
    /// default.
    /// </summary>
    public override void DoInit()
    {
        _vipZeroGdsInfo = new GDSKit.vip();
        _vipZeroGdsInfo.buy_stamina_times = 1;
        _vipZeroGdsInfo.buy_skillpoint_time = 1;
    }

    public override void DoDestroy()
    {
    }

    public System.Collections.Generic.List<VIPPropertyVO> GetVIPProps(int level)
    {
        var vipModel = GDSKit.vip.GetInstance(level);
        Type obj = typeof(GDSKit.vip);
        List<VIPProxy.VIPPropertyVO> results = new List<VIPProxy.VIPPropertyVO>();

        var hideSet = new HashSet<string>()
        {
            "vip_level", "vip_icon", "need_recharge_gold", "vip_reward_content",
        };

        // Every public field not in hideSet becomes an entry named after the field: int as Value,
        // float as Percentage and string as Unlock. Any other field type keeps the default
        // Percentage with value 0, so Visible hides it.
        FieldInfo[] properties = obj.GetFields();

        for(int i=0; i<properties.Length; i++)
        {
            FieldInfo prop = properties[i];
            if (hideSet.Contains(prop.Name))
            {
                continue;
            }
            var vo = new VIPPropertyVO();
            if (prop.FieldType == typeof(int))
            {
                vo.propType = VIPPropType.Value;
                vo.intVal = (int)prop.GetValue(vipModel);
            }
            else if (prop.FieldType == typeof(float))
            {
                vo.propType = VIPPropType.Percentage;
                vo.percentVal = (float)prop.GetValue(vipModel);
            }
            else if (prop.FieldType == typeof(string))
            {
                vo.propType = VIPPropType.Unlock;
                // Only text that parses as true marks the perk unlocked; null or any other text
                // leaves it false.
                bool.TryParse((string)prop.GetValue(vipModel), out vo.boolVal);
            }
            vo.keyName = prop.Name;

            results.Add(vo);
        }

        return results;
    }

    public int VIPLevel()
    {
        return VIPLevel(App.ProxyMgr.PlayerProxy.player.vipExperience);
    }

    public GDSKit.vip CurrentLevelGDS()
    {
        int lvl = VIPLevel();
        return lvl > 0 ? GDSKit.vip.GetInstance(VIPLevel()) : VipZeroGdsInfo;
    }

    /// <summary>
    /// Counts how many thresholds, starting at level 1, the experience reaches, capped at
    /// MaxVIPLevel. With thresholds 100, 500 and 1000 for levels 1 to 3, an experience of 600 gives
    /// 2.
    /// </summary>
    public int VIPLevel(ulong curExp)
    {
        int i = 0;
        ulong needExp = (ulong)GDSKit.vip.GetInstance(1).need_recharge_gold;
        while (i < App.ProxyMgr.VIPProxy.MaxVIPLevel)
        {
            if (curExp >= needExp)
            {
                ++i;
                if (i == App.ProxyMgr.VIPProxy.MaxVIPLevel)
                {
                    break;
                }
                needExp = (ulong)GDSKit.vip.GetInstance(i + 1).need_recharge_gold;
            }
            else
            {
                break;
            }
        }
        return i;
    }

    /// <summary>
    /// Walks the thresholds from level 1 and returns the input unless it exceeds every threshold up
    /// to MaxVIPLevel, in which case the max-level threshold is returned. With rising thresholds
    /// this is the smaller of the two, e.g. 120000 against a top threshold of 100000 gives 100000.
    /// </summary>
    public ulong CurrentExp(ulong curExp)
    {
        int i = 0;
        ulong preVal = 0;
        while (i <= App.ProxyMgr.VIPProxy.MaxVIPLevel)
        {
            if (curExp > preVal)
            {
                ++i;
                if (i > App.ProxyMgr.VIPProxy.MaxVIPLevel)
                {
                    curExp = (ulong)GDSKit.vip.GetInstance(App.ProxyMgr.VIPProxy.MaxVIPLevel).need_recharge_gold;
                    break;
                }
                preVal = (ulong)GDSKit.vip.GetInstance(i).need_recharge_gold;
            }
            else
            {
                break;
            }
        }
        return curExp;
    }

    public GDSKit.vip GetGds(ulong curExp)
    {
        int lvl = VIPLevel(curExp);
        if (lvl == 0)
        {
            return VipZeroGdsInfo;
        }
        return GDSKit.vip.GetInstance(lvl);
    }

    public GDSKit.vip GetGds(int vipLevel)
    {
        if (vipLevel == 0)
        {
            return VipZeroGdsInfo;
        }
        return GDSKit.vip.GetInstance(vipLevel);
    }
}
