/// <summary>
/// Buying skill points with gold. Opens with the count already bought today: the VIP level allows
/// buy_skillpoint_time purchases, priced by general_skill_buy for the next count. Without purchases
/// left, the dialog points to the next VIP level instead.
/// </summary>
public class SkillPointMediator : Mediator<SkillPointDialog>
{
    private int mBoughtTimes;

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        mBoughtTimes = param is int ? (int)param : 0;
        View.InitStatic();

        GDSKit.vip vipGds = App.ProxyMgr.VIPProxy.CurrentLevelGDS();
        int limit = vipGds != null ? vipGds.buy_skillpoint_time : 0;
        int left = limit > mBoughtTimes ? limit - mBoughtTimes : 0;
        GDSKit.general_skill_buy price = GDSKit.general_skill_buy.GetInstance(mBoughtTimes + 1);
        bool canBuy = left > 0 && price != null;

        View.lblBuyTimes.text = left + "/" + limit;
        View.lblGold.text = price != null ? price.general_skill_buy_price.ToString() : string.Empty;
        View.btnBuy.isEnabled = canBuy;
        Utils.SetActive(View.objBuyRoot, canBuy);
        Utils.SetActive(View.objIncVipRoot, !canBuy);

        int vipLevel = App.ProxyMgr.VIPProxy.VIPLevel();
        bool hasNextVip = vipLevel < App.ProxyMgr.VIPProxy.MaxVIPLevel;
        Utils.SetActive(View.objNextVipRoot, hasNextVip);
        if (hasNextVip)
        {
            View.lblNextVipLevel.text = (vipLevel + 1).ToString();
        }

        UIEventListener.Get(View.btnBuy.gameObject).onClick = go => OnBuy(price);
        UIEventListener.Get(View.btnIncreaseVip.gameObject).onClick = go =>
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
            App.GUIMgr.OpenDialog(GUIDialogId.VIPDetail, null);
        };
    }

    void OnBuy(GDSKit.general_skill_buy price)
    {
        if (price == null || !App.ProxyMgr.PlayerProxy.IsEnoughGold(price.general_skill_buy_price))
        {
            return;
        }
        App.ProxyMgr.PlayerProxy.DoBuySkillPoints();
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }
}
