/*
 * Gathers upgrade-hint state from the game's data proxies into static queries that a UI can poll.
 * HasUpgradeHint answers whether any hint source is active and stops at the first true one, while
 * GetUpgradeHintCount counts how many sources are active. The remaining methods pass a single
 * question straight through to one proxy.
 */
using UnityEngine;

public class UpgradeHintFunc
{
    public static bool HasUpgradeHint()
    {
        // The trailing false does not change the result, so each added condition goes before it.
        return GetCompletedQuestsCount() > 0 ||
               HasUpgradableGeneral() ||
               HasAllianceUpgradableFlag() ||
               HasUpgradableResearch() ||
               false;
    }

    /// <summary>
    /// Adds one per active hint category rather than per item, so the result ranges from 0 to 5.
    /// For example, three completed quests plus one upgradable general gives 2.
    /// </summary>
    public static int GetUpgradeHintCount()
    {
        int count = 0;
        if (GetCompletedQuestsCount() > 0)
        {
            count++;
        }
        if (HasUpgradableGeneral())
        {
            count++;
        }
        if (HasAllianceUpgradableFlag())
        {
            count++;
        }
        if (HasUpgradableResearch())
        {
            count++;
        }
        if (App.ProxyMgr.IllustrationProxy.IsHaveNewBonusCollection())
        {
            count++;
        }
        return count;
    }

    ///////////// quest       /////////////
    public static int GetCompletedQuestsCount()
    {
        return App.ProxyMgr.QuestProxy.GetCompletedQuestsCount();
    }

    public static int GetCompletedQuestsCountByType(Quest.QuestType type)
    {
        return App.ProxyMgr.QuestProxy.GetCompletedQuestsCountByType(type);
    }

    ///////////// general      /////////////
    public static bool HasUpgradableGeneral()
    {
        return App.ProxyMgr.GeneralProxy.HasAnyGeneralUpgradable();
    }

    public static bool IsGeneralUpgradable(string generalId)
    {
        return App.ProxyMgr.GeneralProxy.IsGeneralUpgradable(generalId);
    }

    public static bool CanGeneralLevelUp(string generalId)
    {
        return App.ProxyMgr.GeneralProxy.CanGeneralLevelUp(generalId);
    }

    public static bool CanGeneralEnhanceOrEnvolve(string generalId)
    {
        return App.ProxyMgr.GeneralProxy.CanGeneralEnhanceOrEnvolve(generalId);
    }

    public static bool CanGenralSkillLevelUp(string generalId)
    {
        return App.ProxyMgr.GeneralProxy.CanGeneralSkillLevelUp(generalId);
    }

    ///////////// fragment      /////////////
    public static bool HasComposableGeneralFragments()
    {
        return App.ProxyMgr.GeneralFragmentProxy.HasComposableFragment();
    }

    public static bool IsFragmentComposable(string fragmentName)
    {
        return App.ProxyMgr.GeneralFragmentProxy.IsFragmentComposable(fragmentName);
    }

    ///////////// gacha         /////////////
    public static bool HasFreeGacha()
    {
        return false;
    }

    ///////////// upgrade       /////////////
    public static bool HasUpgradableResearch()
    {
        return App.ProxyMgr.ResearchProxy.IsUpgradable(string.Empty, string.Empty);
    }

    ///////////// alliance      /////////////
    public static bool HasAllianceUpgradableFlag()
    {
        // Only a player in an alliance can get this hint; then either pending applications or a
        // raid count other than zero is enough.
        return App.ProxyMgr.AllianceProxy.HasAlliance() &&
               (App.ProxyMgr.AllianceProxy.HasApplications() ||
                App.ProxyMgr.AllianceProxy.raidCount != 0);
    }
}
