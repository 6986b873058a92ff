/*
 * Caches frontier fortress data sent by the server and answers UI queries about it. DoInit
 * registers network handlers that store detail, log, simple-status, score, warfare and claim
 * responses in per-tile dictionaries or single fields, then post an EventMgr event. The Rq/Req
 * methods only send requests, so callers read the cache once that event arrives. GDSKit tables
 * supply fortress ownership rules, reward thresholds and tunable parameters, read in DoInit or
 * lazily in getters. Reward state combines the server's score and claimed list with thresholds
 * loaded by InitAward, and a per-user PlayerPrefs flag records whether the camp war UI was opened,
 * cleared on a new local day.
 */
using System.Collections.Generic;
using System;
using GDSKit;
using UnityEngine;

public class BorderFortressProxy : Proxy
{
    /// <summary>
    /// Cap on cached log entries per fortress; only the incremental merge in OnRpFortressLogs trims
    /// to this length, and it drops entries from the end of the list.
    /// </summary>
    private const int MAX_LOG_SIZE = 50;
    /// <summary>
    /// Latest detail response per fortress tile id; each FFORTRESS_DETAILS response replaces the
    /// whole entry for its tile.
    /// </summary>
    protected Dictionary<string, proto_structs.RpFrontierFortressDetails> fortressDetailDict = new Dictionary<string, proto_structs.RpFrontierFortressDetails>();
    /// <summary>
    /// Log entries per tile id. Index 0 is treated as the most recent: RqFortressLogs sends its id
    /// as lastId, merges insert at the front and trimming cuts the tail.
    /// </summary>
    protected Dictionary<string, List<proto_structs.FFortressLog>> fortressLogDict = new Dictionary<string, List<proto_structs.FFortressLog>>();
    protected Dictionary<string, long> fortressLogFetchTimestamp = new Dictionary<string, long>();

    /// <summary>
    /// Rule lookup keyed by "campA_campB" in both orders; static, so it is built once by
    /// GetFortressGDS and shared by every instance.
    /// </summary>
    private static Dictionary<string, border_fortress_rule> fortressGDSMap;
    /// <summary>
    /// Result cache for GetMyCampFortressTileIds; stays null until the first call by a non-neutral
    /// player, and no code here clears it.
    /// </summary>
    private List<string> myCampFortress;
    /// <summary>
    /// -1 marks the value as not yet computed by GetTotalAwardScore.
    /// </summary>
    private int totalAwardScore = -1;

    #region New Frontier Active
    private proto_structs.RpFrontierFortressSimpleInfo _simpleInfo;
    private proto_structs.RpFrontierFortressScoreInfo lastScoreInfo;
    /// <summary>
    /// Fortresses from warfare responses, at most one per ffPos, because AddToFortressCache
    /// replaces an entry at the same position.
    /// </summary>
    private List<proto_structs.FrontierFortress> mFrontierFortressCache = new List<proto_structs.FrontierFortress>();
    private proto_structs.RpFrontierFortressWarfareInfo lastWarInfo;
    /// <summary>
    /// Progress reward id mapped to its score_needed, filled once by InitAward.
    /// </summary>
    private Dictionary<string, int> awardNeedDic = new Dictionary<string, int>();
    /// <summary>
    /// Reward ids already claimed; score and claim responses each replace the whole list.
    /// </summary>
    private List<string> claimRecord = new List<string>();
    private int currScore = 0;
    /// <summary>
    /// PlayerPrefs key suffixes; each is prefixed with the user id and "_", so each account on the
    /// device keeps its own values.
    /// </summary>
    private string uiKey = "campWarUIOpen";
    private string uiRecordTimeKey = "campWarUIRecordTime";
    /// <summary>
    /// Set by OnOPenedUI or SetUIStateChange, cleared by InitUIState, read through IsUIStateChange.
    /// </summary>
    private bool isUIStateChange = false;
    #endregion

