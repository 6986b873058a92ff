/*
 * Converts reward definitions into DropItemVO display entries. The array overloads copy type, name
 * and quantity from seven-day login, first-recharge and player-level reward rows into a Reward,
 * then pass each one through GetDropItemInfo. That method picks icon, quality, count and style by
 * item type, sending resource types to GetResourceDropItem. Unhandled types yield null, so the
 * returned arrays and lists can hold null entries. The last three helpers build standalone entries
 * for player exp, general exp and glory.
 */
using System.Collections.Generic;
using proto_structs;

public static class RewardParse {
    /// <summary>
    /// Localization keys for three general-related reward types.
    /// </summary>
    public static Dictionary<ItemType, string> rewardName = new Dictionary<ItemType, string>() {
        {ItemType.ITEM_GENERAL_EXP, "common.general_exp"},
        {ItemType.ITEM_GENERAL_GROWTH_POINT, "common.general_enhance_value"}, 
        {ItemType.ITEM_GENERAL_EXPLOIT, "common.honor"},
    };

    public static DropItemVO[] GetDropItems(GDSKit.sevendays_login.composed_sevendayslogin_reward_content[] rewards, DropItemVO.DropStyle dropStyle) {
        DropItemVO[] retItemInfo = new DropItemVO[rewards.Length];
        for (int i = 0; i < rewards.Length; i++) {
            Reward rewardInfo = new Reward();
            rewardInfo.type = (proto_structs.ItemType)rewards[i].reward_type;
            rewardInfo.name = rewards[i].reward_name;
            rewardInfo.num = (uint)rewards[i].item_quantity;
            retItemInfo[i] = GetDropItemInfo(rewardInfo, dropStyle);
        }
        return retItemInfo;
    }

    /// <summary>
    /// First-recharge rewards always use the CountBelowIcon style.
    /// </summary>
    public static DropItemVO[] GetDropItems(GDSKit.first_recharge.composed_first_recharge_reward_content[] rewards) {
        DropItemVO[] retItemInfo = new DropItemVO[rewards.Length];
        for (int i = 0; i < rewards.Length; i++) {
            Reward rewardInfo = new Reward();
            rewardInfo.type = (proto_structs.ItemType)rewards[i].reward_type;
            rewardInfo.name = rewards[i].reward_name;
            rewardInfo.num = (uint)rewards[i].item_quantity;
            retItemInfo[i] = GetDropItemInfo(rewardInfo, DropItemVO.DropStyle.CountBelowIcon);
        }
        return retItemInfo;
    }

    /// <summary>
    /// Keeps one output per input, nulls for unhandled types included, so indexes match the input
    /// list.
    /// </summary>
    public static List<DropItemVO> GetDropItemInfo(List<Reward> rewardInfoList, DropItemVO.DropStyle dropStyle = DropItemVO.DropStyle.CountBelowIcon) {
        List<DropItemVO> retItemInfo = new List<DropItemVO>();
        for (int i = 0; i < rewardInfoList.Count; i++) {
            DropItemVO tempInfo = GetDropItemInfo(rewardInfoList[i], dropStyle);
            retItemInfo.Add(tempInfo);
        }

        return retItemInfo;
    }

    public static DropItemVO[] GetDropItems(GDSKit.player_level.composed_level_reward[] rewards, DropItemVO.DropStyle dropStyle) {
        DropItemVO[] retItemInfo = new DropItemVO[rewards.Length];
        for (int i = 0; i < rewards.Length; i++) {
            Reward rewardInfo = new Reward();
            rewardInfo.type = (proto_structs.ItemType)rewards[i].type;
            rewardInfo.name = rewards[i].name;
            rewardInfo.num = (uint)rewards[i].number;
            retItemInfo[i] = GetDropItemInfo(rewardInfo, dropStyle);
        }
        return retItemInfo;
    }
    
