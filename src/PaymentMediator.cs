/*
 * Connects PaymentDialog to the proxies. Buy clicks go to PaymentProxy, VIP data is read from
 * VIPProxy and PlayerProxy, and the dialog is refreshed on player, payment status and lock state
 * events. The VIP benefit button is disabled during opening and removal and enabled only once the
 * dialog has opened.
 */
using UnityEngine;


public class PaymentMediator : Mediator<PaymentDialog>
{
    public override void OnRegister()
    {
        base.OnRegister();

        // The handlers are assigned in OnRegister, before OnOpen runs View.Init, so they are in
        // place before any grid item exists.
        View.gridView.hdlBuyBtnClicked = OnBuyBtnClicked;
        View.hdlBtnVipBenefitClicked = OnVipBenefitClicked;
        AddListener(EventId.PlayerUpdate, OnPlayerUpdate);
        AddListener(EventId.PaymentStatusUpdate, OnPaymentStatusUpdate);
        AddListener(EventId.PaymentLockState, OnPaymentLockStateUpdate);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        
        View.Init();
         
        RefreshVIPLevel();

        // Disabled until OnOpened runs, so the button cannot be pressed while the dialog is still
        // opening.
        View.btnBenefit.isEnabled = false;

    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    private void RefreshVIPLevel()
    {
        int currentVIP = App.ProxyMgr.VIPProxy.VIPLevel();
        ulong praticalVip = App.ProxyMgr.VIPProxy.CurrentExp(App.ProxyMgr.PlayerProxy.player.vipExperience);

        // At the maximum level, the next level equals the current one and its required gold is 0.
        // Below it, the requirement comes from the vip table for level + 1.
        int nextLvl = currentVIP < App.ProxyMgr.VIPProxy.MaxVIPLevel ? currentVIP + 1 : currentVIP;
        ulong nextLvlExp = (ulong)(currentVIP < App.ProxyMgr.VIPProxy.MaxVIPLevel ? GDSKit.vip.GetInstance(nextLvl).need_recharge_gold : 0);
        View.SetVipLevel(currentVIP, praticalVip, nextLvl, nextLvlExp
            );
    }

    /// <summary>
    /// Runs after the dialog has finished opening. The benefit button is enabled only from this
    /// point.
    /// </summary>
    public override void OnOpened()
    {
        base.OnOpened();
        View.btnBenefit.isEnabled = true;

    }

    /// <summary>
    /// The button is disabled before the base removal runs, so it cannot be clicked during removal.
    /// </summary>
    public override void OnBeforeRemove()
    {
        View.btnBenefit.isEnabled = false;
        base.OnBeforeRemove();
    }

    private void OnPlayerUpdate(object param)
    {
        //refresh vip level

        RefreshVIPLevel();
    }

    /// <summary>
    /// Payment status and lock changes both just reload the grid. Each item reads its state from
    /// PaymentProxy again.
    /// </summary>
    private void OnPaymentStatusUpdate(object param)
    {
        View.gridView.Refresh();
    }

    private void OnPaymentLockStateUpdate(object param)
    {
        View.gridView.Refresh();
    }

    /// <summary>
    /// Always buys a quantity of 1 of the product id reported by the grid item.
    /// </summary>
    private void OnBuyBtnClicked(string commodityId)
    {
        

        App.ProxyMgr.PaymentProxy.BuyCommodity(commodityId, 1);
    }

    private void OnVipBenefitClicked()
    {
        

        // The event menu is closed and the VIP detail dialog opened only in the callback that runs
        // after all dialogs are closed.
        App.GUIMgr.CloseAllDialogs(() =>
        {
            App.GUIMgr.MainChrome.CloseEventMenu();
            App.GUIMgr.OpenDialog(GUIDialogId.VIPDetail, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        }); 
    }
}