    public BorderFortressProxy()
    {
    }
    /// <summary>
    /// One result object reused by every SimulateFortressWarProgress call; a caller that keeps it
    /// will see Item1 and Item2 overwritten by the next call.
    /// </summary>
    private static Tupple<long, long> progressRetVal = new Tupple<long, long>();
    /// <summary>
    /// InitAward fills awardNeedDic with Dictionary.Add, so a second DoInit on the same instance,
    /// or duplicate reward ids in the table, throws ArgumentException.
    /// </summary>
    public override void DoInit()
    {
        InitParameters();
        RegisterNetworkHdl();
        InitAward();
    }

    public override void DoDestroy()
    {
        // Removes exactly the handlers added in RegisterNetworkHdl, so a destroyed proxy no longer
        // updates its caches or posts events.
        UnRegisterNetworkHdl();
    }

    private void RegisterNetworkHdl()
    {
        App.SocketMgr.AddListener(common.ResponseId.FFORTRESS_DETAILS, OnRpFortressDetails);
        App.SocketMgr.AddListener(common.ResponseId.FFORTRESS_LOG_LIST, OnRpFortressLogs);
        #region New Frontier Active
        App.SocketMgr.AddListener(common.ResponseId.FFORTRESS_SIMPLE_STATUS, OnRecvFortressSimpStatus);
        App.SocketMgr.AddListener(common.ResponseId.FFORTRESS_SCORE_INFO, OnRecvFrotressScroeInfo);
        App.SocketMgr.AddListener(common.ResponseId.FFORTRESS_WARFARE_INFO, OnRecvFortressWarInfo);
        App.SocketMgr.AddListener(common.ResponseId.FFORTRESS_SCORE_REWARD_INFO, OnRecClaimAwardRlst);
        #endregion
    }

    private void UnRegisterNetworkHdl()
    {
        App.SocketMgr.RmListener(common.ResponseId.FFORTRESS_DETAILS, OnRpFortressDetails);
        App.SocketMgr.RmListener(common.ResponseId.FFORTRESS_LOG_LIST, OnRpFortressLogs);
        #region New Frontier Active
        App.SocketMgr.RmListener(common.ResponseId.FFORTRESS_SIMPLE_STATUS, OnRecvFortressSimpStatus);
        App.SocketMgr.RmListener(common.ResponseId.FFORTRESS_SCORE_INFO, OnRecvFrotressScroeInfo);
        App.SocketMgr.RmListener(common.ResponseId.FFORTRESS_WARFARE_INFO, OnRecvFortressWarInfo);
        App.SocketMgr.RmListener(common.ResponseId.FFORTRESS_SCORE_REWARD_INFO, OnRecClaimAwardRlst);
        #endregion
    }

    /// <summary>
    /// get list of rank award template info from GDS
    /// </summary>
    /// <returns></returns>
    public List<BorderRankAward> GetRankAwards()
    {
        List<BorderRankAward> retval = new List<BorderRankAward>();
        // Rank rewards are rows with is_rank_reward 1; rows with 0 are progress rewards, handled
        // by InitAward and GetTotalAwardScore.
        List<border_fortress_reward> arl = border_fortress_reward.Find(delegate(border_fortress_reward g)
        {
            return g.is_rank_reward == 1;
        });
        for (int i = 0; i < arl.Count; ++i)
        {
            border_fortress_reward gds = arl[i];
            BorderRankAward br = new BorderRankAward();
            br.gds = gds;
            br.startRankIndex = gds.start_rank;
            br.endRandkIndex = gds.end_rank;
            retval.Add(br);
        }

        return retval;
    }

    /// <summary>
    /// Whether there is the border fortress exist
    /// true: activity ok and system switch on , client will send request for pve fortress
    /// false: activity closed or system switch off , client dont request for pve fortress 
    /// </summary>
    public bool IsActivityOpen()
    {
        return false;
    }

    /// <summary>
    /// Player Level low limit to join border fortress
    /// </summary>
    public int GetPlayerLevelLimit()
    {
        // Without the parameter row the limit is level 1; Convert.ToInt32 throws if the stored
        // value is not numeric.
        if (parameter.HasInstance("fortress_level_limit"))
        {
            return Convert.ToInt32(parameter.GetInstance("fortress_level_limit").parameter_value);
        }
        else
        {
         return 1;
        }
    }

