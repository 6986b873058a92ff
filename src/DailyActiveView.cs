/*
 * Shows the daily-activity score, a progress bar with reward chests placed along it, and a
 * scrolling list of activity quests. InitView builds the list and chests, sets the static text and
 * asks the proxy for the quest list. UpdateView then refreshes the score, progress and chest
 * states from DailyActivityData. Each quest's goto button calls OnClickGuild, which runs
 * hdlCloseDialog and then opens the matching screen or switches to the map scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class DailyActiveView : MonoBehaviour
{
    public UILabel lblCurrentScoreText;
    public UILabel lblCurrentScore;
    public UILabel lblTips;
    public ListView activityList;
    public UIProgressBar progressActivityScore;

    public GameObject boxRoot;
    public GameObject boxTemplate;
    public GameObject itemTemplate;
    /// <summary>
    /// Optional callback run before navigating away from the view.
    /// </summary>
    public Action hdlCloseDialog;


    /// <summary>
    /// Holds list rows handed back by the ListView, deactivated and waiting for reuse.
    /// </summary>
    private Queue<GameObject> mPool = new Queue<GameObject>();
    /// <summary>
    /// Chests in config level order, which lets UpdateAllInfo mark the last one.
    /// </summary>
    private List<DailyActivityRewardItem> rewardBoxList = new List<DailyActivityRewardItem>();

    public void InitView()
    {
        InitList();
        InitBox();
        InitText();
        App.ProxyMgr.DailyActivityProxy.RequestActivityQuestList();
    }
    public void UpdateView()
    {
        UpdateAllInfo();
    }
    public void RegisterEvent()
    {

    }
    /// <summary>
    /// The dialog is closed even for activities that lead nowhere: several cases, and any unknown
    /// name, only break.
    /// </summary>
    public void OnClickGuild(string activityName)
    {
        if (hdlCloseDialog != null)
        {
            hdlCloseDialog();
        }
        switch (activityName)
        {
           case "dailyactivity_build":
               break;
           case "dailyactivity_general_level":
               App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.GeneralView, null, false);
               break;
           
           case "dailyactivity_general_enhance":
               App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.GeneralView, null, false);
               break;
           case "dailyactivity_general_skill_level":
               App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.GeneralView, null, false);
               break;

            
            case "dailyactivity_luckydraw":
               App.GUIMgr.OpenDialog(GUIDialogId.LuckyDraw, null, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
                break;
            case "dailyactivity_train":
                BuildingInfoDisplayVO buildingInfo = new BuildingInfoDisplayVO();
                // Training opens on the infantry camp, whose building name is passed in lower
                // case.
                buildingInfo.name = BuildingType.InfantryCamp.ToString().ToLower();

                App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.TroopTrainingView, buildingInfo, false);
                break;
           case "dailyactivity_pve":

                // Switches to the map scene only when it is not already loaded; otherwise nothing
                // further happens.
                if (!App.SceneMgr.IsInMapScene)
                {
                    GameUtils.SwitchToMapScene(null, null, null, null, null);
                }
               break;
           case "dailyactivity_pvp":
               if (!App.SceneMgr.IsInMapScene)
               {
                   GameUtils.SwitchToMapScene(null, null, null, null, null);
               }
               break;
           case "dailyactivity_city_gather_resource":
               break;
           case "dailyactivity_world_gather_resource":
               if (!App.SceneMgr.IsInMapScene)
               {
                   GameUtils.SwitchToMapScene(null, null, null, null, null);
               }
               break;
           case "dailyactivity_alliance_help":
               break;
           default:
               break;
        }
    }

    public void InitText()
    {
        lblCurrentScoreText.text = DI18n.T("dailyactivity.currentscore");
        lblTips.text = DI18n.T("dailyactivity.resettime");
    }

    /// <summary>
    /// Reward ids are built as dailyactivity_reward_level_1 up to the count, so the config levels
    /// must be numbered from 1 with no gaps.
    /// </summary>
    public void InitBox()
    {
        int count = GDSKit.dailyactivity_reward.GetCount();
        GUIAnchor anchor = boxRoot.GetComponent<GUIAnchor>();
        var width = anchor.Width;
        float fOffsetX = 0;

        rewardBoxList.Clear();
        // Clearing the list and children first stops a repeat call from adding duplicate chests.
        Utils.DestroyAllChildren(boxRoot);
        for (int i = 0; i < count; i++)
        {
            var rewardInfo = GDSKit.dailyactivity_reward.GetInstance("dailyactivity_reward_level_" + (i+1).ToString());
            // Places each chest along the bar in proportion to its required score, for example
            // width 600, need 50 and total 100 give 300.
            fOffsetX = (width * rewardInfo.need_dailyactivity_score) / DailyActivityData.GetInstance().TotalScore;

            GameObject go = GameObject.Instantiate(boxTemplate) as GameObject;
            DailyActivityRewardItem item = go.GetComponent<DailyActivityRewardItem>();
            GUIAnchor _anchor = go.GetComponent<GUIAnchor>();
            // Shifts left by half the chest width so the chest is centred on its score, for
            // example 300 minus half of 80 gives 260.
            fOffsetX -= _anchor.Width * 0.5f;
            _anchor.Position = new Vector2(fOffsetX,0);
            item.GdsInfo = rewardInfo;
            rewardBoxList.Add(item);
            item.lblScore.text = rewardInfo.need_dailyactivity_score.ToString();

            UIEventListener.Get(go).onClick = item.OnClickReward;
            Utils.AddChildAndReset(boxRoot, go);
            // Forces the anchor to apply the new position straight away.
            _anchor.SetDirty();
            _anchor.ForceUpdateLayouts();
            _anchor.UpdateToAnchor();
        }
    }

    public void InitList()
    {

        // Reuses a pooled row before instantiating a new one from the template.
        activityList.getItemHandler = (int index) =>
        {
            GameObject item = null;
            if (mPool.Count > 0)
            {
                item = mPool.Dequeue();
            }
            else
            {
                item = GameObject.Instantiate(itemTemplate) as GameObject;
                DailyActivityItem activityItem = item.GetComponent<DailyActivityItem>();
                
            }
            item.SetActive(true);
            return item;
        };
        activityList.returnItemHandler = (item, index) =>
        {
            item.SetActive(false);
            mPool.Enqueue(item);

            DailyActivityItem _item = item.GetComponent<DailyActivityItem>();

        };
        activityList.getItemCountHandler = () =>
        {
            return DailyActivityData.GetInstance().DailyActivityList.Count;
        };
        // Every row reports the template's height, so all rows are the same size.
        activityList.getItemHeightHandler = (index) =>
        {
            DailyActivityItem item = itemTemplate.GetComponent<DailyActivityItem>();

            GUIAnchor anchor = item.GetComponent<GUIAnchor>();
            
            return anchor.Height;
        };
        activityList.updateItemDataHandler = (item, index) =>
        {
            DailyActivityItem template = item.GetComponent<DailyActivityItem>();
            var questInfo = DailyActivityData.GetInstance().DailyActivityList[index];
            template.SetData(questInfo);
            // Rebound on each update; the = replaces any earlier handler, and the lambda captures
            // this row's quest.
            UIEventListener.Get(template.btnGoto.gameObject).onClick = (go) => {
                OnClickGuild(questInfo.dailyactivity_name); 
            };
        };
        activityList.ReloadData();
        activityList.ResetPosition();
    }
    public void UpdateAllInfo()
    {
        lblCurrentScoreText.text = DI18n.T("dailyactivity.currentscore");
        GUIAnchor anchor = lblCurrentScoreText.gameObject.GetComponent<GUIAnchor>();
        if (anchor != null)
        {
            anchor.SetDirty();
        }
        lblCurrentScore.text = DailyActivityData.GetInstance().CurrentScore.ToString();
        // Multiplying by 1.0f makes the division floating point, so 30 of 120 gives 0.25.
        progressActivityScore.value = DailyActivityData.GetInstance().CurrentScore * 1.0f / DailyActivityData.GetInstance().TotalScore;
        for (int i = 0; i < rewardBoxList.Count; i++)
        {
            DailyActivityRewardItem boxItem = rewardBoxList[i];
            // The second argument is true only for the last chest in the list.
            boxItem.SetData(DailyActivityData.GetInstance().GetRewardState(boxItem.GdsInfo.dailyactivity_reward_name), i == rewardBoxList.Count - 1);
        }
    }


}
