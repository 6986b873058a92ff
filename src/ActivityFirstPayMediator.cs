/*
 * Drives the first-pay view. On open it builds the view, parses the reward list from the
 * "firstrecharge" config, hands the rewards to the view and wires the button. What the button does
 * depends on the first-recharge state: before any recharge it closes both activity dialogs and
 * opens payment, and once charged but not claimed it closes them and sends the claim. A successful
 * claim plays a sound and shows reward toasters built from the same parsed list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GDSKit;


public class ActivityFirstPayMediator : Mediator<ActivityFirstPayView>
{
    private DropItemVO[] mDropItemList;
    /// <summary>
    /// Kept so the claim can send the config's first-recharge id.
    /// </summary>
    private first_recharge mFirstRechargeDat;

	public override void OnRegister()
	{
		base.OnRegister();
	}
	
	public override void OnOpen(object param)
	{
		base.OnOpen(param);
		
		View.Init();
		
		List<System.Object> allItems = new List<object>();
        mFirstRechargeDat = first_recharge.GetInstance("firstrecharge");
        mDropItemList = RewardParse.GetDropItems(mFirstRechargeDat.first_recharge_reward_content);
		for(int i = 0;i < mDropItemList.Length;i++)
		{
			allItems.Add(i);
		}
		View.SetListData(mDropItemList);
		View.SetBtnClickFunc(OnBtnClick);
	}
	
	public void OnBtnClick()
	{
		proto_structs.FirstRechargeStatusType firstPayStatusType = App.ProxyMgr.PaymentProxy.GetFirstChargeState();
		// Any state other than these two, such as CLAIMED, makes the click do nothing.
		if(firstPayStatusType == proto_structs.FirstRechargeStatusType.NO_BEGIN_RECHARGE)
		{
			App.GUIMgr.CloseDialog(GUIDialogId.ActivityDialog);
            App.GUIMgr.CloseDialog(GUIDialogId.FirstPayDialog);
            App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
		}
		else if(firstPayStatusType == proto_structs.FirstRechargeStatusType.NOT_CLAIMED)
		{
            App.GUIMgr.CloseDialog(GUIDialogId.ActivityDialog);
            App.GUIMgr.CloseDialog(GUIDialogId.FirstPayDialog);
            App.ProxyMgr.PaymentProxy.ClaimFirstRechargeGift(mFirstRechargeDat.first_recharge_id, OnClaimGiftSucc);
		}
	}

	private void OnClaimGiftSucc()
	{
		App.SoundMgr.Play("se_other_reward");
		cliamReward();
	}

	private void cliamReward()
	{
		RewardToaster.MailAttachmentToasterInfo card = new RewardToaster.MailAttachmentToasterInfo();
		card.title = DI18n.T("toaster.claim_login_reward");
		string generalName = string.Empty;
		DropItemVO[] dropvos = mDropItemList;
		for (int i = 0; i < dropvos.Length; ++i) 
		{
			DropItemVO target = dropvos[i];
			if (target.mDropType == DropItemVO.DropType.GENERAL) {
				// Overwritten on each match, so only the last general in the list gets a toaster.
				generalName = target.mGeneralInfo.name;
			}
		}
		card.dropVOs.AddRange(dropvos);
		App.GUIMgr.ShowToaster(card);
		if (!string.IsNullOrEmpty(generalName)) {
			App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(generalName));
		}
	}
}
