/*
 * Connects QuestView to the quest proxy and to UI events. OnRegister assigns the view's handlers
 * and listens for QuestsReceived; OnOpen then takes the starting quest from its parameter, sets
 * the type, initialises the view and fills it. OnQuestsReceived is the one refresh path: it shows
 * at most ten quests of curType, keeps or picks a selection, or closes the event menu when there
 * are none. A type change and a claim both clear curQuest first, which decides which quest becomes
 * selected next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;
using static GDSKit.quest;

public class QuestViewMediator : Mediator<QuestView>
{
    public override void OnRegister()
    {
        base.OnRegister();

        // Refreshes the list whenever quest data arrives.
        AddListener(EventId.QuestsReceived, OnQuestsReceived);

        // Runs before OnOpen calls Init, so the row click handler is already set when the first
        // rows are created.
        AddListeners();
    }

    public override void OnOpen(object param)
    {
        // param must be an object[] with a non-null Quest at index 1, because its type is read on
        // the next line.
        object[] ps = param as object[];
        View.curQuest = ps[1] as Quest;
        // Set before Init, because the view picks its initially checked toggle from curType.
        View.curType = View.curQuest.type;

        View.Init();

        OnQuestsReceived(null);
    }

    #region Handlers

    private void AddListeners()
    {
        View.changeQuestTypeHandler = ChangeQuestType;
        View.openQuestDetailHandler = OpenQuestDetail;
        View.afterAttachHdl = AfterAttach;

        UIEventListener.Get(View.btnClaim.gameObject).onClick += ClaimReword;
        UIEventListener.Get(View.btnGuide.gameObject).onClick += GuideQuest;
    }

    private void AfterAttach()
    {
        SetFooter();
    }

    private void SetFooter()
    {
        if (View.setFooterHdl != null)
        {
            EventMenuFooter.FooterInfo footerInfo = new EventMenuFooter.FooterInfo();
            footerInfo.title = DI18n.T("common.quest_complete");
            // The footer text is fixed at "0/0" and is not computed from quest data.
            footerInfo.desc = "0/0";
            View.setFooterHdl(footerInfo);
        }
    }

	private void ChangeQuestType(object param)
	{
        // param is a QuestType name taken from the toggle map; clearing curQuest makes the refresh
        // select the first quest of the new type.
        View.curType = (Quest.QuestType)Enum.Parse(typeof(Quest.QuestType), param.ToString());
        View.curQuest = null;
        OnQuestsReceived(null);
	}

    private void OpenQuestDetail(GameObject go)
    {
        QuestItem itemScript = go.GetComponent<QuestItem>();
        // Clicking the row that is already selected does nothing; otherwise the detail panel
        // changes, and the reload lets UpdateItemData mark the new row.
        if (View.curQuest != null && View.curQuest.questId == itemScript.vo.questId) return;
        View.curQuest = itemScript.vo;
        View.OpenQuestDetail();
        View.questList.ReloadData();
    }

    private void ClaimReword(GameObject go)
    {
        Quest quest = View.curQuest;
        View.curQuest = null;

        // Exp and level are read before the server call, so the toaster starts from the values the
        // player had before claiming.
        ulong totExp = App.ProxyMgr.PlayerProxy.player.exp;
        uint level = App.ProxyMgr.PlayerProxy.player.level;
        if (quest == null) return;

        // The success callback builds the reward toaster; the failure callback does nothing.
        App.ProxyMgr.QuestProxy.ClaimReward(quest.questId, delegate()
        {
            RewardToaster.QuestRewardToasterInfo info = new RewardToaster.QuestRewardToasterInfo();
            info.currentExp = totExp;
            info.currentLevel = level;

            info.title = DI18n.T("toaster.claim_quest_reward");

            List<string> generals = new List<string>();

            foreach (composed_drop_content item in quest.questGDS.drop_content)
            {
                // Only unit, equipment and pet drops become icons in the toaster; general drops
                // are collected by name for their own toasters.
                if (item.drop_type == (int)ItemType.ITEM_UNIT_NORMAL
                    || item.drop_type == (int)ItemType.ITEM_EQUIPMENT
                    || item.drop_type == (int)ItemType.ITEM_PET)
                {
                    Reward reward = new Reward();
                    reward.type = (ItemType)item.drop_type;
                    reward.name = item.drop_name;
                    reward.num = (uint)item.drop_quantity;
                    
                    DropItemVO vo = RewardParse.GetDropItemInfo(reward, DropItemVO.DropStyle.CountBelowIcon);
                    info.dropVOs.Add(vo);

                    if (reward.type == ItemType.ITEM_GENERAL)
                    {
                        generals.Add(reward.name);
                    }
                }

                if (item.drop_type == (int)ItemType.ITEM_GENERAL)
                {
                    generals.Add(item.drop_name);
                }
            }

            info.goldReward = QuestProxy.GetResRewardByQuestGDS(quest.questGDS, ItemType.ITEM_GOLD);
            info.silverReward = QuestProxy.GetResRewardByQuestGDS(quest.questGDS, ItemType.ITEM_SILVER);
            info.foodReward = QuestProxy.GetResRewardByQuestGDS(quest.questGDS, ItemType.ITEM_FOOD);
            info.woodReward = QuestProxy.GetResRewardByQuestGDS(quest.questGDS, ItemType.ITEM_WOOD);
            info.expReward = quest.questGDS.quest_reward_exp;

            App.GUIMgr.ShowToaster(info);

            // Shows one general toaster for each general name, queued after the main reward
            // toaster.
            foreach (var item in generals)
            {
                App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(item));
            }

        },delegate() {
			
		});
    }

    /// <summary>
    /// 去任务指引
    /// </summary>
    /// <param name="go"></param>
    private void GuideQuest(GameObject go)
    {
        App.TaskMgr.Exec(new QuestGuideTask(View.curQuest).Exec());
    }

    #endregion

    private void OnQuestsReceived(object param)
    {
        // Takes at most the first ten quests of the current type; for example, 14 quests become
        // indices 0 to 9.
        List<Quest> tmp = App.ProxyMgr.QuestProxy.GetAllQuestsByType(View.curType);
        if(tmp.Count > 10)
            tmp = tmp.GetRange(0, 10);

        if (tmp.Count > 0)
        {
            // An existing selection is kept; otherwise the first quest becomes selected.
            if (View.curQuest == null)
                View.curQuest = tmp[0];
            View.SetData(tmp);
            View.OpenQuestDetail();
        }
        else
        {
            View.curQuest = null;
            View.SetData(new List<Quest>());
            
            // With no quests of this type left, the lists are emptied and the whole event menu
            // closes.
            App.GUIMgr.MainChrome.CloseEventMenu();
        }
        View.questList.ResetPosition();
    }
}
