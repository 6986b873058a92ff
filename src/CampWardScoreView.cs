/*
 * Shows the player's fortress score, a progress bar with reward boxes placed at their score
 * thresholds, a list of rule lines, and a scrolling rank list. SetData must run before
 * SetDetailInfo. SetData binds the ListView handlers and builds the boxes, each only once.
 * SetDetailInfo then stores the score record, copies its claimed reward ids into gainAwardRecord,
 * restates every box and reloads the ranks. OnRecvClaimAwardInfo replaces the claimed set after a
 * claim and restates the boxes. A box is UNFINISH below its threshold, COLLECTED once reached and
 * claimed, and FINISH once reached but unclaimed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GDSKit;
using UnityEngine;
using proto_structs;

public class CampWardScoreView : MonoBehaviour
{
    public UILabel lbScoreTitle;
    public UILabel lbScoreValue;
    /// <summary>
    /// Extra vertical space added below each rule line in SetScroeInfoTips, on top of the label's
    /// own height.
    /// </summary>
    public float itemVertGap = 15;
    public UIProgressBar progress;
    public UISprite progressFront;

    /// <summary>
    /// 宝箱
    /// </summary>
    public GameObject boxRoot;
    public GameObject boxItemTemplte;

    /// <summary>
    /// 积分
    /// </summary>
    public UILabel lbInfoTitle;
    public GameObject descItemTemplete;
    public Color descNormalColor;
    public Color descNumColor;

    /// <summary>
    /// 排行榜奖励
    /// </summary>
    public UILabel lbRank;
    public UILabel lbPlayer;
    public UILabel lbAlliance;
    public UILabel lbScroe;
    public ListView rankList;
    public GameObject campWarRankTemplete;
    public GameObject scroeInfoRoot;
    public UIButton btnRankWard;
    public UILabel lbBtn;

    public Action<string> claimAwardHandler;

    /// <summary>
    /// Rank rows that the ListView has returned are stored here deactivated. They are reused before
    /// any new copy of the template is instantiated.
    /// </summary>
    private Queue<GameObject> rankPool = new Queue<GameObject>();
    /// <summary>
    /// Ids of rewards already claimed. A box whose threshold has been reached shows COLLECTED if
    /// its reward_id is in this list, and FINISH otherwise.
    /// </summary>
    List<string> gainAwardRecord = new List<string>();

    RpFrontierFortressScoreInfo scoreData;
    /// <summary>
    /// InitBox fills this list and rewardGds in the same ascending-threshold order, so index i in
    /// both refers to the same box. UpdateBox depends on that pairing.
    /// </summary>
    List<DailyActivityRewardItem> boxList = new List<DailyActivityRewardItem>();
    List<border_fortress_reward> rewardGds;

    //排名列表是否初始化
    private bool IsInitList = false;
    //宝箱列表是否初始化
    private bool isInitBox = false;

    #region UI_EVENT

    // Use this for initialization
    
    void Start()
    {
        // Localized headers are set once, and the rule list is built here as well.
        lbBtn.text = DI18n.T("border_fortress.quest.rank_reward");
        lbScoreTitle.text = DI18n.T("border_fortress.quest.score");
        lbInfoTitle.text = DI18n.T("border_fortress.quest.rule");

        lbRank.text = DI18n.T("common.order");
        lbPlayer.text = DI18n.T("common.player_name");
        lbAlliance.text = DI18n.T("common.alliance");
        lbScroe.text = DI18n.T("common.score");

        SetScroeInfoTips();
    }

    #endregion EVENT

    public void SetData()
    {
        if (!IsInitList)
        {
            InitListView();
        }

        if (!isInitBox)
        {
            InitBox();
        }

        // The score label is reset to 0 so that it shows no stale value before SetDetailInfo
        // writes the real score.
        lbScoreValue.text = "0";

        // The handler is assigned rather than added, so repeated SetData calls still leave a
        // single click handler.
        UIEventListener.Get(btnRankWard.gameObject).onClick = OnRankAwardClick;
    }

    public void SetDetailInfo( proto_structs.RpFrontierFortressScoreInfo scoreInfo)
    {
        // On null, the claimed ids are cleared but scoreData keeps any record it held before. Box
        // states and rank rows are therefore rebuilt from that older record, or from a score of 0
        // if no record was ever set.
        if (scoreInfo == null)
        {
            gainAwardRecord.Clear();
            UpdateBox();
            this.rankList.ReloadData();
            this.rankList.ResetPosition();
        }
        else
        {
            scoreData = scoreInfo;
            lbScoreValue.text = scoreData.score.ToString();

            gainAwardRecord.Clear();
            for (int i = 0; i < scoreData.claimedReward.Count; i++)
            {
                string rewardId = scoreData.claimedReward[i];
                gainAwardRecord.Add(rewardId);
            }

            UpdateBox();
            
            this.rankList.ReloadData();
            this.rankList.ResetPosition();
        }

        // Covers both branches: the label shows 0 when no record has ever been received.
        lbScoreValue.text = ((scoreData == null) ? 0 : scoreData.score).ToString();
    }

    public void OnRecvClaimAwardInfo(RpClaimFrontierFortressReward vo)
    {
        if (vo == null)
        {
            return;
        }

        // The reply's ids replace the whole set instead of being appended, so afterwards the
        // claimed set equals exactly vo.rewardIds.
        gainAwardRecord.Clear();
        gainAwardRecord.AddRange(vo.rewardIds);

        UpdateBox();
    }


    #region GENERATE

    void InitListView()
    {
        // Each handler is registered once, guarded by IsInitList. Row count and row content are
        // read from scoreData when the list reloads.
        rankList.getItemHandler = (int index) =>
        {
            GameObject go = null;
            if (rankPool.Count > 0)
            {
                go = rankPool.Dequeue();
            }
            else
            {
                go = GameObject.Instantiate(campWarRankTemplete);
            }
            go.SetActive(true);
            return go;
        };

        rankList.returnItemHandler = (GameObject item, int index) =>
        {
            item.SetActive(false);
            rankPool.Enqueue(item);
        };

        rankList.getItemHeightHandler = (int index) =>
        {
            // Every rank row has a fixed height of 70.
            return 70;
        };

        rankList.getItemCountHandler = () =>
        {
            if (scoreData == null)
            {
                return 0;
            }

            return scoreData.frontierPlayerRank.Count;
        };

        rankList.updateItemDataHandler = (GameObject item, int index) =>
        {
            if (scoreData == null)
            {
                return;
            }

            CampWarRankItem com = item.GetComponent<CampWarRankItem>();
            // The displayed rank is index + 1, so the first entry of frontierPlayerRank is shown
            // as rank 1.
            com.SetData(scoreData.frontierPlayerRank[index], index + 1);
        };

        IsInitList = true;
    }

    void InitBox()
    {
        //1.根据分数上限设置进度条上面的宝箱的位置
        //2.更改宝箱状态
        List<border_fortress_reward> gdss = GDSKit.border_fortress_reward.Find((border_fortress_reward g) =>
        {
            // Only rewards with is_rank_reward == 0 become boxes on the bar.
            return g.is_rank_reward == 0;
        });
        int boxCount = gdss.Count;
        // Ascending by score_needed, so box i has the i-th smallest threshold.
        gdss.Sort((border_fortress_reward a, border_fortress_reward b) => { if (a.score_needed > b.score_needed) return 1; if (a.score_needed < b.score_needed) return -1; return 0; });
        boxList.Clear();
        Utils.DestroyAllChildren(boxRoot);

        //血的教训 必须在这里才排序
        gdss.Sort((border_fortress_reward x, border_fortress_reward y) =>
        {
            if (x.score_needed > y.score_needed)
                return 1;
            else if (x.score_needed < y.score_needed)
                return -1;
            return 0;
        });
        rewardGds = gdss;
        // Each box position and the bar fill are fractions of this total.
        float totalScore = App.ProxyMgr.BorderFortressProxy.GetTotalAwardScore();
        //这是我当前所在的排名条获也就是进度条
        GUIAnchor barAnchor = this.boxRoot.GetComponent<GUIAnchor>();
        // With a total of zero or less, no boxes are placed and isInitBox stays false. The next
        // UpdateBox call then runs InitBox again.
        if (totalScore <= 0)
        {
            return;
        }
        float posx = 0f;
        int cur_score = scoreData == null ? 0 : (int)scoreData.score;
        //设置宝箱位置
        for (int i = 0; i < boxCount; i++)
        {
            // The dailyactivity_reward entry is picked by box position, level i + 1, not by the
            // fortress reward id.
            dailyactivity_reward gds = dailyactivity_reward.GetInstance("dailyactivity_reward_level_" + (i + 1).ToString());
            border_fortress_reward gd = gdss[i];
            // Example: bar width 600, threshold 200 and total 1000 give posx = 120. A box 40 wide
            // is then shifted left by 20 to 100, which centres it on the threshold.
            posx = barAnchor.width * gd.score_needed / totalScore;
            GameObject boxGo = GameObject.Instantiate(boxItemTemplte) as GameObject;
            DailyActivityRewardItem com = boxGo.GetComponent<DailyActivityRewardItem>();
            com.GdsInfo = gds;
            GUIAnchor boxAnchor = boxGo.GetComponent<GUIAnchor>();
            boxGo.SetActive(true);
            posx -= boxAnchor.width * 0.5f;
            boxAnchor.position = new Vector2(posx, 0);
            Utils.AddChildAndReset(boxRoot, boxGo);

            UIEventListener.Get(boxGo).onClick = OnAwardBoxClick;
            // The reward id rides on the listener and is read back in OnAwardBoxClick.
            UIEventListener.Get(boxGo).parameter = gdss[i].reward_id;
            com.lblScore.text = gd.score_needed.ToString();
            
            DailyActivityData.RewardState state = DailyActivityData.RewardState.UNFINISH;
            // Example: at score 250, the thresholds 100, 200 and 300 give FINISH or COLLECTED for
            // the first two and UNFINISH for the third.
            if (cur_score >= gd.score_needed)
            {
                if (gainAwardRecord.Contains(gd.reward_id))
                {
                    state = DailyActivityData.RewardState.COLLECTED;
                }
                else
                {
                    state = DailyActivityData.RewardState.FINISH;
                }
            }
            // The second argument is true only for the last box, the one with the highest
            // threshold.
            com.SetData(state, i == boxCount - 1);
            boxList.Add(com);
            // Forces the box's anchor to lay out again right after its position is set.
            boxAnchor.SetDirty();
            boxAnchor.ForceUpdateLayouts(false);
            boxAnchor.UpdateToAnchor();
        }

        // Example: a score of 250 out of a total of 1000 fills a quarter of the bar.
        progress.value = (float)cur_score / totalScore;
        isInitBox = true;
    }

    /// <summary>
    /// 根据排名情况刷新状态
    /// </summary>
    void UpdateBox()
    {
        // If the boxes were never built, a full build is done instead. InitBox computes the states
        // itself, so the loop below is skipped.
        if (!isInitBox)
        {
            InitBox();
            return;
        }
        int cur_score = scoreData == null ? 0 : (int)scoreData.score;
        // Indexes boxList with the same i, relying on both lists having the same length and order.
        for (int i = 0; i < rewardGds.Count; i++)
        {
            DailyActivityRewardItem item = boxList[i];
            DailyActivityData.RewardState state = DailyActivityData.RewardState.UNFINISH;
            if (cur_score >= rewardGds[i].score_needed)
            {
                if (gainAwardRecord.Contains(rewardGds[i].reward_id))
                {
                    state = DailyActivityData.RewardState.COLLECTED;
                }
                else
                {
                    state = DailyActivityData.RewardState.FINISH;
                }
            }
            item.SetData(state, i == rewardGds.Count - 1);
        }
        float totalScore = App.ProxyMgr.BorderFortressProxy.GetTotalAwardScore();
        progress.value = (float)cur_score / totalScore;
    }
    #endregion

    /// <summary>
    /// Builds one rule line per border_fortress_score row, since the predicate accepts every row.
    /// The lines stack downward from the template's local position under scroeInfoRoot.
    /// </summary>
    public void SetScroeInfoTips()
    {
        Vector3 refPos = descItemTemplete.transform.localPosition;

        List<border_fortress_score> gds = border_fortress_score.Find((border_fortress_score g) =>
        {
            return true;
        }
        );

        Dictionary<string, object> param = new Dictionary<string, object>();
        float totalHeight = 0;
        for (int i = 0; i < gds.Count; i++)
        {
            GameObject tipsGo = GameObject.Instantiate(descItemTemplete) as GameObject;
            tipsGo.SetActive(true);
            CampWarDescItem com = tipsGo.GetComponent<CampWarDescItem>();
            param.Clear();
            // Fills the count placeholder in the localized rule text for this quest_type.
            param.Add("count", gds[i].count.ToString());

            //yellow
            string descTxt = Utils.Color2NGUIPrefix(descNormalColor) + DI18n.T("border_fortress.quest.rule." + gds[i].quest_type, param) + "[-]";
            //red
            string scoreColor = Utils.Color2NGUIPrefix(descNumColor) + "+" + gds[i].complete_score.ToString() + "[-]";
            // Each part is wrapped in an NGUI colour prefix and closed with "[-]", so the
            // description and the "+score" part show in different colours.
            com.lbTip.text = descTxt + "  " + scoreColor;

            float posx = refPos.x;
            // Each line sits below the previous ones by their summed heights plus gaps. Example:
            // label heights of 30 and a gap of 15 give y offsets of 0, 45 and 90 from the
            // template.
            float posy = refPos.y - totalHeight;
            Utils.AddChildAndReset(scroeInfoRoot, tipsGo);
            tipsGo.transform.localPosition = new Vector3(posx, posy, 0);
            totalHeight += com.lbTip.height + itemVertGap;
        }
    }

    private void OnRankAwardClick(GameObject btn)
    {
        // Opens the rank reward dialog with the awards list returned by the proxy.
        List<BorderRankAward> awards = App.ProxyMgr.BorderFortressProxy.GetRankAwards();
        App.GUIMgr.OpenDialog(GUIDialogId.CampWarRankReward, awards);
    }

    private void OnAwardBoxClick(GameObject box)
    {
        UIEventListener list = UIEventListener.Get(box);
        string reward_id = (string)list.parameter;
        Dictionary<string, string> d = new Dictionary<string, string>();
        d.Add("reward", reward_id);
        // The collect dialog receives the clicked box's reward id together with a fixed type of
        // "campwar".
        d.Add("type", "campwar");
        App.GUIMgr.OpenDialog(GUIDialogId.DailyActivityCollect, d);
    }
}
