/*
 * Connects the monthly card panel to the payment proxy. It installs the view's two button
 * callbacks, initialises the view on open, and refreshes its buttons whenever payment status
 * changes. That listener is removed before the dialog goes away.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class ActivityPaymentMediator : Mediator<ActivityPaymentView> {
    public override void OnRegister()
    {
        base.OnRegister();
        View.gotHandle = GotCkickHandle;
        View.gotoBuyHandle = OnGotoBuyClickHandle;
        AddListener(EventId.PaymentStatusUpdate, OnPayMentUpdate);
    }
    
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.Init();
    }

    public override void OnBeforeRemove()
    {
        base.OnBeforeRemove();
        RmListener(EventId.PaymentStatusUpdate);
    }

    /// <summary>
    /// Scans every payment id and keeps the last goldmine that can be claimed. Nothing is sent when
    /// none qualifies, and the toaster appears only after the claim callback runs.
    /// </summary>
    void GotCkickHandle()
    {
        bool canClcaimed = false;
        string miningId = string.Empty;
        List<string> ids = App.ProxyMgr.PaymentProxy.GetAllPaymnetIds();
        for (int i = 0; i < ids.Count; ++i)
        {
            PaymentGoldMineRec rec = App.ProxyMgr.PaymentProxy.GetGoldmine(ids[i]);
            if (rec != null && PaymentProxy.CanClaimGoldmine(rec))
            {
                miningId = rec.id;
                canClcaimed = true;
            }
        }
        if (canClcaimed && !string.IsNullOrEmpty(miningId))
        {
            App.ProxyMgr.PaymentProxy.ClaimGoldmine(miningId, () =>{
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.monthlycard_bonus_claimed"), -1f);
            });
        }
    }

    /// <summary>
    /// Only the first payment id is checked. With no ids, or with a first product that can be
    /// bought, the activity dialog closes and the payment dialog opens; otherwise a confirmation
    /// popup is shown instead.
    /// </summary>
    void OnGotoBuyClickHandle()
    {
        List<string> ids = App.ProxyMgr.PaymentProxy.GetAllPaymnetIds();
        if (ids.Count > 0)
        {
            string productId = ids[0];
            if (App.ProxyMgr.PaymentProxy.CanBuyGoldmine(productId))
            {
                App.GUIMgr.CloseDialog(GUIDialogId.ActivityDialog);
                App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
            }
            else
            {
                App.GUIMgr.OpenConfirmation(DI18n.T("popup.monthly_card.remainingdays.error"), null);
            }
        }
        else
        {
            App.GUIMgr.CloseDialog(GUIDialogId.ActivityDialog);
            App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        }
    
    }

    void OnPayMentUpdate(object param)
    {
        View.UpdateView();
    }
}
