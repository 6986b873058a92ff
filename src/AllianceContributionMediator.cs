/*
 * Runs the alliance donation window. It shows the player's food, wood and silver, the count of the
 * donation item, the player's donation points and a donation ranking for the chosen period. On
 * show, points are fetched first and the ranking only in the points callback. A donation clears
 * the input, rereads resources, blanks the ranking and restarts that chain. Switching the period
 * refetches only the ranking.
 */
using System.Collections.Generic;
using GDSKit;
using UnityEngine;

public static class ContributionHardcoded
{
    /// <summary>
    /// Only 1000 and 1000000 map to "K" and "M"; any other value gives an empty suffix.
    /// </summary>
    public static string PoorNamedSuffix(int measurement)
    {
        if (measurement == 1000)
        {
            return "K";
        }

        if (measurement == 1000000)
        {
            return "M";
        }

        return string.Empty;
    }

    public static alliance_contribute FoodGDS()
    {
        return alliance_contribute.GetInstance(1);
    }

    public static alliance_contribute WoodGDS()
    {
        return alliance_contribute.GetInstance(2);
    }

    public static alliance_contribute SilverGDS()
    {
        return alliance_contribute.GetInstance(3);
    }

    public static alliance_contribute ItemGDS()
    {
        return alliance_contribute.GetInstance(4);
    }

    /// <summary>
    /// A fixed cap of 10000000.
    /// </summary>
    public static ulong MaxDonateResourceNumber()
    {
        return 10000000;
    }
}

public class AllianceContributionMediator : ShowHideMediator<AllianceContributionView>
{
    public class ResourceVO
    {
        public ulong curFood;
        public ulong curWood;
        public ulong curSilver;

        public int curWhateverItemNumber;
    }
    public class RankVO
    {
        public List<proto_structs.AllianceDonateScore> scoreInfos = new List<proto_structs.AllianceDonateScore>();
        public ulong myScore = 0;
        /// <summary>
        /// -1 means the local player is not in the list; ranks found start at 1.
        /// </summary>
        public int myRank = -1;
    }

    /// <summary>
    /// The period the ranking shows; it is reset to today on each show.
    /// </summary>
    proto_structs.DonateListType listType;

    public override void OnHide()
    {
        base.OnHide();
        View.Reset();
    }

    public override void OnShow()
    {
        base.OnShow();
        View.Reset();

        View.SetResourceData(CreateResourceVO());
        listType = proto_structs.DonateListType.DONATE_TODAY;
        StartRefreshSuger();
    }

    public override void OnOpen(object param)
    {
        View.donateHandler = DonateHandler;
        View.jumpToStoreHandler = JumpToStoreHandler;
        View.switchToggleHandler = SwitchToggleHandler;
        View.InitStatic();

    }

    ResourceVO CreateResourceVO()
    {
        ResourceVO vo = new ResourceVO();
        CityProxy q = App.ProxyMgr.CityProxy;
        vo.curFood = (q.GetResourceULong(CityProxy.ResType.FOOD));
        vo.curWood = (q.GetResourceULong(CityProxy.ResType.WOOD));
        vo.curSilver = (q.GetResourceULong(CityProxy.ResType.SILVER));
        // The item count is looked up by the contribute name stored in config row 4.
        vo.curWhateverItemNumber = App.ProxyMgr.PlayerItemProxy.GetItemCount(ContributionHardcoded.ItemGDS().contribute_content.contribute_name);
        return vo;
    }

    RankVO CreateRankVO(proto_structs.RpAllianceDonateList proto)
    {
        var vo = new RankVO();
        vo.scoreInfos = proto.allianceDonateScoreList;
        foreach (proto_structs.AllianceDonateScore a in vo.scoreInfos)
        {
            if (a.playerId == App.ProxyMgr.PlayerProxy.playerId)
            {
                // IndexOf gives a 0-based position, so the third entry yields myRank 3; if the
                // player appears more than once, the last match wins.
                vo.myRank = vo.scoreInfos.IndexOf(a) + 1;
                vo.myScore = a.donateScore;
            }
        }
        return vo;
    }

    /// <summary>
    /// The ranking request starts only inside the points callback, so ranks are fetched after
    /// points arrive.
    /// </summary>
    void StartRefreshSuger()
    {
        App.ProxyMgr.AllianceProxy.GetDonationPoint(obj =>
        {
            var proto = obj as proto_structs.RpAlliancePlayerDonatePoints;
            Utils.AssertNotNull(proto);
            View.SetDonateData(proto);
            StartRefreshRanks();
        });
    }

    void StartRefreshRanks()
    {
        App.ProxyMgr.AllianceProxy.GetDonationRankList(obj =>
        {
            proto_structs.RpAllianceDonateList proto = obj as proto_structs.RpAllianceDonateList;
            Utils.AssertNotNull(proto);
            View.SetRankData(CreateRankVO(proto));
        }, listType);
    }

    void DonateHandler(List<AllianceProxy.DonateWhat> what)
    {
        App.ProxyMgr.AllianceProxy.AllianceDonate(what, () => 
        {
            View.ResetInput();
            View.SetResourceData(CreateResourceVO());
            // Null blanks the ranking until the refreshed list comes back through
            // StartRefreshSuger.
            View.SetRankData(null);
            StartRefreshSuger();
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.alliance_contribute"));
        });
    }

    void JumpToStoreHandler()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        App.GUIMgr.MainChrome.OpenEventMenu(new object[] { GUIViewId.ItemShopView, ItemFilterType.AllianceShop, false });
    }

    void SwitchToggleHandler(proto_structs.DonateListType type)
    {
        // Choosing the period already shown sends no request.
        if (type == listType)
            return;
        View.SetRankData(null);
        listType = type;
        StartRefreshRanks();
    }

}
