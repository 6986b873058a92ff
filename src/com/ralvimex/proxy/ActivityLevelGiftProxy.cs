/*
 * Caches the server's level-quest, growth-fund and custom-activity messages and answers questions
 * about them. Three socket listeners, added in DoInit and removed in DoDestroy, replace the stored
 * message on each response. The two quest handlers also rebuild a per-quest status map, count
 * claimed and completed quests, and then post an event for the activity mediators. The Req methods
 * only send requests and change no cached state. The count-based checks feed the activity tab
 * hints and the all-claimed queries.
 */
using System.Collections.Generic;
using System;
using proto_structs;
using common;

namespace com.ralvimex.proxy {

    public class ActivityLevelGiftProxy : Proxy {

        private RpUpgradeLevelQuest upgradeQuest;
        /// <summary>
        /// Number of quests with CLAIMED status in the last message; it equals the quest count when
        /// every quest was claimed.
        /// </summary>
        private int claimedLevelQuestCount;
        /// <summary>
        /// Number of quests with COMPLTED status in the last message; any value above zero makes
        /// CanClaimUpgradeQuest true.
        /// </summary>
        private int upgradeQuestCanClaimCount;

        private RpGrowthFundQuest growthFundQuest;
        private int claimedGrowthQuestCount;
        private int growthFundCanClaimCount;

        private RpCustomActivityInfo customInfo;
        /// <summary>
        /// Maps quest id to status and is rebuilt on each response; if a quest id repeats, the
        /// later status wins.
        /// </summary>
        private Dictionary<int, UpgradeLevelQuestStatus> upgradeLevelQuestState = new Dictionary<int, UpgradeLevelQuestStatus>();
        private Dictionary<int, GrowthFundQuestStatus> growthFundQuestState = new Dictionary<int, GrowthFundQuestStatus>();
        /// <summary>
        /// Starts at -1 so the first GetFundTotalAwardGold call computes the total.
        /// </summary>
        private int fundTotalAwardGold = -1;

        public ActivityLevelGiftProxy() {

        }

        public override void DoInit() {
            RegistNetWorkHandle();
        }

        public override void DoDestroy() {
            UnregisterNetWorkHandle();
        }

        private void RegistNetWorkHandle() {
            App.SocketMgr.AddListener(ResponseId.UPGRADE_LEVEL_QUEST, OnRecvLevelQuest);
            App.SocketMgr.AddListener(ResponseId.CUSTOM_ACTIVITY_INFO, OnRecvCustomInfo);
            App.SocketMgr.AddListener(ResponseId.GROWTH_FUND_QUEST, OnRecvGrowthFoundQuest);
        }

        private void UnregisterNetWorkHandle() {
            App.SocketMgr.RmListener(ResponseId.UPGRADE_LEVEL_QUEST, OnRecvLevelQuest);
            App.SocketMgr.RmListener(ResponseId.CUSTOM_ACTIVITY_INFO, OnRecvCustomInfo);
            App.SocketMgr.RmListener(ResponseId.GROWTH_FUND_QUEST, OnRecvGrowthFoundQuest);
        }

        public RpUpgradeLevelQuest UpgradeLevelQuest {
            get { return upgradeQuest; }
        }

        private void OnRecvLevelQuest(object param) {
            // The counters are reset before the loop so each message is counted on its own. For
            // example, statuses CLAIMED, COMPLTED, CLAIMED give 2 claimed and 1 claimable.
            this.claimedLevelQuestCount = 0;
            this.upgradeQuestCanClaimCount = 0;
            upgradeQuest = (RpUpgradeLevelQuest)param;
            upgradeLevelQuestState.Clear();
            for (int i = 0; i < upgradeQuest.quests.Count; i++) {
                var quest = upgradeQuest.quests[i];
                upgradeLevelQuestState[(int)quest.questId] = quest.status;
                if (quest.status == UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_CLAIMED) {
                    this.claimedLevelQuestCount++;
                } else if (quest.status == UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_COMPLTED) {
                    this.upgradeQuestCanClaimCount++;
                }
            }
            // Posted after the counters are updated, so hint checks made by listeners see the new
            // counts.
            App.EventMgr.Post(EventId.RecvUpgradeLevelQuest, upgradeQuest);
        }

        public RpGrowthFundQuest FundQues {
            get { return growthFundQuest; }
        }

