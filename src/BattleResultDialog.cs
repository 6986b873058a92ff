/*
 * Fills in and animates the end-of-battle result dialog. Init takes a ResultDialogInfo and writes
 * the win or lose texts, the resource, experience and glory labels, and one DropItem per hijacked
 * reward. It also sets whether the detail button shows, then hides content. ShowOpenAnimation,
 * called afterwards, shows content and runs OpenAnimation as a task: this fades in the rewards and
 * the detail button, then starts the win or lose animators. mIsWin, set by Init, decides both the
 * signs and colours in InitRewardLabel and which animation plays.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleResultDialog : GUIDialog
{
    /// <summary>
    /// Plain data passed to Init. isAttacker picks whether featsAttacker or featsDefender is shown,
    /// and isPVE decides whether the experience row or the glory row stays.
    /// </summary>
    public class ResultDialogInfo
    {
        public bool isWin;
        public proto_structs.HijackInfo hijack;
        public int exp;
        public bool showDetail;
        public bool isPVE;
        public uint featsAttacker;
        public uint featsDefender;
        public bool isAttacker;
    }

    public GameObject dropTemplate;
    public GameObject content;
    public UIButton btnDetail;
    public UILabel resultDetail;
    public GameObject rewardsArea;

    public UILabel silverCount;
    public UILabel foodCount;
    public UILabel woodCount;
    public UILabel expCount;
    public UILabel gloryCount;

    public UIGrid drops;
    public GameObject ExpReward;
    public GameObject GloryReward;
    public Color rewardColor;	// 铜黄
    public Color nochangeColor;	//黑
    public Color lossColor;	// 草绿

    public Action hdlDetailClicked;

    public GameObject defeatTipArea;
    public UILabel lblDefeatTip;
    public UILabel lblSubTip1;
    public UILabel lblSubTip2;
    public UILabel lblSubTip3;
    public UILabel lblSubTip4;

    public UILabel resultTitleWin;
    public UILabel resultTitleLose;

    public GameObject resultWinGo;
    public GameObject resultLoseGo;
    public Animator victoryFlareAnimator;

    public UIGrid RewardsGrid;

    /// <summary>
    /// Set by Init and read by InitRewardLabel and OpenAnimation, so Init must run before both.
    /// </summary>
    private bool mIsWin = true;

    public void OnDetailClicked()
    {
        if (hdlDetailClicked != null)
            hdlDetailClicked.Invoke();
    }

    public void Init(ResultDialogInfo info)
    {
        mIsWin = info.isWin;

        // Both result roots stay hidden until OpenAnimation turns one of them on.
        resultWinGo.SetActive(false);
        resultLoseGo.SetActive(false);

        if (mIsWin)
        {
            resultTitleWin.text = DI18n.T("common.win");
            defeatTipArea.SetActive(false);
        }
        else
        {
            resultTitleLose.text = DI18n.T("common.lose");
            defeatTipArea.SetActive(true);

            lblDefeatTip.text = DI18n.T("battle_defeat.hints");
            lblSubTip1.text = DI18n.T("battle_defeat.hints_get_more_generals");
            lblSubTip2.text = DI18n.T("battle_defeat.hints_upgrade_generals");
            lblSubTip3.text = DI18n.T("battle_defeat.hints_upgrade_general_skills");
            lblSubTip4.text = DI18n.T("battle_defeat.hints_get_stronger_troops");
        }

        resultDetail.text = DI18n.T("button.detail");

        // Without hijack info, the three resource labels read 0 in the no-change colour.
        if (info.hijack != null)
        {
            InitRewardLabel(silverCount, info.hijack.silver);
            InitRewardLabel(woodCount, info.hijack.wood);
            InitRewardLabel(foodCount, info.hijack.food);
        }
        else
        {
            InitRewardLabel(silverCount, 0);
            InitRewardLabel(woodCount, 0);
            InitRewardLabel(foodCount, 0);
        }

        // Experience counts only on a win. A loss passes 0, so the label shows the neutral 0.
        InitRewardLabel(expCount, (ulong)(mIsWin ? info.exp : 0));

        // Glory always shows with a plus sign and the reward colour, even on a loss, unlike the
        // resource labels.
        if (info.isAttacker)
        {
            gloryCount.text = "+" + info.featsAttacker;
            gloryCount.color = rewardColor;
        }
        else
        {
            gloryCount.text = "+" + info.featsDefender;
            gloryCount.color = rewardColor;
        }

        // One of the two reward rows is taken out of the grid and destroyed: PVE keeps experience
        // and PVP keeps glory. Because of this, Init can run only once per dialog instance.
        if (info.isPVE)
        {
            RewardsGrid.RemoveChild(GloryReward.transform);
            NGUITools.Destroy(GloryReward);
        }
        else
        {
            RewardsGrid.RemoveChild(ExpReward.transform);
            NGUITools.Destroy(ExpReward);
        }


        // Builds a DropItemVO for each reward, picking the view by reward type, and adds a
        // DropItem cloned from dropTemplate under the drops grid.
        if (info.hijack != null && info.hijack.itemList.Count > 0)
        {
            foreach (proto_structs.Reward pi in info.hijack.itemList)
            {
                proto_structs.Reward dataVo = pi;

                var dropItemVO = (DropItemVO)null;

                if (dataVo.type == proto_structs.ItemType.ITEM_GENERAL)
                {
                    // A general the player already owns is shown as fragments. The fragment config
                    // is looked up by the name plus "_fragment", and the count shown is the
                    // config's exchange amount, not the reward's num.
                    if (App.ProxyMgr.GeneralProxy.GeneralList.generalList.Exists(g => g.name == dataVo.name))
                    {//将领的碎片
                        GDSKit.general_fragment_state fragState = App.GDSMgr.Getgeneral_fragment_state(dataVo.name + "_fragment");
                        GDSKit.general_stats gs = App.GDSMgr.Getgeneral_stats(fragState.fragment_matching_general);
                        dropItemVO = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                        dropItemVO.count = fragState.generl_exchange_fragment;
                        dropItemVO.isShowName = true;
                        dropItemVO.isShowCount = true;
                        dropItemVO.style = DropItemVO.DropStyle.CountBelowIcon;
                        dropItemVO.quality = gs.general_quality;
                        dropItemVO.mGeneralInfo.name = dataVo.name;
                    }
                    else
                    {
                        // A general the player does not own yet is shown as the general itself,
                        // with the count visible and the name hidden.
                        proto_structs.General g = new proto_structs.General();
                        GDSKit.general_stats gs = App.GDSMgr.Getgeneral_stats(dataVo.name);
                        g.name = dataVo.name;
                        dropItemVO = new DropItemVO(DropItemVO.DropType.GENERAL);
                        dropItemVO.isShowName = false;
                        dropItemVO.isShowCount = true;
                        dropItemVO.quality = gs.general_quality;
                        dropItemVO.mGeneralInfo.name = dataVo.name;
                    }
                }
                else if (dataVo.type == proto_structs.ItemType.ITEM_GENERAL_FRAGMENTS)
                {
                    // For fragment rewards, the reward name is the fragment key. Stats come from
                    // the general in fragment_matching_general, and the name shown ends up as that
                    // general's name.
                    GDSKit.general_fragment_state fragState = App.GDSMgr.Getgeneral_fragment_state(dataVo.name);
                    GDSKit.general_stats gs = App.GDSMgr.Getgeneral_stats(fragState.fragment_matching_general);
                    dropItemVO = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                    dropItemVO.count = (int)dataVo.num;
                    dropItemVO.mGeneralInfo.name = dataVo.name;
                    dropItemVO.quality = gs.general_quality;
                    dropItemVO.isShowName = true;
                    dropItemVO.isShowCount = true;
                    dropItemVO.style = DropItemVO.DropStyle.CountBelowIcon;
                    dropItemVO.mGeneralInfo.name = gs.general_name;
                }
                else if (dataVo.type == proto_structs.ItemType.ITEM_NORMAL)
                {
                    dropItemVO = new DropItemVO(DropItemVO.DropType.ITEM);
                    // Normal items take their icon and quality from the item config and their
                    // count from the reward.
                    GDSKit.item item = GDSKit.item.GetInstance(dataVo.name);
                    dropItemVO.mItemInfo.iconName = item.item_icon;
                    dropItemVO.quality = item.item_quality;
                    dropItemVO.count = (int)dataVo.num;
                }
                DropItem im = NGUITools.AddChild(drops.gameObject, dropTemplate).GetComponent<DropItem>();
                im.SetData(dropItemVO);
            }

            // Lets the grid lay out the new drop items on its next update.
            drops.repositionNow = true;
        }

        // Content stays hidden until ShowOpenAnimation is called.
        content.SetActive(false);
        btnDetail.gameObject.SetActive(info.showDetail);
    }

    /// <summary>
    /// Zero shows as "0" in nochangeColor. Any other amount gets a sign from the outcome: 120
    /// silver shows "+120" in rewardColor on a win and "-120" in lossColor on a loss.
    /// </summary>
    private void InitRewardLabel(UILabel label, ulong count)
    {
        if (count == 0)
        {
            label.text = "0";
            label.color = nochangeColor;
        }
        else
        {
            label.text = (mIsWin ? "+" : "-") + count;
            label.color = mIsWin ? rewardColor : lossColor;
        }
    }


    public void ShowOpenAnimation()
    {
        content.SetActive(true);
        App.TaskMgr.Exec(OpenAnimation());
    }

    IEnumerator OpenAnimation()
    {
        // Each tween waits animDuration and then runs for animDuration, so the fade-in ends about
        // 1.2 seconds after it starts.
        float animDuration = 0.6f;

        // Both start fully transparent so the tweens can fade them from 0 to 1.
        rewardsArea.GetComponent<UIWidget>().alpha = 0;
        btnDetail.GetComponent<UIWidget>().alpha = 0;

        MultiTask tasks = new MultiTask();

        var tween1 = Go.to(rewardsArea.GetComponent<UIWidget>(), animDuration, new GoTweenConfig().floatProp("alpha", 1).setEaseType(GoEaseType.Linear).setDelay(animDuration));
        tasks.AddSubTask(tween1.waitForCompletion());
        var tween2 = Go.to(btnDetail.GetComponent<UIWidget>(), animDuration, new GoTweenConfig().floatProp("alpha", 1).setEaseType(GoEaseType.Linear).setDelay(animDuration));
        tasks.AddSubTask(tween2.waitForCompletion());

        yield return tasks.Exec();

        // The dialog may be destroyed while the tweens run. Unity's overloaded null check catches
        // that before any animator is touched.
        if (this == null || null == gameObject)
        {
            yield break;
        }

        // Only after the fades finish is the matching result root shown and its title animator
        // started. A win also plays the flare animator.
        if (mIsWin)
        {
            resultWinGo.SetActive(true);
            resultTitleWin.GetComponent<Animator>().Play("ani_victory");
            victoryFlareAnimator.Play("ani_victory_guang");
        }
        else
        {
            resultLoseGo.SetActive(true);
            resultTitleLose.GetComponent<Animator>().Play("ani_defeat");
        }
    }
}
