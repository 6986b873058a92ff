/*
 * Shows one tier of the summed recharge activity: the gold amount required, the player's progress
 * text, a row of reward icons, and one of three buttons chosen by the tier's reward state.
 * UpdataData must run before any click, because it stores the rank and drop item template and
 * installs the click handlers. Claiming goes through the proxy; on success a sound plays and
 * toasters show what was received.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class ActivitySumRechargeRewardItem:MonoBehaviour
{
    public UILabel lblTitleFront;
    public UILabel lblTitleGoldNum;
    public UILabel lblTitleEnd;
    public UILabel lblTitleProgress;

    public UIButton btnGotoRecharge;
    public UILabel lblGotoRecharge;
    public UIButton btnClaim;
    public UILabel lblClaim;
    public UIButton btnClaimed;
    public UILabel lblClaimed;

    public GameObject objRewardListRoot;

    private List<GameObject> dropItemList = new List<GameObject>();

    GameObject dropitemTemplate;

    int rewardRank;
    public void UpdataData(GameObject template,int rank)
    {
        rewardRank = rank;
        dropitemTemplate = template;
        lblGotoRecharge.text = DI18n.T("button.recharge");
        lblClaim.text = DI18n.T("button.claim");
        lblClaimed.text = DI18n.T("button.claimed");
        btnClaimed.isEnabled = false;
        lblTitleFront.text = DI18n.T("dialog.addup_recharge.day");
        lblTitleGoldNum.text = ( App.ProxyMgr.ActivitySumRechargeProxy.GetRewardListNeedRechargeByRank( rewardRank)).ToString();
        lblTitleEnd.text = DI18n.T("dialog.addup_recharge.current");
        lblTitleProgress.text = App.ProxyMgr.ActivitySumRechargeProxy.GetProgressTextByRank(rewardRank);

        List<Reward> listReward = App.ProxyMgr.ActivitySumRechargeProxy.GetRewardsByRank(rewardRank);
        // Only missing icons are created, continuing the index where the list stopped. With 2
        // existing icons and 4 rewards, indices 2 and 3 are placed at x 360 and 540, 180 apart.
        if (dropItemList.Count < listReward.Count)
        {
            int listToResize = listReward.Count - dropItemList.Count;
            int resize = dropItemList.Count;
            for (int i = 0; i < listToResize; i++)
            {
                int index = i + resize;

                GameObject dropItemGO = GameObject.Instantiate(dropitemTemplate) as GameObject;

                Utils.AddChildAndReset(objRewardListRoot, dropItemGO, true, true);
                dropItemGO.transform.localPosition = new Vector3(index * 180, 0, 0);

                dropItemList.Add(dropItemGO);
            }
        }

        // Icons beyond the current reward count are kept but hidden, so a later update with more
        // rewards can reuse them.
        for (int i = 0; i < dropItemList.Count; ++i)
        {
            GameObject dropItemGO = dropItemList[i];
            DropItem dropItem = dropItemGO.GetComponent<DropItem>();
            if (i < listReward.Count)
            {
                dropItemGO.SetActive(true);
                DropItemVO vo = RewardParse.GetDropItemInfo(listReward[i],
                    DropItemVO.DropStyle.CountBelowIcon);
                dropItem.SetData(vo);
            }else
            {
                dropItemGO.SetActive(false);
            }
        }

        // Each button is shown only for its own state, so exactly one is visible for any of the
        // three states.
        ActivitySumRechargeProxy.RewardState rewardState = App.ProxyMgr.ActivitySumRechargeProxy.GetRewardStateByRank(rewardRank);
        btnGotoRecharge.gameObject.SetActive(rewardState == ActivitySumRechargeProxy.RewardState.CannotClaim);
        btnClaim.gameObject.SetActive(rewardState == ActivitySumRechargeProxy.RewardState.CanClaim);
        btnClaimed.gameObject.SetActive(rewardState == ActivitySumRechargeProxy.RewardState.Claimed);

        // Assigning onClick replaces the earlier handler, so repeated updates do not stack click
        // handlers.
        UIEventListener.Get(btnGotoRecharge.gameObject).onClick = delegate(GameObject go)
        {
            GUIMgr.GUIDialogCloseRequest req = new GUIMgr.GUIDialogCloseRequest();
            req.dialogId = GUIDialogId.ActivityDialog;
            // The payment dialog opens only after the activity dialog has finished closing.
            req.afterClosed = delegate ()
            {
                App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null,
                GUIMgr.GUIDialogWaitOption.Inherited);
            };
            App.GUIMgr.CloseDialog(req);
            
        };

        UIEventListener.Get(btnClaim.gameObject).onClick = delegate(GameObject go)
        {
            // No failure callback is passed; on success the reward toasters are shown.
            App.ProxyMgr.ActivitySumRechargeProxy.RequestClaimReward(rewardRank, delegate()
            {
                OnClaimRewardSucc();
            }, null);
        };

    }

    /// <summary>
    /// Rewards are re-read from the proxy at success time. General rewards are left out of the
    /// combined toaster, and each one gets its own gain toaster after it.
    /// </summary>
    void OnClaimRewardSucc()
    {
        App.SoundMgr.Play("se_other_reward", null, -1f);

        RewardToaster.MailAttachmentToasterInfo info = new RewardToaster.MailAttachmentToasterInfo();
        List<Reward> reward = App.ProxyMgr.ActivitySumRechargeProxy.GetRewardsByRank(rewardRank);
        List<string> generalItemNameList = new List<string>();
        foreach(Reward rewardItem in reward)
        {
            if(rewardItem.type == ItemType.ITEM_GENERAL)
            {
                generalItemNameList.Add(rewardItem.name);
                continue;
            }

            DropItemVO vo = RewardParse.GetDropItemInfo(rewardItem,
            DropItemVO.DropStyle.CountBelowIcon);
            info.dropVOs.Add(vo);
        }
        info.title = DI18n.T("toaster.claim_login_reward");
        App.GUIMgr.ShowToaster(info);

        foreach(string generalItemName in generalItemNameList)
        {
                    App.GUIMgr.ShowToaster(new GainGeneralToaster
                            .GainGeneralToasterInfo(generalItemName));
        }
    }
}
