/*
 * Holds the local player record and derives time-based values from it. The server's RpPlayer
 * arrives through OnRqPlayer into Seed. Seed stores it, records level changes in PlayerPrefs, and
 * posts update events. Energy and skill points are not ticked locally. The current count is worked
 * out on demand from the stored count, the last spawn time in seconds and the server clock in
 * milliseconds, then capped. GetGloryDat is a string-keyed lookup over rank data. Several of its
 * keys call it again recursively.
 */
using System;
using proto_structs;
using common;

public class PlayerProxy : Proxy
{
    public const uint maxPlayerLevel = 100;
    public const int GloryRewardRefreshTime = 4;  // 奖励刷新时间为每日4点

    /// <summary>
    /// 英灵购买次数上限
    /// </summary>
    public const uint EnergyGetOneBuyTimes = 50;

    /// <summary>
    /// 体力初始容量
    /// </summary>
    const uint EnergyLimitInitValue = 80;

    /// <summary>
    /// 一点体力产出的cd时间，单位：ms
    /// </summary>
    public const long ENERGY_SPAWN_COOLDOWN = 360000;

    /// <summary>
    /// Null until the first Seed and again after DoDestroy; the getters below dereference it
    /// without checks.
    /// </summary>
    RpPlayer _player;
    /// <summary>
    /// Only set by OnRpEnergyBuyTimes; it stays 0 until RequestEnergyBuyTimes gets a response.
    /// </summary>
    uint _eneryBuyTimes;

    public PlayerProxy()
    {
    }

    public RpPlayer player
    {
        get
        {
            return _player;
        }
    }    

    public string playerId
    {
        get
        {
            return _player.id;
        }
    }

    public uint eneryBuyTimes
    {
        get
        {
            return _eneryBuyTimes;
        }
    }

    // 用从网络接收的数据, 初始化 PlayerModel
    public void Seed(RpPlayer player)
    {
        // The level comparison has to run before _player is replaced below, otherwise the old
        // level is lost.
        if (!AppEnv.IsFTE)
        {
            // No time is recorded on the first Seed, when there is no previous player to compare
            // with.
            if (_player != null && _player.level != player.level)
            {
                // NOTE: set leve time
                LevelChangedAt = System.Convert.ToInt64(App.ProxyMgr.ApplicationProxy.CurrentServerTime);
                WELTEVELDataDelegate.RecordPlayerSetLevel(player.id, (int)player.level);
            }
        }
        _player = player;
        
        if (App.ProxyMgr.GeneralProxy != null)
        {
            // Runs after _player is replaced, so the refresh sees the new player data.
            App.ProxyMgr.GeneralProxy.RefreshGeneralUpgradeFlag();
        }

        if (!App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            // When the player has no alliance, alliance chat is cleared and chat filters are told
            // to refresh before the general update events go out.
            App.ProxyMgr.ChatProxy.ClearMsgsByChannel(ChatChannelType.CH_ALLIANCE);
            App.EventMgr.Post(EventId.ChatFilterUpdated, null);
        }

        App.EventMgr.Post(EventId.PlayerUpdate, null);
        App.EventMgr.Post(EventId.QuestsDataUpdated, null);
    }