    public static DropItemVO GetDropItemInfo(Reward rewardInfo, DropItemVO.DropStyle dropStyle) {

        DropItemVO tempInfo = null;
        switch (rewardInfo.type) {
            case ItemType.ITEM_NORMAL: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.ITEM);
                    GDSKit.item itemGds = GDSKit.item.GetInstance(rewardInfo.name);
                    tempInfo.mItemInfo.itemName = itemGds.item_name;
                    tempInfo.mItemInfo.iconName = itemGds.item_icon;
                    tempInfo.quality = itemGds.item_quality;
                    tempInfo.count = (int)rewardInfo.num;
                    tempInfo.style = dropStyle;
                }
                break;
            // A general reward always has count 1, and its quality comes from the general data
            // looked up by name.
            case ItemType.ITEM_GENERAL: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.GENERAL);
                    tempInfo.mGeneralInfo.name = rewardInfo.name;
                    tempInfo.count = 1;
                    tempInfo.quality = App.ProxyMgr.GeneralProxy.GeneralFinalInfos[rewardInfo.name].quality;
                    tempInfo.style = dropStyle;
                }
                break;
            // The fragment row names its general, and the general row supplies display name and
            // quality; the owned fragment count is looked up by that name.
            case ItemType.ITEM_GENERAL_FRAGMENTS: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                    GDSKit.general_fragment_state frgState = GDSKit.general_fragment_state.GetInstance(rewardInfo.name);
                    GDSKit.general_stats mGeneral = GDSKit.general_stats.GetInstance(frgState.fragment_matching_general);
                    tempInfo.mGeneralInfo.name = mGeneral.general_name;
                    tempInfo.quality = mGeneral.general_quality;
                    tempInfo.count = (int)rewardInfo.num;
                    tempInfo.ownCount = App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumberByGeneralName(mGeneral.general_name);
                    tempInfo.style = dropStyle;
                }
                break;
            case ItemType.ITEM_FOOD:
            case ItemType.ITEM_WOOD:
            case ItemType.ITEM_SILVER:
            case ItemType.ITEM_GOLD: {
                    tempInfo = GetResourceDropItem(rewardInfo.type, (int)rewardInfo.num, dropStyle);
                }
                break;           
            case ItemType.ITEM_GENERAL_EXP: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.GENERAL_EXP);
                    tempInfo.mItemInfo.iconName = "general_exp";
                    tempInfo.style = dropStyle;
                    tempInfo.count = (int)rewardInfo.num;
                }
                break;
            case ItemType.ITEM_GENERAL_EXPLOIT: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.GENERAL_EXPLOIT);
                    tempInfo.mItemInfo.iconName = "general_exploit";
                    tempInfo.style = dropStyle;
                    tempInfo.count = (int)rewardInfo.num;
                }
                break;
            case ItemType.ITEM_GENERAL_GROWTH_POINT: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.GENERAL_SOUL);
                    tempInfo.mItemInfo.iconName = "general_soul";
                    tempInfo.style = dropStyle;
                    tempInfo.count = (int)rewardInfo.num;
                }
                break;
            // VIP exp reuses the general exp icon and, unlike the other cases, does not set style.
            case ItemType.ITEM_VIP_EXP: {
                tempInfo = new DropItemVO(DropItemVO.DropType.VIP_EXP);
                tempInfo.mItemInfo.iconName = "general_exp";
                tempInfo.count = (int)rewardInfo.num;
                break;
            }
            default:
                break;
        }
        // itemType is stamped only on entries that were built; unhandled types return null.
        if (tempInfo != null) {
            tempInfo.itemType = rewardInfo.type;
        }
        return tempInfo;
    }

    /// <summary>
    /// Handles food, wood, silver and gold only, returning null for any other type; itemType is
    /// left for the caller to set.
    /// </summary>
    public static DropItemVO GetResourceDropItem(ItemType type, int count, DropItemVO.DropStyle dropStyle) {
        DropItemVO tempInfo = null;
        switch (type) {
            case ItemType.ITEM_FOOD: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                    tempInfo.count = count;
                    tempInfo.mItemInfo.iconName = "item_less_food";
                    tempInfo.style = dropStyle;
                }
                break;
            case ItemType.ITEM_WOOD: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                    tempInfo.count = count;
                    tempInfo.mItemInfo.iconName = "item_less_wood";
                    tempInfo.style = dropStyle;
                }
                break;
            case ItemType.ITEM_SILVER: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                    tempInfo.count = count;
                    tempInfo.mItemInfo.iconName = "item_less_silver";
                    tempInfo.style = dropStyle;
                }
                break;
            case ItemType.ITEM_GOLD: {
                    tempInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                    tempInfo.mItemInfo.iconName = "item_gold";
                    tempInfo.count = count;
                    tempInfo.style = dropStyle;
                }
                break;
            default:
                break;
        }
        return tempInfo;
    }

    /// <summary>
    /// These three helpers build RESOURCE entries and leave itemType unset; GetGlory uses the
    /// exploit icon but not the GENERAL_EXPLOIT type that GetDropItemInfo assigns.
    /// </summary>
    public static DropItemVO GetPlayerExp(uint exp, DropItemVO.DropStyle dropStyle) {
        DropItemVO tempInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
        tempInfo.mItemInfo.iconName = "item_exp_player";
        tempInfo.count = (int)exp;
        tempInfo.style = dropStyle;
        return tempInfo;
    }
    public static DropItemVO GetGeneralExp(uint exp, DropItemVO.DropStyle dropStyle) {
        DropItemVO tempInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
        tempInfo.mItemInfo.iconName = "item_exp_general";
        tempInfo.count = (int)exp;
        tempInfo.style = dropStyle;
        return tempInfo;
    }
    public static DropItemVO GetGlory(uint glory_val,DropItemVO.DropStyle dropStyle) {
        DropItemVO itemInfo = new DropItemVO(DropItemVO.DropType.RESOURCE);
        itemInfo.mItemInfo.iconName = "general_exploit";
        itemInfo.count = (int)glory_val;
        itemInfo.style = dropStyle;
        return itemInfo;
    }
}
