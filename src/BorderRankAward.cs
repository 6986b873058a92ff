/*
 * Describes one reward tier: an inclusive rank range plus its reward config row gds. GetDropVos
 * turns the configured rewards into display drop items and caches them once built. GetRankName
 * formats the range as a localized label.
 */
using System.Collections.Generic;
using UnityEngine;
using common;

public class BorderRankAward
{
    public int startRankIndex;
    public int endRandkIndex;
    public GDSKit.border_fortress_reward gds;
    /// <summary>
    /// Stays null while gds is null, so a gds set later still gets its list built.
    /// </summary>
    List<DropItemVO> _awardList = null;

    public List<DropItemVO> GetDropVos()
    {
        // Without config, an empty list is returned and nothing is cached.
        if (gds == null)
        {
            return new List<DropItemVO>();
        }
        // Once built, the same instance is returned on every call. Later changes to gds are not
        // reflected, and callers that change the list change the cache.
        if (_awardList != null)
        {
            return _awardList;
        }
        List<DropItemVO> awardList = new List<DropItemVO>();
        // Each reward's numeric type selects a drop kind: 1 item, 2 general, 3 general fragment, 4
        // to 7 resources, 9 general soul, 10 exploit. Type 8 and unknown types add nothing.
        // Rewards whose config lookup fails are skipped, so the result can be shorter than
        // rewards.
        for (int i = 0; i < gds.rewards.Length; ++i)
        {
            GDSKit.border_fortress_reward.composed_rewards rewards = gds.rewards[i];
            int type = rewards.type;
            if (type == 1)
            {
                DropItemVO dropItemVo = new DropItemVO(DropItemVO.DropType.ITEM);
                dropItemVo.isShowCount = true;
                dropItemVo.isShowName = false;
                GDSKit.item currentItem = GDSKit.item.GetInstance(rewards.id);
                if (currentItem == null)
                {
                    continue;
                }
                dropItemVo.mItemInfo.itemName = currentItem.item_name;
                dropItemVo.mItemInfo.iconName = currentItem.item_icon;
                dropItemVo.quality = currentItem.item_quality;
                dropItemVo.count = rewards.number;
                dropItemVo.style = DropItemVO.DropStyle.CountBelowIcon;
                awardList.Add(dropItemVo);
            }
            else if (type == 2)
            {
                DropItemVO generalDrop = new DropItemVO(DropItemVO.DropType.GENERAL);
                GDSKit.general_stats curGeneral = App.GDSMgr.Getgeneral_stats(rewards.id);
                if (curGeneral == null) continue;
                generalDrop.isShowCount = true;
                generalDrop.count = rewards.number;
                generalDrop.style = DropItemVO.DropStyle.CountBelowIcon;
                generalDrop.mGeneralInfo.name = curGeneral.general_name;
                generalDrop.isShowName = false;
                generalDrop.quality = curGeneral.general_quality;
                awardList.Add(generalDrop);
            }
            else if (type == 3)
            {
                // A fragment needs two lookups, the fragment row and then its matching general,
                // whose name and quality are displayed.
                GDSKit.general_fragment_state curFragment = App.GDSMgr.Getgeneral_fragment_state(rewards.id);
                if (curFragment == null) continue;
                GDSKit.general_stats curGeneral = App.GDSMgr.Getgeneral_stats(curFragment.fragment_matching_general);
                if (curGeneral == null) continue;
                DropItemVO fragmentDropItemVo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                fragmentDropItemVo.isShowName = true;
                fragmentDropItemVo.isShowName = false;
                fragmentDropItemVo.count = rewards.number;
                fragmentDropItemVo.quality = curGeneral.general_quality;
                fragmentDropItemVo.mGeneralInfo.name = curGeneral.general_name;
                fragmentDropItemVo.style = DropItemVO.DropStyle.CountBelowIcon;
                // The drop also carries how many of that general's fragments the player currently
                // holds.
                fragmentDropItemVo.ownCount = App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumberByGeneralName(curGeneral.general_name);
                awardList.Add(fragmentDropItemVo);
            }
            else if (type == 4 || type == 5 || type == 6 || type == 7)
            {
                DropItemVO dropItemVo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                dropItemVo.count = (int)rewards.number;
                dropItemVo.style = DropItemVO.DropStyle.CountBesidesIcon;
                dropItemVo.isShowCount = true;
                dropItemVo.isShowName = false;
                // Types 4 to 7 differ only in icon. Unlike the other kinds, their count is shown
                // beside the icon.
                if (type == 4)
                {
                    dropItemVo.mItemInfo.iconName = "item_less_food";
                }
                else if (type == 5)
                {
                    dropItemVo.mItemInfo.iconName = "item_less_wood";
                }
                else if (type == 6)
                {
                    dropItemVo.mItemInfo.iconName = "item_less_silver";
                }
                else if (type == 7)
                {
                    dropItemVo.mItemInfo.iconName = "item_gold";
                }
                awardList.Add(dropItemVo);
            }
            else if (type == 8)
            {
                // 暂时不显示军令
            }
            else if (type == 9)
            {
                DropItemVO dropItemVo = new DropItemVO(DropItemVO.DropType.GENERAL_SOUL);
                dropItemVo.mItemInfo.iconName = "general_soul";
                dropItemVo.count = (int)rewards.number;
                dropItemVo.isShowCount = true;
                dropItemVo.isShowName = false;
                dropItemVo.style = DropItemVO.DropStyle.CountBelowIcon;
                awardList.Add(dropItemVo);
            }
            else if( type == 10 )
            {
                // Type 10 is built as a resource drop but shows its count below the icon.
                DropItemVO dropItemVo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                dropItemVo.count = (int)rewards.number;
                dropItemVo.style = DropItemVO.DropStyle.CountBelowIcon;
                dropItemVo.isShowCount = true;
                dropItemVo.isShowName = false;
                dropItemVo.mItemInfo.iconName = "general_exploit";
                awardList.Add(dropItemVo);
            }
        }
        _awardList = awardList;
        return awardList;
    }

    public string GetRankName()
    {
        // With no config the label is empty, even if the rank bounds are set.
        if (gds == null)
        {
            return string.Empty;
        }
        // With start 3 and end 3 this gives the localized order text plus " 3". With start 4 and
        // end 10 the next line gives it plus " 4-10".
        if (startRankIndex == endRandkIndex)
        {
            return DI18n.T("common.order") + " " + startRankIndex.ToString();
        }
        return DI18n.T("common.order") + " " + startRankIndex.ToString() + "-" + endRandkIndex.ToString();
    }
}
