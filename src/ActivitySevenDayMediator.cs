/*
 * Wires the seven-day login view to the login reward proxy. The view is initialised and filled on
 * open, and refilled whenever a login reward event arrives. Its claim clicks become claim
 * requests.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class ActivitySevenDayMediator : Mediator<ActivitySevenDayView>
{
	public override void OnRegister()
	{
        base.OnRegister();
        AddListeners();
    }

	public override void OnOpen( object param )
	{
        View.Init();
        OnLoginRewardReceived(null);
    }

    void AddListeners()
    {
        AddListener(EventId.LoginRewardReceived, OnLoginRewardReceived);
        // Assigned at registration so it is already in place when the view creates list cells,
        // which copy it only on creation.
        View.hdlCliamClicked = cliamReward;
    }

    void OnLoginRewardReceived(object param)
    {
        View.SetData(App.ProxyMgr.LoginRewardProxy.GetRewardList());
    }

    /// <summary>
    /// On success, the toaster lists rewards parsed from the static sevendays_login entry for the
    /// quest. If several general rewards exist, only the last one gets its own gain toaster.
    /// Failure does nothing.
    /// </summary>
    void cliamReward(uint questId)
    {
        DailyQuest vo = App.ProxyMgr.LoginRewardProxy.GetRewardById(questId);
        App.ProxyMgr.LoginRewardProxy.ClaimReward(vo.questId, delegate()
        {
            RewardToaster.MailAttachmentToasterInfo info = new RewardToaster.MailAttachmentToasterInfo();
            GDSKit.sevendays_login gds = GDSKit.sevendays_login.GetInstance((int)vo.questId);
            info.title = DI18n.T("toaster.claim_login_reward");
            string generalItemName = string.Empty;
            DropItemVO[]  reward = RewardParse.GetDropItems(gds.sevendayslogin_reward_content,
                    DropItemVO.DropStyle.CountBelowIcon);
            for (int i = 0; i < reward.Length; i++)
            {
                DropItemVO vo1 = reward[i];
                if (vo1.mDropType == DropItemVO.DropType.GENERAL)
                {
                    generalItemName = vo1.mGeneralInfo.name;
                }
            }
            info.dropVOs.AddRange(reward);
            App.GUIMgr.ShowToaster(info);
            if (!string.IsNullOrEmpty(generalItemName))
            {
                App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(generalItemName));
            }

        }, delegate ()
        {
                
        });
    }

}
