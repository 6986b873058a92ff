/*
 * Drives the daily kingdom quest panel, reading all state from DailyKingdomQuestProxy. InitView
 * builds one reward box per star tier along a bar, fills the labels, buttons and three quest
 * slots, and records where star animations start. UpdateView and HeartBeatUpdate both re-run
 * UpdateInfo to refresh everything. A quest slot that awards stars calls back into
 * ShowStarAnimation. That call drives a frame-by-frame coroutine that flies pooled star objects
 * from the slot to a fixed target while an award effect plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using GDSKit;
using System;

public class DailyQuestView : MonoBehaviour
{
    public GameObject boxRoot;
    public UILabel lblTotalStarText;
    public UILabel lblAcceptedQuestText;
    public UILabel lblTotalStar;
    public UILabel lblAccetedQuest;
    public UILabel lblTips;
    public UIProgressBar progressStar;
    public GameObject awardEffect;

    public UIButton btnRefreshAdvance;
    public UIButton btnRefreshFree;
    public UIButton btnRefreshNormal;
    public UILabel lblRefreshAdvance;
    public UILabel lblRefreshFree;
    public UILabel lblRefreshNormal;
    public UILabel lblVIPTips;
    public GameObject advanceCost;
    public UILabel lblFreeTimes;
    public UILabel lblRefreshNormalCost;
    public UILabel lblRefreshAdvanceCost;

    public DailyKingdomQuestItem[] quest;
    public TooltipBtn tooltipButton;

    /// <summary>
    /// Filled by InitBox and walked by UpdateInfo, so InitBox must run first or no box states are
    /// refreshed.
    /// </summary>
    private List<DailyKingdomQuestRewardItem> rewardBoxList = new List<DailyKingdomQuestRewardItem>();
    public DropItem dropItemTemplate;
    public GameObject boxTemplate;

    public GameObject starObj;
    /// <summary>
    /// Set per ShowStarAnimation call; the animation coroutine takes a copy of it, as its own
    /// count, when it starts.
    /// </summary>
    private int starShowNum;
    /// <summary>
    /// Time accumulator for spacing stars. It is a field, so leftover time carries into the next
    /// animation.
    /// </summary>
    private float val;
    /// <summary>
    /// Key into startPos; it must be 0, 1 or 2, or the startPos lookup throws KeyNotFoundException.
    /// </summary>
    private int currShowIndex;

    public Transform starAnimRoot;

    #region animation
    Vector3 tartgetPos = new Vector3(190f, 190f, 0f);

    float interval = 0.09f;
    float duration = 0.4f;

    Dictionary<int, Vector3> startPos = new Dictionary<int, Vector3>();
    Queue<GameObject> starsPool = new Queue<GameObject>();
    #endregion

    /// <summary>
    /// Order matters: InitBox fills rewardBoxList before UpdateInfo reads it, and InitStartPos must
    /// run before any star animation looks up a start position.
    /// </summary>
    public void InitView()
    {
        InitBox();
        UpdateInfo();
        InitStartPos();
    }

    public void UpdateInfo()
    {
        tooltipButton.msg = DI18n.T("hints.daily_quest");

        lblRefreshNormalCost.text = parameter.GetInstance("daily_quest_nomal_refresh_price").parameter_value;
        lblRefreshAdvanceCost.text = parameter.GetInstance("daily_quest_auto_refresh_legend_price").parameter_value;
        
        lblTotalStarText.text = DI18n.T("dialog.daily_quest.collected_stars");
        lblTotalStar.text = App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestAcquireStar().ToString();
        lblTotalStarText.gameObject.GetComponent<GUIAnchor>().SetDirty();
        lblAcceptedQuestText.text = DI18n.T("dialog.daily_quest.collected_quests");
        lblAccetedQuest.text = App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestAcceptedCount().ToString() + 
                                "/" + 
                                App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestMaxAcceptedCount().ToString();
        lblAcceptedQuestText.gameObject.GetComponent<GUIAnchor>().SetDirty();
        lblTips.text = DI18n.T("dialog.daily_quest.daily_refresh");
        // Fraction of the total reward stars collected. For example, 20 of 60 gives about 0.33.
        // Multiplying by 1f forces float division.
        progressStar.value = App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestAcquireStar() * 1f / App.ProxyMgr.DailyKingdomQuestProxy.GetTotalRewardStars();

        lblRefreshAdvance.text = DI18n.T("button.all_legendary");
        lblRefreshFree.text = DI18n.T("button.free_refresh");
        lblRefreshNormal.text = DI18n.T("button.refresh");
        lblFreeTimes.text = DI18n.T("dialog.daily_quest.free_times") + App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomFreeRefreshTimes().ToString();

        Dictionary<string, System.Object> argsDic = new Dictionary<string, System.Object>();
        argsDic.Add("vip_level", App.ProxyMgr.DailyKingdomQuestProxy.GetAdvanceRefreshNeedVIP());
        lblVIPTips.text = DI18n.T("dialog.daily_quest.all_legendary_vip_limit", argsDic);

        // The legendary refresh is enabled only at or above the required VIP level. Below it, the
        // VIP hint shows in place of the cost.
        bool isVIPSatisfied = App.ProxyMgr.VIPProxy.VIPLevel() >= App.ProxyMgr.DailyKingdomQuestProxy.GetAdvanceRefreshNeedVIP();
        btnRefreshAdvance.isEnabled =  isVIPSatisfied;
        lblVIPTips.gameObject.SetActive(!isVIPSatisfied);
        advanceCost.gameObject.SetActive(isVIPSatisfied);
        // The free and paid refresh buttons are mutually exclusive: one free refresh left shows
        // the free button, and zero shows the paid one.
        btnRefreshFree.gameObject.SetActive(App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomFreeRefreshTimes() > 0);
        btnRefreshNormal.gameObject.SetActive(App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomFreeRefreshTimes() <= 0);

        for (int index = 0; index < rewardBoxList.Count; index++)
        {
            DailyKingdomQuestRewardItem item = rewardBoxList[index];
            item.SetData(App.ProxyMgr.DailyKingdomQuestProxy.GetRewardState(item.GdsInfo.quest_stars_name));
        }

        // Assumes the quest array holds at least three slots. Each slot gets ShowStarAnimation as
        // its star callback.
        for (var i = 0; i < 3; ++i)
            quest[i].SetData(App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestInfoByIndex(i), dropItemTemplate, ShowStarAnimation);
    }

    public void InitBox()
    {
        List<daily_quest_stars> rewardInfo = App.ProxyMgr.DailyKingdomQuestProxy.GetAllRewardInfo();
        int count = rewardInfo.Count;

        GUIAnchor parentAnchor = boxRoot.GetComponent<GUIAnchor>();
        float xOffset = 0f;
        rewardBoxList.Clear();

        // Clears earlier boxes so that calling InitBox again does not stack duplicates.
        Utils.DestroyAllChildren(boxRoot);

        for (int i = 0; i < count; i++)
        {
            // Tier data is looked up by a key built from the 1-based tier number; the count comes
            // from GetAllRewardInfo.
            daily_quest_stars gds = daily_quest_stars.GetInstance("queststars_reward_level_" + (i + 1).ToString());
            // Places the box in proportion to its star threshold along the bar. For example, width
            // 600 and 20 of 60 stars gives 200.
            xOffset = parentAnchor.Width * gds.quest_stars / App.ProxyMgr.DailyKingdomQuestProxy.GetTotalRewardStars();

            GameObject instance = (GameObject)GameObject.Instantiate(boxTemplate);
            DailyKingdomQuestRewardItem box = instance.GetComponent<DailyKingdomQuestRewardItem>();
            GUIAnchor curAnchor = instance.GetComponent<GUIAnchor>();

            // Shifts left by half the box width so the box is centred on that point. With an
            // 80-wide box, 200 becomes 160.
            xOffset -= curAnchor.Width * 0.5f;
            curAnchor.Position = new Vector2(xOffset, 0f);
            box.GdsInfo = gds;
            rewardBoxList.Add(box);
            box.lblScore.text = gds.quest_stars.ToString();
            UIEventListener.Get(instance).onClick = box.OnClickReward;
            
            Utils.AddChildAndReset(boxRoot, instance);

            // Forces the anchor to lay out now, so the position just set takes effect.
            curAnchor.SetDirty();
            curAnchor.ForceUpdateLayouts();
            curAnchor.UpdateToAnchor();
        }
    }
    
    public void UpdateView()
    {
        UpdateInfo();
    }

    public void HeartBeatUpdate()
    {
        UpdateInfo();
    }

	/// <summary>
	/// Handlers are assigned with =, not +=, so calling this again replaces them rather than
	/// stacking them.
	/// </summary>
	public void RegisterEvent ()
    {
        UIEventListener.Get(btnRefreshAdvance.gameObject).onClick = (go) =>
        {
            if (!App.ProxyMgr.DailyKingdomQuestProxy.KingdomQuestCanRefresh())
            {
                return;
            }

            // The price comes from the same parameter shown in lblRefreshAdvanceCost. int.Parse
            // throws FormatException if the value is not integer text.
            if (!App.ProxyMgr.PlayerProxy.IsEnoughGold(int.Parse(parameter.GetInstance("daily_quest_auto_refresh_legend_price").parameter_value)))
            {
                return;
            }

            App.ProxyMgr.DailyKingdomQuestProxy.RefreshDailyKingdomQuest(DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_ADV);
        };

        UIEventListener.Get(btnRefreshFree.gameObject).onClick = (go) =>
        {
            if (!App.ProxyMgr.DailyKingdomQuestProxy.KingdomQuestCanRefresh())
            {
                return;
            }

            // The free refresh sends the NORMAL type, like the paid one, but skips the gold check.
            App.ProxyMgr.DailyKingdomQuestProxy.RefreshDailyKingdomQuest(DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_NORMAL);
        };

        UIEventListener.Get(btnRefreshNormal.gameObject).onClick = (go) =>
        {
            if (!App.ProxyMgr.DailyKingdomQuestProxy.KingdomQuestCanRefresh())
            {
                return;
            }

            if (!App.ProxyMgr.PlayerProxy.IsEnoughGold(int.Parse(parameter.GetInstance("daily_quest_nomal_refresh_price").parameter_value)))
            {
                return;
            }

            App.ProxyMgr.DailyKingdomQuestProxy.RefreshDailyKingdomQuest(DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_NORMAL);
        };
	}

    void InitStartPos()
    {
        startPos.Clear();

        for (int index = 0; index < 3; index++)
        {
            // One start point per quest slot, 531 apart: x is 295, 826 and 1357, all at y -294.
            startPos.Add(index, new Vector3(295f + index * 531, -294f, 0f));
        }   
    }

    /// <summary>
    /// Reuses a pooled star when one is available. A new star is parented under starAnimRoot once,
    /// and pooled stars keep that parent.
    /// </summary>
    GameObject GetAnimStar()
    {
        GameObject result = null;
        if (starsPool.Count > 0)
        {
            result = starsPool.Dequeue();
        }
        else
        {
            result = GameObject.Instantiate(starObj);
            result.transform.parent = this.starAnimRoot;
            result.transform.localScale = Vector3.one;
        }
        return result;
    }

    void CollectStarObj(GameObject star)
    {
        star.SetActive(false);
        starsPool.Enqueue(star);
    }

    /// <summary>
    /// Emits at most one star per frame and only once val reaches interval. At 30 fps (about 0.033s
    /// a frame), that is roughly one star every third frame. The first star waits for val to build
    /// up from its leftover value.
    /// </summary>
    IEnumerator ShowStarAnimCo()
    {
        int count = starShowNum;
        while (count > 0)
        {
            if (val >= interval)
            {
                GameObject star = GetAnimStar();
                Vector3 startPosition = startPos[currShowIndex];
                TweenPosition tp = InitStarAnim(star, startPosition, tartgetPos);
                tp.duration = duration;
                tp.PlayForward();
                count--;
                // Subtracting rather than resetting keeps the spacing steady when a frame
                // overshoots the interval.
                val -= interval;
                val += Time.deltaTime;
            }
            else
            {
                val += Time.deltaTime;
            }
            yield return null;
        }
    }

    private TweenPosition InitStarAnim(GameObject star, Vector3 beginPos, Vector3 endPos)
    {
        star.SetActive(true);
        star.transform.localPosition = beginPos;
        TweenPosition tp = TweenPosition.Begin(star, duration, endPos);
        tp.delay = 0f;
        // On completion the star is hidden and returned to the pool, where GetAnimStar can reuse
        // it.
        tp.SetOnFinished(() =>
        {
            star.SetActive(false);
            starsPool.Enqueue(star);
        });
        return tp;
    }

    private void ShowGetAwarEffect()
    {
        if (awardEffect != null)
        {
            // Turning the effect off and on again restarts it even if it is already active.
            awardEffect.SetActive(false);
            awardEffect.SetActive(true);
        }
    }

    IEnumerator HideGetAwardEffect()
    {
        yield return null;
        if (awardEffect != null)
        {
            awardEffect.SetActive(false);
        }
    }

    public void ShowStarAnimation(int index, int num)
    {
        starShowNum = num;
        currShowIndex = index;
        App.TaskMgr.Exec(ShowStarAnimCo());
        ShowGetAwarEffect();

        // Enough time for every star to launch and the last one to land, plus a margin. For 5
        // stars: 5 × 0.09 + 0.4 + 0.05 = 0.9s, passed to DelayTask along with HideGetAwardEffect.
        float waitTime = num * interval + duration + 0.05f;
        DelayTask dTask = new DelayTask(HideGetAwardEffect(), waitTime);
    }
}
