/*
 * Drives the camp war dialog. On open it collects the stronghold coordinates of the player's camp
 * fortresses, wires the view callbacks and requests war and score data. Replies arrive as events:
 * war info always updates the battle view, while score and claim replies reach the score view only
 * on the score tab but are cached for the award flag. Heartbeats feed the battle view on the war
 * tab and add up real elapsed time, re-requesting both data sets about every five seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GDSKit;
using proto_structs;

public class CampWarDialogMediator : Mediator<CampWarDialog>
{
    /// <summary>
    /// Set to War on every open; it changes only through the two toggle callbacks.
    /// </summary>
    private TabState _currTab;
    private enum TabState
    {
        War,
        Score,
    }
    /// <summary>
    /// Seconds of accumulated real time between automatic refreshes of war and score data.
    /// </summary>
    const float maxReqTime = 5f;

    List<string> myCampFortress;
    /// <summary>
    /// Maps a tile id to its map coordinate so a click can move the map there; fortressCoordList
    /// holds the same coordinates in scan order for building requests.
    /// </summary>
    private Dictionary<string, Coord> fortressCoords = new Dictionary<string, Coord>();
    private List<Coord> fortressCoordList = new List<Coord>();
    RpFrontierFortressScoreInfo fortressScoreInfoData;
    RpClaimFrontierFortressReward claimAwardInfo;
    /// <summary>
    /// deltaDuration is the real time accumulated since the last refresh, and starTimeSp is the
    /// RealTime stamp of the previous heartbeat.
    /// </summary>
    float deltaDuration = 0;
    float starTimeSp = 0;
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.HeartBeat, OnHeartBeat);
        AddListener(EventId.FortressScoreInfoRecv, OnRecvScoreInfo);
        AddListener(EventId.FortressWarInfoRecv, OnRecvWarInfo);
        AddListener(EventId.FortressAwardInfoRecv, OnRecvClaimAwardInfo);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // The open parameter must be a boxed bool, or this cast throws.
        bool needClearRecord = (bool)param;

        View.InitBase();
        _currTab = TabState.War;
        // Resetting the stamp makes the first heartbeat measure only the time since opening.
        starTimeSp = RealTime.time;
        myCampFortress = App.ProxyMgr.BorderFortressProxy.GetMyCampFortressTileIds();

        View.tglScoreHandle = OnTglScore;
        View.tglWarHandle = OnTglwar;
        View.scoreInfoView.claimAwardHandler = ClaimAwardHandler;
        // Assigned before battleView.InitBase, because InitBase copies the handler into the
        // fortress panels.
        View.battleView.clickCoordHandler = OnClickCoord;
        View.battleView.InitBase(myCampFortress);
        // The war tab's hint flag never shows; the score flag shows while an unclaimed reward is
        // reachable.
        View.warFlag.hdlActive = () =>
        {
            return false;
        };
        View.scoreFlag.hdlActive = () =>
        {
            return CheckHasAward();
        };
        RefreshTitle();
        // Keeps only stronghold points whose rule tile id is in the player's camp fortress list.
        Coord[] coords = App.ProxyMgr.MapProxy.GetStrongholdPts();
        for (int i = 0; i < coords.Length; i++)
        {
            var tile = App.ProxyMgr.MapProxy.GetTile(coords[i]);
            if (tile.type == MapTileType.Stronghold)
            {
                var rule = tile.GetStrongholdGDS();
                if (myCampFortress.Contains(rule.tile_id))
                {
                    fortressCoords.Add(rule.tile_id, coords[i]);
                    fortressCoordList.Add(coords[i]);
                }
            }
        }

        if (needClearRecord)
        {
            App.ProxyMgr.BorderFortressProxy.SetUIOpenRecord(true);
            App.ProxyMgr.BorderFortressProxy.OnOPenedUI();
        }

        ReqWarInfo();
        ReqScoreInfo();
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    private void OnRecvWarInfo(object param)
    {
        var info = (RpFrontierFortressWarfareInfo)param;
        View.battleView.SetData(info);
    }

    private void OnRecvScoreInfo(object param)
    {
        var info = (RpFrontierFortressScoreInfo)param;
        fortressScoreInfoData = info;
        // Cached on either tab so CheckHasAward always uses the latest score.
        if (_currTab == TabState.Score)
        {
            View.scoreInfoView.SetDetailInfo(info);
        }
    }

    private void OnHeartBeat(object param)
    {
        if (_currTab == TabState.War)
        {
            View.battleView.OnHeartBeat(param);
        }
        else if (_currTab == TabState.Score)
        {

        }
        HandlerUpdateData();
    }

    private void OnRecvClaimAwardInfo(object param)
    {
        var info = (RpClaimFrontierFortressReward)param;
        claimAwardInfo = info;
        if (_currTab == TabState.Score)
        {
            View.scoreInfoView.OnRecvClaimAwardInfo(info);
        }
    }

    private void HandlerUpdateData()
    {
        // Example: with heartbeats one second apart, deltaDuration reaches 5 after five beats. The
        // next beat requests both data sets, subtracts 5 and keeps any remainder, then adds the
        // new interval. Because the check comes before the add, a refresh fires one beat after the
        // threshold is crossed.
        if (deltaDuration >= maxReqTime)
        {
            ReqWarInfo();
            ReqScoreInfo();
            deltaDuration = deltaDuration - maxReqTime;
        }
        deltaDuration += (RealTime.time - starTimeSp);
        starTimeSp = RealTime.time;
    }

    private void ReqWarInfo()
    {
        List<uint> blocks = new List<uint>();
        for (int i = 0; i < fortressCoordList.Count; i++)
        {
            // Each fortress coordinate becomes its map block id, so the request carries one block
            // per collected fortress.
            uint block = MapBlockData.TileCoord2BlockId(fortressCoordList[i].x, fortressCoordList[i].y);
            blocks.Add(block);
        }
        App.ProxyMgr.BorderFortressProxy.ReqWarInfo(blocks);
    }

    private void ReqScoreInfo()
    {
        App.ProxyMgr.BorderFortressProxy.ReqSelfScoreInfo();
    }

    private void RefreshTitle()
    {
        if (_currTab == TabState.Score)
        {
            View.lbTitle.text = DI18n.T("border_fortress.quest.title");
        }
        else if (_currTab == TabState.War)
        {
            View.lbTitle.text = DI18n.T("border_fortress.warfare.title");
        }
    }
    void OnTglwar()
    {
        _currTab = TabState.War;
        RefreshTitle();
        ReqWarInfo();
        // Zeroing the accumulator after the manual request delays the next automatic refresh by a
        // full interval.
        deltaDuration = 0;
    }

    void OnTglScore()
    {
        _currTab = TabState.Score;
        RefreshTitle();
        ReqScoreInfo();
        deltaDuration = 0;
    }

    private void OnClickCoord(string tile_id)
    {
        // Unknown tile ids do nothing. For a known one, the dialog closes without its close
        // callback, the main chrome is restored, and the map moves to the fortress.
        if (fortressCoords.ContainsKey(tile_id))
        {
            var c = fortressCoords[tile_id];
            GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
            request.dialogId = GUIDialogId.CampWar;
            request.ignoreCloseCallback = true;
            App.GUIMgr.CloseDialog(request);
            App.GUIMgr.MainChrome.ResumeFromHide();

            App.ProxyMgr.MapProxy.MoveTo(c);
        }
    }

    private void ClaimAwardHandler(string award_id)
    {
        App.ProxyMgr.BorderFortressProxy.ReqClaimAward(award_id);
    }
    

    /// <summary>
    /// True when the cached score reaches a non-rank reward not listed in the latest claim reply.
    /// Example: score 300 and a reward needing 250 that is unclaimed gives true. It stays false
    /// until the first score reply arrives.
    /// </summary>
    private bool CheckHasAward()
    {
        if (fortressScoreInfoData == null)
        {
            return false;
        }
        int score = (int)fortressScoreInfoData.score;
        List<string> claimArr = new List<string>();
        if (claimAwardInfo != null)
            claimArr.AddRange(claimAwardInfo.rewardIds);
        // The non-rank reward rows are looked up once and cached in rewardDatas for later checks.
        if (rewardDatas == null)
        {
            rewardDatas = border_fortress_reward.Find(g =>
            {
                if (g.is_rank_reward == 0)
                    return true;
                return false;
            });
        }
        for (int i = 0; i < rewardDatas.Count; i++)
        {
            var data = rewardDatas[i];
            if (score >= data.score_needed&&!claimArr.Contains(data.reward_id))
            {
                return true;
            }
        }
        return false;
    }

    List<border_fortress_reward> rewardDatas;
}
