/*
 * Drives the reward collect dialog for three reward sources chosen by the "type" entry of the open
 * parameter: daily-activity chests, kingdom quest stars and camp-war fortress rewards. OnOpen
 * stores the reward key and type, fills the grid from that source's config and sets the claim
 * button from that source's reward state. The claim click, bound once in OnRegister, sends the
 * claim request to the matching proxy. Because the click reads currentType and currentRewardKey,
 * it acts on whatever the last OnOpen stored.
 */
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class DailyActivityColloctMediator : Mediator<DailyActivityColloectDialog>
{
    private GameObject dropItemTemplate = null;
    /// <summary>
    /// Both are set by each OnOpen and read again when the claim button is clicked.
    /// </summary>
    private string currentRewardKey = string.Empty;
    private string currentType = string.Empty;
    public override void OnRegister()
    {
		base.OnRegister ();
        // Bound once at registration; the handler dispatches on currentType at click time.
        UIEventListener.Get(View.btnClickButton.gameObject).onClick = OnClickClaim;
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // The parameter must be a Dictionary<string, string> holding "reward" and "type". Any
        // other type makes "as" give null, and a missing key makes the indexer throw.
        Dictionary<string, string> paramInfo = param as Dictionary<string, string>;
        currentRewardKey = paramInfo["reward"];
        currentType = paramInfo["type"];

        switch (currentType)
        {
            case "active":
                UpdateAcitve();
                break;
            case "kingdom":
                UpdateKingdom();
                break;
            case "campwar":
                UpdateCampWarRewardInfo();
                break;
            // An unknown type fills nothing and leaves the button as it was.
            default:
                break;
        }
    }

    public void UpdateAcitve()
    {
        UpdateButtonInfo();
        UpdateAllRewardInfo();
    }

    public void UpdateKingdom()
    {
        // Turns each quest-star reward entry into a Reward, casting its type to ItemType and its
        // number to uint.
        var rewardInfo = GDSKit.daily_quest_stars.GetInstance(currentRewardKey);
        int rewardCount = rewardInfo.quest_stars_reward.Length;
        List<Reward> rewardsList = new List<Reward> ();
        for (int i = 0; i < rewardCount; ++i)
        {
            var RewardItem = rewardInfo.quest_stars_reward[i];

            Reward vo = new Reward();
            vo.type = (proto_structs.ItemType)RewardItem.type;
            vo.name = RewardItem.name;
            vo.num = (uint)RewardItem.number;
            rewardsList.Add(vo);
        }
        View.SetData (rewardsList);
        DailyKingdomQuestProxy.RewardState state = App.ProxyMgr.DailyKingdomQuestProxy.GetRewardState(currentRewardKey);
        // NOT_FINISH shows a disabled claim button, FINISH an enabled one, and COLLECTED a
        // disabled button labelled claimed. Any other state changes nothing.
        if (state == DailyKingdomQuestProxy.RewardState.NOT_FINISH)
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (state == DailyKingdomQuestProxy.RewardState.FINISH)
        {
            View.btnClickButton.isEnabled = true;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (state == DailyKingdomQuestProxy.RewardState.COLLECTED)
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claimed");
        }
    }

    /// <summary>
    /// The dialog closes and the toaster shows only inside the callback handed to each request, so
    /// the dialog stays open until the proxy invokes that callback.
    /// </summary>
    public void OnClickClaim(GameObject go)
    {
        switch (currentType)
        {
            case "active":
                App.ProxyMgr.DailyActivityProxy.RequestClaimReward(currentRewardKey, delegate ()
                {
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                    App.GUIMgr.ShowTextToaster(DI18n.T("toaster.chest.acquired"));
                });
                break;
            case "kingdom":
                App.ProxyMgr.DailyKingdomQuestProxy.ClaimDailyKingdomQuestStarReward(currentRewardKey, delegate()
                {
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                    App.GUIMgr.ShowTextToaster(DI18n.T("toaster.collect_daily_quest_star_rewards"));
                });
                break;
            case "campwar":
                App.ProxyMgr.BorderFortressProxy.ReqClaimAward(currentRewardKey, true, delegate()
                {
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                    App.GUIMgr.ShowTextToaster(DI18n.T("toaster.fortress_reward.acquired"));
                }, null);
                break;
            default:
                break;
        }

    }

    public void UpdateButtonInfo()
    {
        // Uses the same three-way mapping as the kingdom case, read from DailyActivityData's
        // reward state.
        DailyActivityData.RewardState state = DailyActivityData.GetInstance().GetRewardState(currentRewardKey);
        if (state == DailyActivityData.RewardState.UNFINISH)
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (state == DailyActivityData.RewardState.FINISH)
        {
            View.btnClickButton.isEnabled = true;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (state == DailyActivityData.RewardState.COLLECTED)
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claimed");
        }
    }

    public void UpdateAllRewardInfo()
    {
        // Converts each configured chest content entry into a Reward for the grid.
        var rewardInfo = GDSKit.dailyactivity_reward.GetInstance(currentRewardKey);

        int rewardCount = rewardInfo.dailyactivity_reward_content.Length;

        List<Reward> rewardsList = new List<Reward> ();
        for (int i = 0; i < rewardCount; ++i)
        {
            var RewardItem = rewardInfo.dailyactivity_reward_content[i];

            Reward vo = new Reward();
            vo.type = (ItemType)RewardItem.reward_type;
            vo.name = RewardItem.reward_name;
            vo.num = (uint)RewardItem.item_quantity;
			rewardsList.Add(vo);
        }
        View.SetData (rewardsList);
    }

    private void UpdateCampWarRewardInfo()
    {
        // The camp-war reward uses its id field as the Reward name.
        var rewardInfo = GDSKit.border_fortress_reward.GetInstance(currentRewardKey);

        List<Reward> rewardsList = new List<Reward> ();
        for (int i = 0; i < rewardInfo.rewards.Length; ++i)
        {
            Reward vo = new Reward();
            var RewardItem = rewardInfo.rewards[i];
            vo.type = (ItemType)RewardItem.type;
            vo.name = RewardItem.id;
            vo.num = (uint)RewardItem.number;
            rewardsList.Add(vo);
        }
        View.SetData (rewardsList);
        // BorderFortressProxy reports its state with DailyActivityData's RewardState enum, so the
        // same button mapping applies.
        DailyActivityData.RewardState state = App.ProxyMgr.BorderFortressProxy.GetRewardState(currentRewardKey);
        if (state == DailyActivityData.RewardState.UNFINISH)
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (state == DailyActivityData.RewardState.FINISH)
        {
            View.btnClickButton.isEnabled = true;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (state == DailyActivityData.RewardState.COLLECTED)
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claimed");
        }
    }

}