    /// <summary>
    /// 根据交战双方camp类型获得边境要塞规则gds
    /// </summary>
    /// <param name="camp1"></param>
    /// <param name="camp2"></param>
    /// <returns></returns>
    public static border_fortress_rule GetFortressGDS(proto_structs.CampType camp1, proto_structs.CampType camp2)
    {
        // Built lazily on first use. Each rule is stored under both orders of its first two
        // belongs_to camps, so camp order does not matter: a rule for [a, b] answers both "a_b"
        // and "b_a". Dictionary.Add throws if two rules cover the same pair.
        if (fortressGDSMap == null)
        {
            fortressGDSMap = new Dictionary<string, border_fortress_rule>();
            border_fortress_rule.Find(delegate(border_fortress_rule gds)
            {
                fortressGDSMap.Add(gds.belongs_to[0] + "_" + gds.belongs_to[1], gds);
                fortressGDSMap.Add(gds.belongs_to[1] + "_" + gds.belongs_to[0], gds);
                // Find's result is ignored; the delegate only visits every row to fill the map.
                return false;
            });
        }

        String key = MapTileVO.Camp2String((int)camp1) + "_" + MapTileVO.Camp2String((int)camp2);
        // The indexer throws KeyNotFoundException when no rule covers this camp pair.
        return fortressGDSMap[key];
    }

    /// <summary>
    /// 获得当前玩家阵营拥有的边境要塞tileid列表
    /// </summary>
    /// <returns></returns>
    public List<String> GetMyCampFortressTileIds()
    {
        // Later calls return the same list instance, so a caller that changes it changes the
        // cache.
        if (myCampFortress != null)
        {
            return myCampFortress;
        }

        proto_structs.CampType myCamp = App.ProxyMgr.PlayerProxy.player.campType;
        // Neutral players get a fresh empty list and nothing is cached, so the table is scanned
        // again on the next call.
        if (myCamp == proto_structs.CampType.CAMP_TYPE_NEUTRAL)
        {
            return new List<string>();
        }

        List<String> tiles = new List<string>();
        border_fortress_rule.Find((border_fortress_rule g) => {
            bool ok = false;
            // Adds the rule's tile once for each belongs_to entry that maps to the player's camp.
            for (int i = 0; i < g.belongs_to.Count; ++i)
            {
                String camp = g.belongs_to[i];
                if (MapTileVO.String2Camp(camp) == myCamp)
                {
                    tiles.Add(g.tile_id);
                    ok = true;
                }
            }

            return ok;
        });

        myCampFortress = tiles;
        return tiles;
    }

