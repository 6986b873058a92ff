/*
 * Turns raw socket frames into protobuf message objects and hands them to registered callbacks.
 * Enqueue looks up the message type for a frame's handle id in a fixed id-to-type table,
 * deserializes the payload with protobuf-net and queues the result. Dispatch later drains that
 * queue, calling each callback registered for the id and then the ReceivedHandler event. Listeners
 * are kept per response id and may be added or removed at any time, including from inside a
 * callback. FakeDispatch hands an already built object to the same listeners without decoding or
 * queuing.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using proto_structs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using common;
using NetKit;
using UnityEngine;

namespace NetKit
{
    /// <summary>
    /// Pairs a message id with its message object; the same shape carries decoded responses into
    /// the dispatch queue and outgoing requests into the connection's send queue.
    /// </summary>
    public class PBMsg
    {
        /// <summary>
        /// A response or request id stored as a short; SocketRouter casts it back to
        /// common.ResponseId before routing.
        /// </summary>
        public short handle_id_;
        public object obj_;
    }

    public class SocketRouter
    {
        /// <summary>
        /// Callbacks per response id. A key exists only while its list is non-empty, because
        /// RmListener drops the key when the last callback goes.
        /// </summary>
        private Dictionary<common.ResponseId, List<Action<object>>> _router =
            new Dictionary<common.ResponseId, List<Action<object>>>();

        /// <summary>
        /// Filled once by InitTypeMap from the constructor; an id missing here is logged and
        /// dropped by Enqueue.
        /// </summary>
        private Dictionary<common.ResponseId, Type> _protoTypeMap = new Dictionary<common.ResponseId, Type>();
        /// <summary>
        /// Decoded messages waiting for Dispatch, in arrival order.
        /// </summary>
        public Queue<PBMsg> response_objs_ = new Queue<PBMsg>();
        
        /// <summary>
        /// Reused buffer holding a snapshot of one id's callbacks during Dispatch, so callbacks may
        /// add or remove listeners without changing the list being iterated.
        /// </summary>
        private List<Action<object>> currentCallbacks = new List<Action<object>>();
        /// <summary>
        /// Raised for every dispatched message after its per-id callbacks, whether or not any
        /// callback is registered for that id.
        /// </summary>
        public event SocketMgr.ReceiveDelegate ReceivedHandler;

        public SocketRouter()
        {
            // The type table has to be ready before the first Enqueue, so it is built here.
            InitTypeMap();
        }

        /// <summary>
        /// Registers a callback for a response id, creating the list on first use. Delegates
        /// compare equal when they point at the same method and target, so passing the same method
        /// group twice is caught and logged, while a lambda written inline is a new delegate on
        /// each call and gets added again.
        /// </summary>
        public void AddListener(common.ResponseId responseType, Action<object> responseCallback)
        {
            // 1. 检测既有handler是否已经注册过responseType
            // 如果没有, 进行注册.
            if (!_router.ContainsKey(responseType))
            {
                _router.Add(responseType, new List<Action<object>>());
            }

            // 2. 如果已经注册过,保证不重复添加相同的回调函数
            // 2-1 如果相同的回调函数是匿名函数,不可能再找到给定引用对应的delegate,如果添加就会重复调用.
            // 2-2 如果相同的回调函数是静态方法,调用时使用的同一个delegate,使用不检测可以重复添加(书写时需要确保没有)
            // 不对responseCallback数量做限制,对需要确保单独注册的回调做错误普适性的检测.
            var callbacks = _router[responseType];
            if (!callbacks.Contains(responseCallback))
            {
                callbacks.Add(responseCallback);
            }
            else
            {
                DebugLogger.LogError("# Should Not Add the same Listener twice !!!");
            }
        }

        /// <summary>
        /// Removing a callback that was never added, or one for an unknown id, does nothing.
        /// </summary>
        public void RmListener(common.ResponseId responseType, Action<object> responseCallback)
        {
            if (!_router.ContainsKey(responseType))
            {
                return;
            }
            
            _router[responseType].Remove(responseCallback);
            // Dropping the emptied list keeps the id out of _router so Dispatch skips it.
            if (_router[responseType].Count == 0)
            {
                _router.Remove(responseType);
            }
        }

        /// <summary>
        /// Decodes one frame and queues it; nothing reaches listeners until the next Dispatch.
        /// </summary>
        public void Enqueue(SocketData sockData)
        {
            var responseId = (common.ResponseId) sockData.handleId;
            if (_protoTypeMap.ContainsKey(responseId))
            {
                var ms = new MemoryStream(sockData.data);
                // Passing null as the existing value makes protobuf-net build a new instance of
                // the mapped type from the payload bytes. An exception thrown while decoding is
                // not caught here and reaches the caller.
                var vo = RuntimeTypeModel.Default.Deserialize(ms, null, _protoTypeMap[responseId]);
                PBMsg pbMsg = new PBMsg();
                pbMsg.handle_id_ = sockData.handleId;
                pbMsg.obj_ = vo;
                response_objs_.Enqueue(pbMsg);
            }
            else
            {
                // Frames for ids not in _protoTypeMap reach neither listeners nor ReceivedHandler.
                DebugLogger.LogError("unregistered proto type : " + responseId);
            }
        }

        /// <summary>
        /// Drains the whole queue, so a message queued while this call runs is also delivered by
        /// this same call.
        /// </summary>
        public void Dispatch()
        {
            while (response_objs_.Count > 0)
            {
                PBMsg pbMsg = response_objs_.Dequeue();
                common.ResponseId responseType = (common.ResponseId) pbMsg.handle_id_;
                if (_router.ContainsKey(responseType))
                {
                    // Copying before the loop matters: a callback that calls AddListener or
                    // RmListener for the same id would otherwise change the List while foreach
                    // walks it, which throws.
                    currentCallbacks.Clear();
                    currentCallbacks.AddRange(_router[responseType]);
                    foreach (var func in currentCallbacks)
                    {
                        // Each callback runs under its own try, so one throwing listener is logged
                        // and the rest still receive the message.
                        try
                        {
                            func(pbMsg.obj_);
                        }
                        catch (Exception e)
                        {
                            DebugLogger.LogException(e);
                        }
                    }
                }

                // The event runs outside any try, so an exception here stops the loop and leaves
                // the remaining messages queued for the next call.
                if (ReceivedHandler != null)
                {
                    ReceivedHandler(responseType, pbMsg.obj_);
                }
            }
        }

        /// <summary>
        /// Delivers an already built object as if it had arrived for responseId, synchronously,
        /// without decoding and without the queue.
        /// </summary>
        public void FakeDispatch(common.ResponseId responseId, object protoVo)
        {
            if (_router.ContainsKey(responseId))
            {
                // A new list rather than currentCallbacks, so calling this from inside a Dispatch
                // callback cannot clear the snapshot Dispatch is iterating. Unlike Dispatch, a
                // throwing callback here stops the rest and propagates to the caller.
                var funcList = new List<Action<object>>(_router[responseId]);
                foreach (var func in funcList)
                {
                    func(protoVo);
                }
            }

            if (ReceivedHandler != null)
            {
                ReceivedHandler(responseId, protoVo);
            }
        }

        /// <summary>
        /// Each response id may be added only once, since Dictionary.Add throws on a repeated key
        /// and would fail the constructor. Several ids may share one type, as the three black
        /// market ids and the two donate ids do. A new response id needs an entry here before any
        /// listener for it can fire.
        /// </summary>
        private void InitTypeMap()
        {
            // RC, RE and ERROR are the ids SocketMgr itself listens to for request completion and
            // failure.
            _protoTypeMap.Add(common.ResponseId.RC, typeof (RpRC));
            _protoTypeMap.Add(common.ResponseId.RE, typeof (RpRE));
            _protoTypeMap.Add(common.ResponseId.ERROR, typeof (RpError));

            _protoTypeMap.Add(common.ResponseId.LOGIN_DATA, typeof (RpLoginData));
            _protoTypeMap.Add(common.ResponseId.CITY, typeof (RpCity));
            _protoTypeMap.Add(common.ResponseId.USER, typeof (RpUser));
            _protoTypeMap.Add(common.ResponseId.BUILDING_LIST, typeof (RpBuildingList));
            _protoTypeMap.Add(common.ResponseId.RES_BUILDING_LIST, typeof (RpResBuildingList));
            _protoTypeMap.Add(common.ResponseId.PLAYER, typeof (RpPlayer));
            _protoTypeMap.Add(common.ResponseId.ENERGY_BUY_TIMES, typeof (RpEnergyBuyTimes));
            _protoTypeMap.Add(common.ResponseId.MAP_CITIES, typeof(RpMapCities));
            _protoTypeMap.Add(common.ResponseId.MAP_RESOURCES, typeof(RpMapResources));
            _protoTypeMap.Add(common.ResponseId.MAP, typeof(RpMap));
            _protoTypeMap.Add(common.ResponseId.MAP_TILE, typeof(RpMapTile));
            _protoTypeMap.Add(common.ResponseId.JOB_COMPLETE, typeof (RpJobComplete));
            _protoTypeMap.Add(common.ResponseId.JOB_INFO, typeof (RpJobInfo));
            _protoTypeMap.Add(common.ResponseId.JOB_INFO_LIST, typeof (RpJobInfoList));
            _protoTypeMap.Add(common.ResponseId.BOOKMARK_LIST, typeof(RpBookmarkList));
            _protoTypeMap.Add(common.ResponseId.BOOKMARK, typeof(RpBookmark));
            _protoTypeMap.Add(common.ResponseId.REALM_LIST, typeof (RpRealmList));
            _protoTypeMap.Add(common.ResponseId.DEVICE_REG, typeof(RpDeviceReg));
            _protoTypeMap.Add(common.ResponseId.UNIT_LIST, typeof (RpUnitList));
            _protoTypeMap.Add(common.ResponseId.GENERAL_LIST, typeof (RpGeneralList));
            _protoTypeMap.Add(common.ResponseId.RESEARCH_LIST, typeof (RpResearchList));
            _protoTypeMap.Add(common.ResponseId.PLAYER_ITEM_LIST, typeof (RpPlayerItemList));
            _protoTypeMap.Add(common.ResponseId.MARCH_TEAM_LIST, typeof (RpMarchTeamList));
            _protoTypeMap.Add(common.ResponseId.BATTLE_LIST, typeof (RpBattleList));
            _protoTypeMap.Add(common.ResponseId.BATTLE_INFO, typeof (RpBattleInfo));
            _protoTypeMap.Add(common.ResponseId.MARCHES, typeof (RpMarches));
            _protoTypeMap.Add(common.ResponseId.MAIL_LIST, typeof (RpMailList));
            _protoTypeMap.Add(common.ResponseId.MAIL_CONTENT, typeof (RpMailContent));
            _protoTypeMap.Add(common.ResponseId.REPORT_CONTENT, typeof (RpReportContent));
            _protoTypeMap.Add(common.ResponseId.TARGET_MARCH_LIST, typeof (RpTargetMarchList));
            _protoTypeMap.Add(common.ResponseId.REFRESH_MARCHES_IN_BLOCKS, typeof (RpRefreshMarchesInBlock));
            _protoTypeMap.Add(common.ResponseId.UPDATE_MARCHES_IN_BLOCKS, typeof (RpUpdateMarchesInBlock));
            _protoTypeMap.Add(common.ResponseId.RAID_RECORD_LIST, typeof (RpRaidRecordList));
            _protoTypeMap.Add(common.ResponseId.QUESTS, typeof(RpQuests));
            _protoTypeMap.Add(common.ResponseId.RANK_LIST, typeof(RpPlayerRankList));
            _protoTypeMap.Add(common.ResponseId.GENERAL_INFO, typeof(RpGeneralInfo));
            _protoTypeMap.Add(common.ResponseId.GENERAL_ILLUSTRATION_LIST, typeof(RpGeneralIllustrationList));
			_protoTypeMap.Add(common.ResponseId.DAILY_QUESTS, typeof(RpDailyQuests));
			_protoTypeMap.Add(common.ResponseId.GET_TRIGGER_FTE, typeof(RpTriggerFteLog));

            _protoTypeMap.Add(common.ResponseId.CHAT_MSG, typeof(RpChatMessage));

            _protoTypeMap.Add(common.ResponseId.GENERAL_FRAGMENT_LIST, typeof(RpGeneralFragmentList));
            _protoTypeMap.Add(common.ResponseId.LUCKY_DRAW_RECORDS, typeof(RpLuckDrawRecords));
            _protoTypeMap.Add(common.ResponseId.LUCKY_DRAW_POND_LIST, typeof(RpLuckyDrawPondInfoList));

            _protoTypeMap.Add(common.ResponseId.ALLIANCE_LIST, typeof(RpAllianceList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_INFO, typeof(RpAllianceInfo));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_APPLICATION_LIST, typeof(RpAllianceApplicationList));
            _protoTypeMap.Add(common.ResponseId.APPLY_ALLIANCE, typeof(RpApplyAlliance));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_DIARY_LIST, typeof(RpAllianceDiaryList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_MEMBER_LIST, typeof(RpAllianceMemberList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_VALIDATE_FAILED, typeof(RpAllianceValidateFailed));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_TITLE_COUNT, typeof(RpAllianceTitleCount));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_RAID_COUNT, typeof(RpAllianceRaidCount));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_RAID_LIST, typeof(RpAllianceRaidList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_RAID_HISTORY, typeof(RpAllianceRaidHistoryList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_HELP, typeof(RpAllianceHelp));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_HELPER, typeof(RpAllianceHelper));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_MEMBERS_SHORTCUTS, typeof(RpAllianceMembersShortcut));
            _protoTypeMap.Add(common.ResponseId.REINFORCE_TEAMS, typeof(RpReinforceTeams));

            _protoTypeMap.Add(common.ResponseId.PLAYER_DETAIL_INFO, typeof(RpPlayerDetailInfo));
            _protoTypeMap.Add(common.ResponseId.PLAYER_SIMPLE_INFO, typeof(RpPlayerSimpleInfo));
            _protoTypeMap.Add(common.ResponseId.CHECK_PLAYER_NAME, typeof(RpCheckPlayerName));
            _protoTypeMap.Add(common.ResponseId.ACTIVITY_QUESTS, typeof(RpActivityQuests));

            _protoTypeMap.Add(common.ResponseId.ALLIANCE_RANK_LIST, typeof(RpAllianceRankList));

            _protoTypeMap.Add(common.ResponseId.TOURNAMENT_SUMMARY, typeof (RpTournamentSummary));
            _protoTypeMap.Add(common.ResponseId.TOURNAMENT_PLAYER_RANK_LIST, typeof (RpTournamentPlayerRankList));
            _protoTypeMap.Add(common.ResponseId.TOURNAMENT_ALLIANCE_RANK_LIST, typeof (RpTournamentAllianceRankList));
            _protoTypeMap.Add(common.ResponseId.TOURNAMENT_MEMBER_RANK_LIST, typeof (RpTournamentMemberRankList));
            _protoTypeMap.Add(common.ResponseId.TOURNAMENT_LIST, typeof (RpTournamentList));
            _protoTypeMap.Add(common.ResponseId.CAMP_STATUS_LIST, typeof(RpCampStatusList));
            _protoTypeMap.Add(common.ResponseId.LOGIN_COMPLETE, typeof(RpLoginComplete));

            _protoTypeMap.Add(common.ResponseId.REALM_VALIDATE_FAILED, typeof(RpRealmValidateFailed));

            _protoTypeMap.Add(common.ResponseId.ACC_REWARDS, typeof(RpAccRewards));
            _protoTypeMap.Add(common.ResponseId.FORTRESS_LEVEL, typeof(RpFortressLevel));

            _protoTypeMap.Add(common.ResponseId.ANNOUNCEMENT_LIST, typeof(RpAnnouncementList));
            _protoTypeMap.Add(common.ResponseId.TRANSPORT_NOTIFY, typeof(RpTransportNotify));

            _protoTypeMap.Add(common.ResponseId.CLIENT_REBOOT, typeof(RpReboot));
            _protoTypeMap.Add(common.ResponseId.CLIENT_RANDOM_KEY, typeof(RpRandomKey));

            _protoTypeMap.Add(common.ResponseId.ALLIANCE_DONATE_LIST, typeof(RpAllianceDonateList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_PLAYER_DONATE, typeof(RpAlliancePlayerDonatePoints));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_PLAYER_DONATE_POINTS, typeof(RpAlliancePlayerDonatePoints));

            _protoTypeMap.Add(common.ResponseId.BLACKMARKET_BUY_ITEMS, typeof(RpBlackMarketList));
            _protoTypeMap.Add(common.ResponseId.BLACKMARKET_REFRESH_ITEMS, typeof(RpBlackMarketList));
            _protoTypeMap.Add(common.ResponseId.BLACKMARKET_GET_ITEMS, typeof(RpBlackMarketList));
            _protoTypeMap.Add(common.ResponseId.ALLIANCE_WARE_BUY_TIMES, typeof(RpAllianceWareBuyTimes));
            _protoTypeMap.Add(common.ResponseId.SWEEP_MONSTER_RESULT, typeof(RpSweepMonsterResult));

            _protoTypeMap.Add(common.ResponseId.DAILY_KINGDOM_QUEST_LIST, typeof(RpDailyKingdomQuests));
            _protoTypeMap.Add(common.ResponseId.GENERAL_SKILL_POINT_BUYTIMES, typeof(RpGeneralSkillPointBuyTimes));
            _protoTypeMap.Add(common.ResponseId.TILE_DETAILS_INFO, typeof(RpTileDetailsInfo));
            _protoTypeMap.Add(common.ResponseId.CDKEY_USE, typeof(RpUseCDKey));

            _protoTypeMap.Add(common.ResponseId.PAYMENT_STATUS, typeof(RpPaymentStatus));
            _protoTypeMap.Add(common.ResponseId.RECHARGE_COMPLETED, typeof(RpRechargeCompleted));

            _protoTypeMap.Add(common.ResponseId.FFORTRESS_DETAILS, typeof(RpFrontierFortressDetails));
            _protoTypeMap.Add(common.ResponseId.FFORTRESS_LOG_LIST, typeof(RpFrontierFortressLogList));
            _protoTypeMap.Add(common.ResponseId.FFORTRESS_SIMPLE_STATUS, typeof(RpFrontierFortressSimpleInfo));
            _protoTypeMap.Add(common.ResponseId.FFORTRESS_WARFARE_INFO, typeof(RpFrontierFortressWarfareInfo));
            _protoTypeMap.Add(common.ResponseId.FFORTRESS_SCORE_INFO, typeof(RpFrontierFortressScoreInfo));
            _protoTypeMap.Add(common.ResponseId.FFORTRESS_SCORE_REWARD_INFO, typeof(RpClaimFrontierFortressReward));
            _protoTypeMap.Add(common.ResponseId.UPGRADE_LEVEL_QUEST, typeof(RpUpgradeLevelQuest));

            _protoTypeMap.Add(common.ResponseId.SUM_RECHARGE_ACTIVITY_LIST, typeof(RpSumRechargeActivityInfoList));
            _protoTypeMap.Add(common.ResponseId.GROWTH_FUND_QUEST, typeof(RpGrowthFundQuest));
            _protoTypeMap.Add(common.ResponseId.CONTINUOUS_RECHARGE_QUEST, typeof(RpContinuousRechargeQuest));
            _protoTypeMap.Add(common.ResponseId.CUSTOM_ACTIVITY_INFO, typeof(RpCustomActivityInfo));
        }
    }
}
