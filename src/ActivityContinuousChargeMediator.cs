/*
 * Drives the consecutive-recharge view. It initializes the view lazily the first time the activity
 * is switched to or its data is updated, and it rebuilds the day list on every such event. List
 * rows are bound through OnAssignItem, which wires each row's claim click back to this mediator.
 * Day clicks and the special-reward box both end in AskClaim, which checks the claim state again
 * before asking the payment proxy to claim. The success callback refreshes the view and shows
 * reward toasters. Day 0 stands for the special reward.
 */
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

public class ActivityContinuousChargeMediator : Mediator<ActivityContinuousChargeView> 
{
    /// <summary>
    /// Guards View.Init. A second Init would start another repeating countdown and replace the list
    /// wrapper.
    /// </summary>
    private bool mIsInit = false;

    public override void OnRegister()
    {
        base.OnRegister();

        // ActivitySwitch is posted with the selected activity type as a boxed int, and only the
        // consecutive-recharge type refreshes this view.
        AddListener(EventId.ActivitySwitch, delegate(object param)
        {
            ActivityDataManager.ActivityType actType = (ActivityDataManager.ActivityType)(int)param;
            if (actType == ActivityDataManager.ActivityType.ContinuousCharge)
            {
                ProcInit();
                UpdateUI();
            }
        });

        AddListener(EventId.ActivityContinuousChargeUpdate, delegate(object param)
        {
            ProcInit();
            UpdateUI();
        });
    }

    private void ProcInit()
    {
        if(!mIsInit)
        {
            View.Init();
            // Binding hooks are set only once, inside the Init guard, so they are not attached
            // twice.
            View.ChargeList.DataAssignFunc = OnAssignItem;
            View.SpecialClkFunc = OnClaimSpecialClicked;
            mIsInit = true;
        }
    }

    public override void OnOpen(object param)
    {}

    public override void OnRemove()
    {
        base.OnRemove();
    }

    private void OnAssignItem(GameObject listitem, object data)
    {
        // The data is one of the boxed day numbers that UpdateUI puts into DataArray.
        int day = (int)data;
        ActivityContinuousChargeListItem item = listitem.GetComponent<ActivityContinuousChargeListItem>();
        item.SetData(day);
        // The callback is assigned on every bind because list rows are reused for different days.
        item.ClaimBtnClickFunc = OnClaimBtnClicked;
    }

    private void UpdateUI()
    {
        int actTotalDays = (int)(App.ProxyMgr.PaymentProxy.GetContinuousChargeInfo("ActivityTotalDay", null));
        // Days are numbered from 1, which leaves 0 for the special reward. If ActivityTotalDay is
        // 7, DataArray becomes {1, 2, 3, 4, 5, 6, 7}.
        object[] dayData = new object[actTotalDays];
        for(int i = 0;i < actTotalDays;i++)
        {
            dayData[i] = i + 1;
        }
        View.ChargeList.DataArray = dayData;

        View.UpdateUI();
    }

    private void OnClaimBtnClicked(int day)
    {
        PaymentProxy pProxy = App.ProxyMgr.PaymentProxy;
        string claimState = (string)(pProxy.GetContinuousChargeInfo("GetClaimStateByDay", day));
        // CanClaim sends a claim request, and NeedCharge closes the activity dialog and opens the
        // payment dialog. Any other state does nothing, which matches the rows that keep their
        // button enabled.
        if(claimState == "CanClaim")
        {
            AskClaim(day);
        }
        else if(claimState == "NeedCharge")
        {
            App.GUIMgr.CloseDialog(GUIDialogId.ActivityDialog);
            App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        }
    }

    private void OnClaimSpecialClicked()
    {
        PaymentProxy pProxy = App.ProxyMgr.PaymentProxy;
        // Day 0 asks for the state and rewards of the special reward.
        string claimState = (string)(pProxy.GetContinuousChargeInfo("GetClaimStateByDay", 0));

        proto_structs.Reward[] rewardList = (proto_structs.Reward[])(pProxy.GetContinuousChargeInfo("GetRewardListByDay", 0));
        CommonRewardOpenParam paramData = new CommonRewardOpenParam();

        // The collect dialog only understands CanClaim, Claimed and CantClaim, so every other
        // state becomes CantClaim.
        if(claimState == "CanClaim")
        {
            paramData.ClaimState = "CanClaim";
        }
        else if(claimState == "Claimed")
        {
            paramData.ClaimState = "Claimed";
        }
        else
        {
            paramData.ClaimState = "CantClaim";
        } 

        paramData.mRewardList = rewardList;
        paramData.OnCollectFunc = delegate()
        {
            // AskClaim checks the state again, so collecting from a dialog whose state is no
            // longer CanClaim sends nothing.
            AskClaim(0);
        };
        App.GUIMgr.OpenDialog(GUIDialogId.CommonCollect, paramData, null, null, GUIMgr.GUIDialogWaitOption.Inherited);

    }

    private void AskClaim(int day)
    {
        PaymentProxy proxy = App.ProxyMgr.PaymentProxy;
        // Nothing is sent while the activity is invalid or the day is not claimable.
        bool isValid = (bool)(proxy.GetContinuousChargeInfo("IsValid", null));
        if(!isValid)
            return;
        string claimState = (string)(proxy.GetContinuousChargeInfo("GetClaimStateByDay", day));
        if(claimState != "CanClaim")
            return;
        
        proxy.AskClaimContinuousReward(day,
        () => {
            
            // The success callback refreshes the header and chest state, reapplies the list grid,
            // and then shows the rewards.
            View.UpdateUI();
            View.ChargeList.ApplyGrid(true);
            RewardToaster.MailAttachmentToasterInfo card = new RewardToaster.MailAttachmentToasterInfo();
            card.title = DI18n.T("toaster.claim_login_reward");
            string generalName = string.Empty;
            DropItemVO[] dropvos = (DropItemVO[])(proxy.GetContinuousChargeInfo("GetRewardListByDay_DropVO", day));
            for(int i = 0; i < dropvos.Length; ++i)
            {
                DropItemVO target = dropvos[i];
                if (target.mDropType == DropItemVO.DropType.GENERAL) 
                {
                    // The loop overwrites the name, so if the rewards hold several generals, only
                    // the last one gets a general toaster.
                    generalName = target.mGeneralInfo.name;
                }
            }
            card.dropVOs.AddRange(dropvos);
            App.GUIMgr.ShowToaster(card);
            if (!string.IsNullOrEmpty(generalName))
            {
                App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(generalName));
            }
            
        }
        );
    }
}