    /// <summary>
    /// 是否我方阵营占领
    /// </summary>
    /// <param name="fortressTile"></param>
    /// <returns></returns>
    public static bool IsMyCampFortress(string fortressTile)
    {
        // A null or empty tile, or a tile with no rule row, yields false.
        if (String.IsNullOrEmpty(fortressTile))
        {
            return false;
        }

        if (border_fortress_rule.HasInstance(fortressTile))
        {
            border_fortress_rule gds = border_fortress_rule.GetInstance(fortressTile);
            proto_structs.CampType myCamp = App.ProxyMgr.PlayerProxy.player.campType;
            for (int i = 0; i < gds.belongs_to.Count; ++i)
            {
                String camp = gds.belongs_to[i];
                if (MapTileVO.String2Camp(camp) == myCamp)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 获得要塞战记录列表，（为null则没有请求，有记录则直接返回）
    /// </summary>
    /// <returns></returns>
    public List<proto_structs.FFortressLog> GetFortressLogs(string fortressId)
    {
        List<proto_structs.FFortressLog> logs = null;
        // Null means no log response has arrived for this tile yet; a stored list is returned as
        // the live cached instance.
        fortressLogDict.TryGetValue(fortressId, out logs);
        return logs;
    }

    /// <summary>
    /// cached fortress detail, null if not received yet
    /// </summary>
    /// <returns></returns>
    public proto_structs.RpFrontierFortressDetails GetFortressDetail(string fortressId)
    {
        proto_structs.RpFrontierFortressDetails d = null;
        fortressDetailDict.TryGetValue(fortressId, out d);
        return d;
    }

    /// <summary>
    /// calculate all left fleet of each camp , item1 for attacker , item2 for defender
    /// </summary>
    /// <param name="nowMS"></param>
    /// <returns></returns>
    public Tupple<long, long> SimulateFortressWarProgress(string fortressId, long nowMS)
    {
        // Null means no detail response has been received for this fortress yet.
        if (!fortressDetailDict.ContainsKey(fortressId))
        {
            return null;
        }

        proto_structs.RpFrontierFortressDetails d = fortressDetailDict[fortressId];
        progressRetVal.Item1 = SimulateWarSideTotalPower(d.attacker, nowMS);
        progressRetVal.Item2 = SimulateWarSideTotalPower(d.defender, nowMS);
        return progressRetVal;
    }

    /// <summary>
    /// Sums the power a side still holds at now (ms). Waiting units count full power, units whose
    /// fight has not started count nothing, finished fights count endPower, and fights in progress
    /// are linearly interpolated by ForgeUnitPower.
    /// </summary>
    private long SimulateWarSideTotalPower(proto_structs.FFortressCamp side, long now)
    {
        //the sum of power and endPower is constant
        //one unit entire lost if power is 0
        long leftPower = 0;
        foreach (proto_structs.FFortressUnit unit in side.units)
        {
            if (unit.isWait)
            {
                leftPower += unit.power;
                continue;
            }

            // startAt and endAt are in seconds; scaling by 1000 lets them be compared with the
            // millisecond now.
            long fightStart = unit.startAt * 1000;//in ms
            long fightEnd = unit.endAt * 1000;//in ms
            if (now <= fightStart)
            {
                continue;
            }

            if (now >= fightEnd)
            {
                // A finished fight counts what the unit has left.
                leftPower += unit.endPower;
                continue;
            }
            //fighting , parameter now in ms
            long past = now - fightStart;
            long total = fightEnd - fightStart;
            leftPower += ForgeUnitPower(unit.name, unit.power, unit.endPower, (double)past / total);
        }

        return leftPower;
    }

    //percent 0  return start , percent 1 return end
    private long ForgeUnitPower(string name, long start, long end, double percent)
    {
        Utils.Assert(percent >= 0 && percent <= 1, string.Empty);

        return (long)Math.Floor(end * percent + start * (1 - percent));
    }

    /// <summary>
    /// 请求查询要塞战当前状态， current attacker and defender force , and affcect buff , and cd time
    /// </summary>
    /// <param name="fortressId"></param>
    public void RqFortressDetails(string fortressId, bool showMask, SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fc = null)
    {
        // Only sends; the reply arrives through OnRpFortressDetails, which fills the cache before
        // posting FortressDetailReceived.
        proto_structs.RqFFortressDetails r = RequestVO.Create<proto_structs.RqFFortressDetails>();
        r.tileId = fortressId;
        App.SocketMgr.SendProto(common.RequestId.H_GET_FFORTRESS_DETAILS, r.rqData.seqNum, r, showMask, sc, fc);
    }

    /// <summary>
    /// 请求要塞战记录
    /// </summary>
    public void RqFortressLogs(string fortressId, bool showMask)
    {
        proto_structs.RqFFortressLogList r = RequestVO.Create<proto_structs.RqFFortressLogList>();
        r.tileId = fortressId;
        List<proto_structs.FFortressLog> logs = null;
        // With a non-empty cached list the id at index 0, the newest entry, goes out as lastId;
        // otherwise lastId is empty.
        if (fortressLogDict.TryGetValue(fortressId, out logs) && logs.Count > 0)
        {
            r.lastId = logs[0].id;
        }
        else
        {
            r.lastId = string.Empty;
        }
        
        App.SocketMgr.SendProto(common.RequestId.H_GET_FFORTRESS_LOG_LIST, r.rqData.seqNum, r, showMask, null, null);
    }

    private void SortFortressUnits(List<proto_structs.FFortressUnit> units)
    {
        int firstWaiting = 0;
        for (int i = 0; i < units.Count; ++i)
        {
            if (units[i].isWait)
            {
                firstWaiting = i;
                break;
            }
        }
    }
    private void OnRpFortressDetails(object obj)
    {
        // The payload must be an RpFrontierFortressDetails; the as cast gives null for any other
        // type, and the next line would throw.
        proto_structs.RpFrontierFortressDetails dtl = obj as proto_structs.RpFrontierFortressDetails;
        string result = dtl.tileId;
        SortFortressUnits(dtl.attacker.units);
        SortFortressUnits(dtl.defender.units);
        // Any earlier detail for the same tile is replaced, not merged.
        if (fortressDetailDict.ContainsKey(result))
        {
            fortressDetailDict[result] = dtl;
        }
        else
        {
            fortressDetailDict.Add(result, dtl);
        }
        // Listeners receive only the tile id and read the data back through GetFortressDetail.
        App.EventMgr.Post(EventId.FortressDetailReceived, result);
    }

    private void OnRpFortressLogs(object obj)
    {
        proto_structs.RpFrontierFortressLogList logDtl = obj as proto_structs.RpFrontierFortressLogList;
        string result = logDtl.tileId;
        List<proto_structs.FFortressLog> logs = logDtl.list;
        ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
       
        // The first response for a tile is stored as is. Later responses either merge as a delta
        // (isFull false) or replace the whole list (isFull true).
        if (!fortressLogDict.ContainsKey(result))
        {
            fortressLogDict.Add(result, logs);
        }
        else if (!logDtl.isFull)
        {//处理增量 Log
            List<proto_structs.FFortressLog> oldLog = fortressLogDict[result];
            int deltaCount = logs.Count;
            // Walking the delta from last to first and inserting each entry at index 0 keeps the
            // delta's own order at the front, e.g. delta [n1, n2] over [o1] becomes [n1, n2, o1].
            // Entries whose id is already cached are skipped.
            for (int i = deltaCount - 1; i >= 0; --i)
            {
                proto_structs.FFortressLog log = logs[i];
                bool redundant = false;
                Utils.Foreach(oldLog, (proto_structs.FFortressLog ext) =>
                {
                    if (ext.id.Equals(log.id))
                    {
                        redundant = true;
                    }
                });

                if (!redundant)
                {
                    oldLog.Insert(0, log);
                }
            }

            // Cuts the tail so at most MAX_LOG_SIZE entries remain, e.g. 53 entries lose their
            // last 3; the first-store and full-replace branches keep every entry.
            if (oldLog.Count > MAX_LOG_SIZE)
            {
                oldLog.RemoveRange(MAX_LOG_SIZE, oldLog.Count - MAX_LOG_SIZE);
            }
           
        }
        else
        {
            fortressLogDict[result] = logs;
        }
        App.EventMgr.Post(EventId.FortressLogsReceived, result);
    }

    /// <summary>
    /// 计算总奖励
    /// </summary>
    /// <returns></returns>
    public int GetTotalAwardScore()
    {
        // Computed once: the highest score_needed among progress rewards (is_rank_reward 0), e.g.
        // thresholds 100, 300 and 200 give 300. With no such rows it stays 0 and is not
        // recomputed.
        if (totalAwardScore < 0)
        {
            totalAwardScore = 0;
            border_fortress_reward.Find(delegate (border_fortress_reward g) {
                if (g.is_rank_reward == 0)
                {
                    totalAwardScore = Mathf.Max(totalAwardScore, g.score_needed);
                    return true;
                }
                return false;
            });
        }
        return totalAwardScore;
    }

    #region New Frontier Active
    ///受到服务器广播的模块简单数据
    private void OnRecvFortressSimpStatus(object param)
    {
        // Replaces the previous snapshot; the event carries no payload, so listeners call
        // GetSimpleFortressInfo.
        _simpleInfo = param as proto_structs.RpFrontierFortressSimpleInfo;
        App.EventMgr.Post(EventId.FortressSimpleInfoRecv, null);
    }

    ///获得当前数据
    public proto_structs.RpFrontierFortressSimpleInfo GetSimpleFortressInfo()
    {
        return _simpleInfo;
    }

    ///受到个人积分信息
    private void OnRecvFrotressScroeInfo(object param)
    {
        // Score and claimed ids are copied into fields that GetRewardState reads; the score is
        // cast to int.
        proto_structs.RpFrontierFortressScoreInfo backInfo = param as proto_structs.RpFrontierFortressScoreInfo;
        lastScoreInfo = backInfo;
        currScore = (int)backInfo.score;
        claimRecord.Clear();
        claimRecord.AddRange(backInfo.claimedReward);
        App.EventMgr.Post(EventId.FortressScoreInfoRecv, backInfo);
    }

    ///请求个人积分信息
    public void ReqSelfScoreInfo(bool showMask = true, SocketMgr.SuccessCallback scb = null, SocketMgr.FailCallbak fcb = null)
    {
        // The request body is empty; the reply arrives through OnRecvFrotressScroeInfo.
        proto_structs.RqData reqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_GET_FRONTIER_FORTRESS_SCORE_INFO, reqData.seqNum, reqData, showMask, scb, fcb);
    }

    ///获得当前个人积分信息
    public proto_structs.RpFrontierFortressScoreInfo GetLastScoreInfo()
    {
        return lastScoreInfo;
    }

    ///根据坐标获得缓存要塞
    public proto_structs.FrontierFortress GetFortressDataFromCache(int x, int y)
    {
        // Linear scan by ffPos. Returns the first match, or null if no warfare response has held
        // that position.
        for (int i = mFrontierFortressCache.Count, index = 0; index < i; index++)
        {
            proto_structs.FrontierFortress fortress = mFrontierFortressCache[index];
            if (fortress.ffPos.x == x && fortress.ffPos.y == y)
            {
                return fortress;
            }
        }

        return null;
    }

    ///要塞数据某个字段更新且已缓存在本地时，则更新本地数据，未缓存时，增加到列表
    private void AddToFortressCache(proto_structs.FrontierFortress dat)
    {
        bool flag = false;
        // Replaces the entry at the same ffPos with the new record, or appends it, so positions
        // stay unique in the cache.
        for (int i = mFrontierFortressCache.Count, index = 0; index < i; index++)
        {
            proto_structs.FrontierFortress fortress = mFrontierFortressCache[index];
            if (dat.ffPos.x == fortress.ffPos.x && dat.ffPos.y == fortress.ffPos.y)
            {
                mFrontierFortressCache[index] = dat;
                flag = true;
                break;
            }
        }

        if (!flag)
        {
            mFrontierFortressCache.Add(dat);
        }
    }

    ///收到战局数据
    private void OnRecvFortressWarInfo(object param)
    {
        proto_structs.RpFrontierFortressWarfareInfo backInfo = param as proto_structs.RpFrontierFortressWarfareInfo;
        lastWarInfo = backInfo;
        // Every fortress in the response is merged into the position cache; fortresses cached
        // earlier but missing from this response stay.
        for (int i = 0; i < backInfo.frontierFortress.Count; i++)
        {
            proto_structs.FrontierFortress dat = backInfo.frontierFortress[i];
            AddToFortressCache(dat);
        }
        App.EventMgr.Post(EventId.FortressWarInfoRecv, backInfo);
    }

    ///请求战局
    public void ReqWarInfo(List<uint> blockIds, bool showMask = true, SocketMgr.SuccessCallback scb = null, SocketMgr.FailCallbak fcb = null)
    {
        proto_structs.RqFrontierFortressWarfareInfo req = RequestVO.Create<proto_structs.RqFrontierFortressWarfareInfo>();
        // Asks for the warfare state of the listed map blocks; the reply arrives through
        // OnRecvFortressWarInfo.
        req.blockid.AddRange(blockIds);
        App.SocketMgr.SendProto(common.RequestId.H_GET_FRONTIER_FORTRESS_WARFARE_INFO, req.rqData.seqNum, req, showMask, scb, fcb);
    }

    ///获取缓存的战局
    public proto_structs.RpFrontierFortressWarfareInfo GetLastWarInfo()
    {
        return lastWarInfo;
    }

    ///请求奖励
    public void ReqClaimAward(string awardId, bool showMask = true, SocketMgr.SuccessCallback scb = null, SocketMgr.FailCallbak fcb = null)
    {
        proto_structs.RqClaimFrontierFortressReward req = RequestVO.Create<proto_structs.RqClaimFrontierFortressReward>();
        req.rewardId = awardId;
        // Only sends; OnRecClaimAwardRlst updates claimRecord when the server confirms.
        App.SocketMgr.SendProto(common.RequestId.H_POST_CLAIM_FRONTIER_FORTRESS_SCORE_REWARD, req.rqData.seqNum, req, showMask, scb, fcb);
    }

    ///领取奖励成功
    public void OnRecClaimAwardRlst(object param)
    {
        proto_structs.RpClaimFrontierFortressReward claimRlst = param as proto_structs.RpClaimFrontierFortressReward;
        // The claimed list is replaced by the response's rewardIds, the same way
        // OnRecvFrotressScroeInfo uses claimedReward.
        claimRecord.Clear();
        claimRecord.AddRange(claimRlst.rewardIds);
        App.EventMgr.Post(EventId.FortressAwardInfoRecv, claimRlst);
    }

    ///初始化奖励
    private void InitAward()
    {
        // Only progress rewards (is_rank_reward 0) get a threshold; rank rewards are absent from
        // awardNeedDic.
        border_fortress_reward.Find((border_fortress_reward gds) => {
            if (gds.is_rank_reward == 0)
            {
                //进度奖励
                awardNeedDic.Add(gds.reward_id, gds.score_needed);
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// The defaults below apply when the matching parameter row is missing; InitParameters
    /// overwrites them during DoInit.
    /// </summary>
    private long matchInterval = 15;
    /// <summary>
    /// 交战时长(s)
    /// </summary>
    public long MatchInterval
    {
        get { return matchInterval; }
    }

    /// <summary>
    /// Seconds. InitParameters reads the parameter in minutes and multiplies by 60, e.g. 20 becomes
    /// 1200.
    /// </summary>
    private long occupyTime=1200;
    /// <summary>
    /// 占领时长(s)
    /// </summary>
    public long OccupyTime
    {
        get { return occupyTime; }
    }

    private int streakCount = 3;
    /// <summary>
    /// 玩家连胜数量
    /// </summary>
    public int StreakCount
    {
        get { return streakCount; }
    }

    private int streakEliminateCount = 3;
    /// <summary>
    /// 玩家预警数量
    /// </summary>
    public int StreakEliminateCount
    {
        get { return streakEliminateCount; }
    }

    private int bigPlayerRank = 5;
    public int BigPlayerRank
    {
        get { return bigPlayerRank; }
    }
    #endregion

    /// <summary>
    /// 获得该奖励的领取状态
    /// </summary>
    /// <param name="reward_id"></param>
    /// <returns></returns>
    public DailyActivityData.RewardState GetRewardState(string reward_id)
    {
        // Claimed wins over score: with threshold 300 and score 350 the state is FINISH until the
        // id appears in claimRecord. Ids not in awardNeedDic, such as rank rewards, are UNFINISH
        // unless claimed.
        if (claimRecord.Contains(reward_id))
        {
            return DailyActivityData.RewardState.COLLECTED;
        }
        if (awardNeedDic.ContainsKey(reward_id))
        {
            int needScore = awardNeedDic[reward_id];
            if (currScore >= needScore)
            {
                return DailyActivityData.RewardState.FINISH;
            }
            else
            {
                return DailyActivityData.RewardState.UNFINISH;
            }
        }
        return DailyActivityData.RewardState.UNFINISH;
    }

    ///-------------------------
    /// 设置检查UI展开状态
    /// ------------------------
    public void SetUIOpenRecord(bool hasOpen)
    {
        // Stores the flag and the current server time as a decimal string; InitUIState compares
        // that time with now to decide whether to reset the flag.
        string userId =  App.ProxyMgr.PlayerProxy.player == null ? string.Empty : App.ProxyMgr.PlayerProxy.player.userId;
        PlayerPrefs.SetInt(userId + "_" + uiKey, hasOpen ? 1 : 0);
        PlayerPrefs.SetString(userId + "_" + uiRecordTimeKey, App.ProxyMgr.ApplicationProxy.CurrentServerTime.ToString());
    }

    public bool CheckHasOpenUI()
    {
        string userId = App.ProxyMgr.PlayerProxy.player == null ? string.Empty : App.ProxyMgr.PlayerProxy.player.userId;
        // A missing key defaults to 0, which counts as not opened.
        int temp = PlayerPrefs.GetInt(userId + "_" + uiKey, 0);
        if(temp == 0)
        {
            return false;
        }
        return true;
    }

    public void InitUIState()
    {
        string userId = App.ProxyMgr.PlayerProxy.player == null ? string.Empty : App.ProxyMgr.PlayerProxy.player.userId;
        // Without a stored time the current server time is used, so both dates match and nothing
        // resets. Both values are seconds since 1970, turned into local calendar dates.
        ulong recordTime = Convert.ToUInt64(PlayerPrefs.GetString(userId + "_" + uiRecordTimeKey, App.ProxyMgr.ApplicationProxy.CurrentServerTime.ToString()));
        ulong curTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;

        DateTime recordDateTime = DateTime.MinValue;
        DateTime curDateTime = DateTime.MinValue;
        DateTime dateStartTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        recordDateTime = dateStartTime.AddSeconds(recordTime);
        curDateTime  = dateStartTime.AddSeconds(curTime);
        ulong temp = curTime - recordTime;

        // Compares the calendar date only, so 23:59 and 00:01 local time count as different days
        // and reset the flag.
        bool isSameDay = recordDateTime.Year == curDateTime.Year && recordDateTime.Month == curDateTime.Month && recordDateTime.Day == curDateTime.Day;
        if (!isSameDay)
        {
            // The reset writes the flag as 0 and also stores the current time, so the next check
            // compares against today.
            SetUIOpenRecord(false);
        }
        isUIStateChange = false;
    }

    public bool IsUIStateChange()
    {
        return isUIStateChange;
    }

    public void OnOPenedUI()
    {
        isUIStateChange = true;
    }

    public void SetUIStateChange(bool isChange)
    {
        isUIStateChange = isChange;
    }

    private void InitParameters()
    {
        // Each parameter is optional; long.Parse and int.Parse throw if a stored value is not
        // numeric.
        if (parameter.HasInstance("fortress_battle_interval"))
        {
            matchInterval = long.Parse(parameter.GetInstance("fortress_battle_interval").parameter_value);
        }

        if (parameter.HasInstance("fortress_occupied_time"))
        {
            occupyTime =long.Parse( parameter.GetInstance("fortress_occupied_time").parameter_value)*60;
        }

        if(parameter.HasInstance("fortress_streak_num"))
        {
            streakCount = int.Parse(parameter.GetInstance("fortress_streak_num").parameter_value);
        }

        if (parameter.HasInstance("fortress_break_streak_num"))
        {
            streakEliminateCount = int.Parse( parameter.GetInstance("fortress_break_streak_num").parameter_value);
        }


        if (parameter.HasInstance("fortress_show_log_top"))
        {
            bigPlayerRank = int.Parse(parameter.GetInstance("fortress_show_log_top").parameter_value);
        }
    }
}
