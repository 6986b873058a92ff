/*
 * Drives the level-gift view from ActivityLevelGiftProxy. On open it initialises the view, passes
 * the claim callback and fills the view from the cached level quests. RecvUpgradeLevelQuest events
 * refill it later. Claiming a completed quest sends a request. On success it builds reward
 * toasters from the player_level row whose id equals the quest id.
 */
using System.Collections.Generic;
using proto_structs;
using UnityEngine;
using com.ralvimex.proxy;

public class ActivityLeveGiftMediator : Mediator<ActivityLeveGiftView> {

    public ActivityLeveGiftMediator() {

    }

    public override void OnRegister() {
        base.OnRegister();
        this.AddListener(EventId.RecvUpgradeLevelQuest, OnRecvLevelUpgradeQuest);
    }

    public override void OnOpen(object param) {
        base.OnOpen(param);
        // Init wires the list handlers and must run before SetData reloads the list.
        View.Init();
        var data = App.ProxyMgr.ActivityLevelGiftProxy.UpgradeLevelQuest;
        // The callback is set before SetData so that rows updated during the reload copy this
        // handler.
        View.hdlCliamClicked = ClaimQuestHandler;
        if (data != null) {
            View.SetData(data.quests);
        }
    }

    public override void OnOpened() {
        base.OnOpened();
    }

    public override void OnBeforeRemove() {
        base.OnBeforeRemove();
    }

    public override void OnRemove() {
        base.OnRemove();
    }

    private void OnRecvLevelUpgradeQuest(object param) {
        RpUpgradeLevelQuest data = (RpUpgradeLevelQuest)param;
        if (data != null) {
            View.SetData(data.quests);
        }
    }

    private void ClaimQuestHandler(UpgradeLevelQuest quest) {
        // Only completed quests are claimed; null or any other status returns without a request.
        if (quest == null || quest.status != UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_COMPLTED) {
            return;
        }
        App.ProxyMgr.ActivityLevelGiftProxy.ReqSendClaimedLevelQuestAward(quest.questId,
          () => {
              // The quest id doubles as the player_level key. If no row is found, every toaster is
              // skipped even though the claim succeeded.
              GDSKit.player_level data = GDSKit.player_level.GetInstance((int)quest.questId);
              if (data == null) {
                  return;
              }
              RewardToaster.MailAttachmentToasterInfo attachmentInfo = new RewardToaster.MailAttachmentToasterInfo();
              attachmentInfo.title = DI18n.T("toaster.claim_login_reward");
              // Names of general drops are collected so each one gets its own GainGeneralToaster
              // after the combined reward toaster.
              List<string> generalNames = new List<string>();
              var dropVOs = RewardParse.GetDropItems(data.level_reward, DropItemVO.DropStyle.CountBelowIcon);
              for (int i = 0; i < dropVOs.Length; ++i) {
                  var dropVO = dropVOs[i];
                  if (dropVO.mDropType == DropItemVO.DropType.GENERAL) {
                      generalNames.Add(dropVO.mGeneralInfo.name);
                  }
              }
              attachmentInfo.dropVOs.AddRange(dropVOs);
              App.GUIMgr.ShowToaster(attachmentInfo);
              for (int i = 0; i < generalNames.Count; ++i) {
                  App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(generalNames[i]));
              }
          },
          () => {
          }
        );
    }
}
