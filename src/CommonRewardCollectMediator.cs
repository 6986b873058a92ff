/*
 * Opens the reward collect dialog from a CommonRewardOpenParam. The ClaimState string sets the
 * button's text and whether it is enabled, then the rewards are loaded and the dialog's click is
 * routed back to this mediator. Only the state "CanClaim" lets a click run OnCollectFunc and close
 * the dialog.
 */
using proto_structs;
using System;

public class CommonRewardOpenParam
{
    public Reward[] mRewardList;
    public string ClaimState;
    public System.Action OnCollectFunc;
}

public class CommonRewardCollectMediator : Mediator<CommonRewardCollectDialog>
{
    private CommonRewardOpenParam mOpenParam;
    public override void OnRegister()
    {
		base.OnRegister ();
    }

    public override void OnOpen(object param)
    {
        CommonRewardOpenParam _param = (CommonRewardOpenParam)param;
        mOpenParam = _param;
        // A ClaimState matching none of the three strings leaves the button text and enabled state
        // unchanged.
        if (_param.ClaimState == "Claimed")
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claimed");
        }
        else if (_param.ClaimState == "CanClaim")
        {
            View.btnClickButton.isEnabled = true;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        else if (_param.ClaimState == "CantClaim")
        {
            View.btnClickButton.isEnabled = false;
            View.lblButtonText.text = DI18n.T("button.claim");
        }
        View.Init(_param.mRewardList);
        View.ClaimClkFunc = new System.Action(OnClaimBtnClicked);
    }

    private void OnClaimBtnClicked()
    {
        // The state is checked again when the click arrives, so no state other than CanClaim runs
        // the callback or closes the dialog.
        if (mOpenParam.ClaimState != "CanClaim")
        {
            return;
        }
        if (mOpenParam.OnCollectFunc != null)
        {
            mOpenParam.OnCollectFunc();
        }
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }
}