    public override void DoInit()
    {
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        _player = null;        
        UnRegisterNetworkHandlers();
    }

    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(ResponseId.PLAYER, OnRqPlayer);
        App.SocketMgr.AddListener(ResponseId.ENERGY_BUY_TIMES, OnRpEnergyBuyTimes);
        App.SocketMgr.AddListener(ResponseId.GENERAL_SKILL_POINT_BUYTIMES, OnRpSkillBuyTimes);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(ResponseId.PLAYER, OnRqPlayer);
        App.SocketMgr.RmListener(ResponseId.ENERGY_BUY_TIMES, OnRpEnergyBuyTimes);
        App.SocketMgr.RmListener(ResponseId.GENERAL_SKILL_POINT_BUYTIMES, OnRpSkillBuyTimes);
    }

    #region Network handler

    private void OnRqPlayer(object rp)
    {
        RpPlayer player = rp as RpPlayer;
        // Non-RpPlayer payloads are ignored, so Seed never receives null from here.
        if (player != null)
        {   Seed(player);   }
    }

    /// <summary>
    /// 每次pve战斗扣除的体力    
    /// </summary>
    public static uint EnergyCostPVE
    {
        get
        {
            // Parsed from config on every access; uint.Parse throws on a missing or non-numeric
            // value.
            return uint.Parse(GDSKit.parameter.GetInstance("pve_stamina_need").parameter_value);
        }
    }

    void OnRpEnergyBuyTimes(object rp)
    {
        RpEnergyBuyTimes val = rp as RpEnergyBuyTimes;
        // No null check after the cast, so a payload of another type throws here.
        this._eneryBuyTimes = val.value;
        App.EventMgr.Post(EventId.EnergyBuyTimesUpdate, null);
    }

    void OnRpSkillBuyTimes(object rp)
    {
        RpGeneralSkillPointBuyTimes val = rp as RpGeneralSkillPointBuyTimes;
        if (null != App.GUIMgr)
        {   App.GUIMgr.OpenDialog(GUIDialogId.SkillPoint, (int)val.currentBuyTimes);    }
    }
    #endregion

    #region Request Methods

    public void RequestEnergyBuyTimes()
    {
        RqData rqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(RequestId.H_GET_ENERGY_BUY_TIMES, rqData.seqNum, rqData);
    }
    public void RequestSkillBuyTimes()
    {
        RqData rqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(RequestId.H_GET_GENERAL_SKILL_POINT_BUYTIMES, rqData.seqNum, rqData);
    }
    public void RequestBuyEnergy(uint times, SocketMgr.SuccessCallback sc)
    {
        RqBuyEnergyTimes rq = RequestVO.Create<RqBuyEnergyTimes>();
        rq.value = times;
        // Energy purchases are confirmed through the callback sc; the new energy value is expected
        // to come back through a later player update.
        App.SocketMgr.SendProto(RequestId.H_PUT_BUY_ENERGY_TIMES, rq.rqData.seqNum, rq, true, sc);
    }
    #endregion

    #region 体力、战功、申请
    /// <summary>
    /// 获取当前体力容量
    /// </summary>
    /// <returns></returns>
    public uint GetEnergyLimit()
    {
        // The energy cap depends on the hallofwar building level: level 0 uses the built-in 80,
        // and higher levels use that level's stamina_limit row.
        Building building = App.ProxyMgr.CityProxy.GetBuilding("hallofwar");

        if (building.level == 0)
        {
            return EnergyLimitInitValue;
        }

        GDSKit.building_hallofwar build = GDSKit.building_hallofwar.GetInstance((int)building.level);
        return (uint)build.stamina_limit;
    }

    /// <summary>
    /// 历史体力 + （当前时间-生成时间）/ 体力产出时间 带入体力上限限制
    /// </summary>
    /// <returns></returns>
    public uint GetCurrentEnergy()
    {
        ulong serverCurrTimeMS = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
        // lastEnergySpawnAt is in seconds while the server clock is in milliseconds, hence the
        // multiply by 1000.
        long playerEnergyAtMS = player.lastEnergySpawnAt * 1000;

        long timeSpanMS = 0;
        // A spawn time in the future leaves the elapsed span at 0 instead of wrapping the unsigned
        // subtraction.
        if (serverCurrTimeMS > (ulong)playerEnergyAtMS)
        {   timeSpanMS = System.Convert.ToInt64((serverCurrTimeMS - (ulong)playerEnergyAtMS));  }

        uint energyNumber = System.Convert.ToUInt32(player.energy);
        // Integer division counts only whole cooldown periods, so 1,079,999 ms still adds 2.
        energyNumber += System.Convert.ToUInt32(timeSpanMS / ENERGY_SPAWN_COOLDOWN);
        energyNumber = System.Math.Min(GetEnergyLimit(), energyNumber);
        // Capping at the limit and then taking the max with stored energy means energy already
        // above the cap, such as from purchases, is returned unchanged.
        return System.Math.Max(energyNumber, player.energy);
    }

    // 达到容量上限的时间
    public ulong GetEnergyFullTime()
    {
        uint energyLimit = GetEnergyLimit();
        // Returns 0 when stored energy is at or above the cap.
        if (energyLimit <= player.energy)
        {   return 0;   }

        uint lessEnergy = (energyLimit - player.energy);
        ulong timsSpanMS = System.Convert.ToUInt64(lessEnergy * ENERGY_SPAWN_COOLDOWN);
        // Returns an absolute server time in milliseconds, not a duration. For example, cap 80 and
        // stored 70 give the last spawn time plus 3,600,000 ms.
        return (ulong)(player.lastEnergySpawnAt * 1000) + timsSpanMS;
    }

    //战功提升+1点的间隔
    public ulong SKILL_POINT_SPAWN_COOLDOWN
    {
        get
        {
            // The fallback is 180,000 ms; the config value is in seconds and is converted to
            // milliseconds.
            ulong skillPointSpawnMS = (3 * 60 * 1000);
            if (GDSKit.parameter.HasInstance("skill_colddown"))
            {
                skillPointSpawnMS = System.Convert.ToUInt64(GDSKit.parameter.GetInstance("skill_colddown").parameter_value) * 1000;
            }
            return skillPointSpawnMS;
        }
    }

    /// <summary>
    /// 获取当前的战功数量
    /// </summary>
    /// <param name="maxSkillPoint"></param>
    /// <returns></returns>
    public int GetCurrentSkillPoint(int maxSkillPoint)
    {
        ulong serverCurrTimeMS = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
        long skillPointAtMS = player.lastSkillPointSpawnAt * 1000;
        
        ulong timeSpanMS = 0;
        if (serverCurrTimeMS > (ulong)skillPointAtMS)
        {
            timeSpanMS = (serverCurrTimeMS - (ulong)skillPointAtMS);
        }

        int currSkillPoint = System.Convert.ToInt32(player.shareSkillPoint);
        // For example, stored 5 with 400,000 ms elapsed at a 180,000 ms cooldown gives 5 + 2 = 7.
        currSkillPoint += System.Convert.ToInt32(timeSpanMS / SKILL_POINT_SPAWN_COOLDOWN);
        // Unlike energy, a stored value above maxSkillPoint is cut down to the cap.
        return System.Math.Min(maxSkillPoint, currSkillPoint);
    }

    /// <summary>
    /// 战功达上限时间
    /// </summary>
    /// <returns>毫秒</returns>
    public ulong NextSkillPointSpawnTimeMS(int maxSkillPoint)
    {
        int currSkillPoint = GetCurrentSkillPoint(maxSkillPoint);
        // Returns 0 once the capped current count equals the maximum.
        if (maxSkillPoint == currSkillPoint)
        {   return 0;   }

        // 距离最大值还有几个点
        ulong restSkillPoint = ((ulong)(currSkillPoint + 1) - player.shareSkillPoint);    
        ulong restTimeMS = restSkillPoint * SKILL_POINT_SPAWN_COOLDOWN;
        return (ulong)(player.lastSkillPointSpawnAt * 1000) + restTimeMS;
    }

    /// <summary>
    /// 战功数量满
    /// </summary>
    /// <returns></returns>
    public int GetFullPointTime()
    {
        // Works in seconds, unlike the millisecond methods above. For example, capacity 20, stored
        // 15 and a 180 s cooldown give full at the last spawn time plus 900 s.
        ulong fullPointAt = (ulong)player.lastSkillPointSpawnAt + ((ulong)GameUtils.GetSkillPointPoolCapacity() - player.shareSkillPoint) * (SKILL_POINT_SPAWN_COOLDOWN / 1000);
        ulong currTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        // Returns the remaining seconds, or 0 once that time has passed. In the example, 300 s
        // after the last spawn leaves 600.
        ulong timeSpan = (currTime > fullPointAt) ? 0 : (fullPointAt - currTime);
        return (int)timeSpan;
    }

    /// <summary>
    /// 战功购买请求
    /// </summary>
    public void DoBuySkillPoints()
    {
        RqData data = RequestVO.CreateEmpty();
        // Success is given an empty callback; any state change has to arrive through other
        // responses.
        App.SocketMgr.SendProto(RequestId.H_PUT_BUY_GENERAL_SKILL_POINT, data.seqNum, data, true, () =>
        {
            
        });
    }

    /// <summary>
    /// 检查是否有足够的金币
    /// </summary>
    /// <param name="checkGold"></param>
    /// <returns></returns>
    public bool IsEnoughGold(int checkGold)
    {
        // Checking the gold has a side effect: when gold is short, the shop dialog opens before
        // false is returned.
        if (player.gold >= (ulong)checkGold)
        {   return true; }

        ItemOperationRequest request = new ItemOperationRequest();
        request.opType = ItemOperationType.VisitShop;
        App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, request);
        return false;
    }
    #endregion

    public long CreateAt
    {
        get
        {
            return player.createAt;
        }
    }

    public void SyncLevelChangedTime()
    {
        string key = string.Concat("LevelChangedAt_", player.id);
        // Seeds the stored level-change time with the creation time only if none exists yet, which
        // keeps a value that Seed has already recorded.
        if (!UnityEngine.PlayerPrefs.HasKey(key))
        {   LevelChangedAt = CreateAt;  }
    }

    public long LevelChangedAt
    {
        get
        {
            long levelChangedAt = 0;
            string key = string.Concat("LevelChangedAt_", player.id);
            // The key is per player id, so several accounts on one device keep separate values; a
            // missing key is written with CreateAt as a side effect of reading.
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                UnityEngine.PlayerPrefs.SetString(key, CreateAt.ToString());
                return CreateAt;
            }
            else
            {
                // A stored value that does not parse falls through to CreateAt.
                if (long.TryParse(UnityEngine.PlayerPrefs.GetString(key, "0"), out levelChangedAt))
                {   return levelChangedAt; }
            }
            return CreateAt;
        }
        set
        {
            UnityEngine.PlayerPrefs.SetString(string.Concat("LevelChangedAt_", player.id), value.ToString());
        }
    }

    /// <summary>
    ///  玩家是否改过名
    /// </summary>
    /// <returns></returns>
    public bool HasRename()
    {
        // Based on the server's rename counter, not on any local state.
        return player.nameChangedTimes != 0;
    }

    /// <summary>
    ///  检查新手保护是否解除
    /// </summary>
    /// <returns></returns>
    public bool IsAbsolvedFromSanction()
    {
        // Returns true while the server time is at or before creation time plus the configured
        // protection time, which assumes that parameter is in the same units as CurrentServerTime.
        ulong protectEndAt = (ulong)App.ProxyMgr.PlayerProxy.player.createAt + ulong.Parse(GDSKit.parameter.GetInstance("new_player_protection_time").parameter_value);
        return (App.ProxyMgr.ApplicationProxy.CurrentServerTime <= protectEndAt);
    }

    /// <summary>
    ///  检查联盟禁入是否解除
    /// </summary>
    /// <returns></returns>
    public bool IsInAllianceSanction()
    {
        // True while the server time has not yet passed canJoinAllianceAt.
        return (App.ProxyMgr.ApplicationProxy.CurrentServerTime <= (ulong)App.ProxyMgr.PlayerProxy.player.canJoinAllianceAt);
    }

    public void GuideToJoinAlliance()
    {
        if (null == App.ProxyMgr || App.ProxyMgr.AllianceProxy == null)
        {   return; }

        // 强制现测查询
        Utils.Assert(!App.ProxyMgr.AllianceProxy.HasAlliance(), string.Empty);

        // A player still under the join restriction gets the sanction dialog instead of the guide.
        if (this.IsInAllianceSanction())
        {
            App.GUIMgr.OpenDialog(GUIDialogId.AllianceSanction);
        }
        else
        {
            App.GUIMgr.OpenDialog(GUIDialogId.AllianceGuide);
        }
    }

    #region 战功相关操作

    /// <summary>
    /// 获取战功信息
    /// </summary>
    public object GetGloryDat(string dat_type, object args = null)
    {
        // Each key returns a boxed value whose type differs by key (int, string, bool); unknown
        // keys return null, so callers must cast to the matching type.
        if (dat_type == "MyGlory")
        {
            return (int)_player.feats;
        }

        if (dat_type == "TodayGainGlory")
        {
            return (int)_player.getFeatsToday;
        }

        if (dat_type == "TodayMaxGainGlory")
        {
            GDSKit.parameter p = GDSKit.parameter.GetInstance("glory_daily_acquire_limit");
            int nMax = int.Parse(p.parameter_value);
            return nMax;
        }

        if (dat_type == "MyRank")
        {
            return (int)_player.featsLevel;
        }

        // 今日奖励是否已领取
        if (dat_type == "TodayRewardIsGot")
        {
            // 当前时间是否在 4点后. 判断的要领取时间的时间点是今天4点
            bool bGot = GUIUtils.IsBeyondHour((ulong)(_player.lastTimeFeatsAward), GloryRewardRefreshTime);
            // Returns true when GUIUtils.IsBeyondHour reports false for the last award time
            // checked against refresh hour 4.
            return !bGot;
        }

        // 获取我的军衔小图标
        if (dat_type == "MyRankIcon")
        {
            int nMyRank = (int)(int)GetGloryDat("MyRank");
            GDSKit.player_nobility pn = GDSKit.player_nobility.GetInstance(nMyRank);
            return pn.rank_icon;
        }
        // 获取我的军衔小图标 for pic source
        if (dat_type == "MyRankIconS")
        {
            int nMyRank = (int)(int)GetGloryDat("MyRank");
            // Delegates through RankIconS, so rank 0 gets its fixed sprite instead of a table
            // lookup.
            return GetGloryDat("RankIconS", nMyRank);
        }

        // 获取我的军衔名称
        if (dat_type == "MyRankName")
        {
            int nMyRank = (int)(int)GetGloryDat("MyRank");
            return DI18n.T("nobility.lv_" + nMyRank + ".name");
        }
        if (dat_type == "RankName")
        {
            // The args parameter must hold a boxed int for this key and the rank keys below; the
            // unboxing cast throws otherwise.
            int iRank = (int)args;
            return DI18n.T("nobility.lv_" + iRank + ".name");
        }
        // 获取军衔小图标 for pic source
        if (dat_type == "RankIconS")
        {
            int iRank = (int)args;

            // Rank 0 has no nobility row, so a fixed sprite name is returned.
            if (iRank == 0)
            {
                return "s_nobility_rank0";
            }

            GDSKit.player_nobility pn = GDSKit.player_nobility.GetInstance(iRank);
            return "s_" + pn.rank_icon;
        }

        if (dat_type == "MyRankLeaderShip")
        {
            int nMyRank = (int)GetGloryDat("MyRank");
            GDSKit.player_nobility pn = GDSKit.player_nobility.GetInstance(nMyRank);
            // A missing row for the rank gives leadership 0 instead of throwing.
            if (pn == null)
            {
                return 0;
            }
            return (int)pn.rank_leader_ship;
        }
        if (dat_type == "LeaderShip")
        {
            int iRank = (int)args;
            if (iRank == 0)
            {
                return 0;
            }
            GDSKit.player_nobility pn = GDSKit.player_nobility.GetInstance(iRank);
            if (pn == null)
            {
                return 0;
            }
            return (int)pn.rank_leader_ship;
        }

        if (dat_type == "CanUnlock")
        {
            GDSKit.function_unlock t = GDSKit.function_unlock.GetInstance("player_nobility");
            RpPlayer player = App.ProxyMgr.PlayerProxy.player;

            // 立场等级比军衔要求等级还低则（无法升级）
            bool bIsLvLower = (long)player.level < t.player_level;
            // The feature's unlock level comes first; below it, no rank-up is possible whatever
            // the glory.
            if (bIsLvLower)
            {
                return false;
            }

            int nMyRank = (int)GetGloryDat("MyRank");

            int nMyGlory = (int)GetGloryDat("MyGlory");

            // 判断是否还能升级
            int nCount = GDSKit.player_nobility.GetCount();
            // A rank equal to the row count is treated as the top rank, which assumes the rows are
            // numbered 1 to count.
            if (nMyRank == nCount)
            {
                return false;
            }

            GDSKit.player_nobility pn = GDSKit.player_nobility.GetInstance(nMyRank + 1);

            // 积分满足 升级条件
            return (nMyGlory >= pn.need_glory);
        }

        if (dat_type == "NeedNotify")
        {
            //  只有在功能开启后 做外围判断
            GDSKit.function_unlock t = GDSKit.function_unlock.GetInstance("player_nobility");
            RpPlayer player = App.ProxyMgr.PlayerProxy.player;

            // 立场等级比军衔要求等级还低则（无法升级）
            bool bIsLvLower = (long)player.level < t.player_level;
            if (bIsLvLower)
            {
                return false;
            }

            // 可以升级 则通知小红点
            bool bCanUnlock = (bool)App.ProxyMgr.PlayerProxy.GetGloryDat("CanUnlock", null);
            // A possible rank-up always triggers the notification; otherwise it depends on the
            // daily reward.
            if (bCanUnlock)
            {
                return true;
            }

            // 当前没有军衔时 无法领取
            int nMyRank = (int)GetGloryDat("MyRank");
            // Without a rank there is no daily reward, so there is nothing to notify.
            if (nMyRank > 0)
            {
                bool bIsGot = (bool)App.ProxyMgr.PlayerProxy.GetGloryDat("TodayRewardIsGot");
                return !bIsGot;
            }
            return false;
        }

        return null;
    }

    // 提升军衔等级
    public void UpgradeGloryRank(SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fc = null)
    {
        RqData data = RequestVO.CreateEmpty();
        // Both callbacks are optional and are passed through to SendProto.
        App.SocketMgr.SendProto(RequestId.H_PUT_UPGRADE_FEATS_LEVEL, data.seqNum, data, true, sc, fc);
    }
    // 领取军衔奖励
    public void GetGloryReward(SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fc = null)
    {
        RqData data = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(RequestId.H_GET_FEATS_AWARD, data.seqNum, data, true, sc, fc);
    }

    #endregion
}