        private void OnRecvGrowthFoundQuest(object param) {
            growthFundQuest = (RpGrowthFundQuest)param;
            growthFundQuestState.Clear();
            claimedGrowthQuestCount = 0;
            // Reset together with the claimed count so each message is counted on its own, as for
            // level quests.
            growthFundCanClaimCount = 0;
            for (int i = 0; i < growthFundQuest.quests.Count; i++) {
                var quest = growthFundQuest.quests[i];
                growthFundQuestState[(int)quest.questId] = quest.status;
                if (quest.status == GrowthFundQuestStatus.GROWTHFUND_STATUS_CLAIMED) {
                    this.claimedGrowthQuestCount++;
                } else if (quest.status == GrowthFundQuestStatus.GROWTHFUND_STATUS_COMPLTED) {
                    this.growthFundCanClaimCount++;
                }
            }

            // Posted last, after the cache and counts are updated, which the growth-fund
            // mediator's refill reads.
            App.EventMgr.Post(EventId.RecvGrowthQuest, growthFundQuest);
        }

        public RpCustomActivityInfo CustomInfo {
            get {
                return customInfo;
            }
        }

        private void OnRecvCustomInfo(object param) {
            // The title and content keys are replaced in place by their translated text, so the
            // stored message holds display strings.
            customInfo = param as RpCustomActivityInfo;
            customInfo.title = DI18n.T(customInfo.title);
            customInfo.content = DI18n.T(customInfo.content);
        }

        public bool HasCustomInfo() {
            if (customInfo == null) {
                return false;
            }
            long serverTime = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            // Counts as active while server time is at or before endAt; with endAt 1000 and server
            // time 1000 it is still active.
            if (serverTime > customInfo.endAt) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the claim with the request's own sequence number; success and failure go only to
        /// the caller's callbacks.
        /// </summary>
        public void ReqSendClaimedLevelQuestAward(uint quest_id, SocketMgr.SuccessCallback scb, SocketMgr.FailCallbak fcb) {
            RqClaimUpgradeLevelQuest req = RequestVO.Create<RqClaimUpgradeLevelQuest>();
            req.questId = quest_id;
            App.SocketMgr.SendProto(RequestId.H_CLAIM_UPGRADE_LEVEL_QUEST,
              req.rqData.seqNum,
              req, true, scb, fcb);
        }

        public void ReqActiveGrowthFund(SocketMgr.SuccessCallback scb, SocketMgr.FailCallbak fcb) {
            RqData req = RequestVO.CreateEmpty();
            // The empty request carries no fields, only a sequence number.
            App.SocketMgr.SendProto(RequestId.H_POST_ACTIVATE_GROWTH_FUND, req.seqNum, req, true, scb, fcb);
        }

        public void ReqClaimGrowthFundQuest(uint questId, SocketMgr.SuccessCallback scb, SocketMgr.FailCallbak fcb) {
            var req = RequestVO.Create<RqClaimGrowthFundQuest>();
            req.questId = questId;
            App.SocketMgr.SendProto(RequestId.H_POST_CLAIM_GROWTH_FUND_QUEST, req.rqData.seqNum, req, true, scb, fcb);
        }

        public bool CheckIsClaimedAllUpgradeQuest() {
            // No message yet counts as all claimed.
            if (upgradeQuest == null) {
                return true;
            }
            // Compares counts, not ids: 5 quests with 5 claimed gives true, and 5 with 4 claimed
            // gives false.
            if (claimedLevelQuestCount == upgradeQuest.quests.Count) {
                return true;
            }
            return false;
        }

        public bool IsFundQuestActive() {
            if (growthFundQuest == null) {
                return false;
            }
            return growthFundQuest.isActivate;
        }

        public bool CheckIsClaimedAllGrowthQuest() {
            if (growthFundQuest == null) {
                // Like the level quests, an empty cache counts as all claimed.
                return true;
            }
            if (claimedGrowthQuestCount == growthFundQuest.quests.Count) {
                return true;
            }
            return false;
        }

        public bool CanClaimUpgradeQuest() {
            return this.upgradeQuestCanClaimCount > 0;
        }

        public bool CanClaimGrowthFundQuest() {
            // Claimable fund quests count only after the fund is activated; before that, even a
            // positive completed count gives false.
            if (!IsFundQuestActive()) {
                return false;
            }
            return this.growthFundCanClaimCount > 0;
        }

        public int GetFundTotalAwardGold() {
            // Adds fund_gold for each growth_fund row that Find passes to the callback. A positive
            // total is cached; a total of zero or less is computed again on each call.
            if (fundTotalAwardGold <= 0) {
                fundTotalAwardGold = 0;
                GDSKit.growth_fund.Find((g) => {
                    fundTotalAwardGold += g.fund_gold;
                    return true;
                });
            }
            return fundTotalAwardGold;
        }
    }
}
