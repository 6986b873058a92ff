/*
 * Holds the latest player and alliance ranking responses and derives the current player's own
 * entry from each. GetRankList sends the request, and the answer arrives through one of the two
 * handlers registered in DoInit. Each handler replaces its stored list and posts the same
 * RankListReceived event. MyRank and MyAllianceRankInfo return the list entry when the stored
 * 1-based rank falls within the list, and otherwise build an entry from the player and alliance
 * proxies.
 */
using UnityEngine;
using proto_structs;



public class RankListProxy : Proxy
{
    public const int MaxRankCount = 100;
    public const int MaxSortCount = 2000;

    public const string RankPlayerType = "player";
    public const string RankAllianceType = "alliance";

    public static string[] CampText = new string[]
    {
        "common.camp0",
                "common.camp1",
                "common.camp2",
                "common.camp3",
    };

    public static string[] CampIcon = new string[]
    {
        "logo_nortera1",
                "logo_lannister1",
                "logo_targaryon1",
                "logo_baratheon1",
                string.Empty
    };

    /// <summary>
    /// Start as empty instances, so the getters below find an empty list rather than null before
    /// any response arrives.
    /// </summary>
    private RpPlayerRankList mPlayerRankList = new RpPlayerRankList();
    private RpAllianceRankList mAllianceRankList = new RpAllianceRankList();
    
    public RpPlayerRankList PlayerRankList
    {
        get { return this.mPlayerRankList; }
    }

    public RpAllianceRankList AllianceRankList
    {
        get { return this.mAllianceRankList; }
    }

    public AllianceRankInfo MyAllianceRankInfo
    {
        get
        {
            // Returns null whenever the list is missing or empty, even if a rank value is present.
            if (mAllianceRankList == null || mAllianceRankList.rankList.Count == 0)
            {
                return null;
            }

            // rank is 1-based: rank 3 in a 100-entry list returns rankList[2]. A rank of 0, or one
            // beyond the list, falls through to a built entry.
            if (mAllianceRankList.rank > 0 && mAllianceRankList.rank <= mAllianceRankList.rankList.Count)
            {
                return mAllianceRankList.rankList[mAllianceRankList.rank - 1];

            }

            // An entry built outside the list uses the player's own alliance, with its power
            // written as text into info; with no alliance the result is null.
            AllianceRankInfo info = new AllianceRankInfo();
            if (App.ProxyMgr.AllianceProxy.HasAlliance())
            {
                AllianceInfo allianceInfo = App.ProxyMgr.AllianceProxy.allianceInfo;

                info.rank = mAllianceRankList.rank;
                info.camp = (int)App.ProxyMgr.PlayerProxy.player.campType;
                info.name = allianceInfo.name;
                info.tag = allianceInfo.tag;
                info.info = allianceInfo.power.ToString();
                info.flag = allianceInfo.flag;

            }
            else
            {
                return null;
            }
            return info;
        }
    }

    public RpPlayerRankInfo MyRank
    {
        get
        {
            if (mPlayerRankList == null || mPlayerRankList.rankList.Count == 0)
            {
                return null;
            }

            // Same 1-based lookup as the alliance case: rank 1 returns rankList[0].
            if (mPlayerRankList.rank > 0 && mPlayerRankList.rank <= mPlayerRankList.rankList.Count)
            {
                return mPlayerRankList.rankList[mPlayerRankList.rank - 1];
            
            }

            //rank is not in top100
            RpPlayerRankInfo info = new RpPlayerRankInfo();
            // The rank number and info text come from the response itself; the remaining fields
            // come from the player and alliance proxies.
            info.rank = mPlayerRankList.rank;
            info.camp = (int)App.ProxyMgr.PlayerProxy.player.campType;
            info.name = App.ProxyMgr.PlayerProxy.player.name;
            info.info = mPlayerRankList.info;
            // The alliance fields are read from AllianceProxy.allianceInfo directly, without the
            // HasAlliance check used in MyAllianceRankInfo.
            info.allianceName = App.ProxyMgr.AllianceProxy.allianceInfo.name;
            info.allianceTag = App.ProxyMgr.AllianceProxy.allianceInfo.tag;
            info.allianceFlag = App.ProxyMgr.AllianceProxy.allianceInfo.flag;

            return info;

        }
    }

    public override void DoInit()
    {
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }


    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(common.ResponseId.RANK_LIST, OnRpPlayerRankList);
        App.SocketMgr.AddListener(common.ResponseId.ALLIANCE_RANK_LIST, OnRpAllianceRankList);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(common.ResponseId.RANK_LIST, OnRpPlayerRankList);
        App.SocketMgr.RmListener(common.ResponseId.ALLIANCE_RANK_LIST, OnRpAllianceRankList);
    }

    /// <summary>
    /// Sends type, subtype, filter and the player's id, with filter defaulting to "all"; the result
    /// arrives later through the handler for its response id.
    /// </summary>
    public void GetRankList(string type, string subtype, string filter = "all")
    {
        RqRankList vo = RequestVO.Create<RqRankList>();
        vo.typ = type;
        vo.subtyp = subtype;
        vo.playerId = App.ProxyMgr.PlayerProxy.player.id;
        vo.filter = filter;

        App.SocketMgr.SendProto(common.RequestId.H_GET_RANK_LIST, vo.rqData.seqNum, vo, true);
    }


    /***************** Event Callbacks ********************/


    void OnRpPlayerRankList(System.Object vo)
    {
        mPlayerRankList = vo as RpPlayerRankList;
        // Both handlers post the same event id, so listeners cannot tell from the event alone
        // which list changed.
        App.EventMgr.Post(EventId.RankListReceived, null);
    }

    void OnRpAllianceRankList(System.Object vo)
    {
        mAllianceRankList = vo as RpAllianceRankList;
        App.EventMgr.Post(EventId.RankListReceived, null);
    }


    /************ Utils ************/

    public string GetAllianceText(string tag, string name)
    {
        // A null or empty tag gives "--" and ignores the name; tag "ABC" with name "Lions" gives
        // "[ABC]Lions".
        if (string.IsNullOrEmpty(tag))
        {
            return "--";
        }
        return "[" + tag + "]" + name;

    }

  
}
