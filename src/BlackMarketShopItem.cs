/*
 * Binds one black-market grid cell to a BlackMarketItemVO. SetData fills the shared ShopItem
 * display, the buy button, both price labels and the currency icon, and stores the VO as the click
 * parameter of the button and the icon. A buy click hands that VO to buyHandle, which the view
 * assigns before calling SetData. A currency-icon click only reacts when the player lacks funds,
 * opening the gold shop or a prompt leading to fragment decomposition.
 */
using UnityEngine;

public class BlackMarketShopItem : MonoBehaviour
{
    public ShopItem shopItem;

    public UIButton buyBtn;

    public UILabel buyLb;

    public UISprite moneyIcon;

    public UISprite line;

    public UILabel originPriceLb;

    public UILabel priceLb;

    private BlackMarketItemVO vo;

    /// <summary>
    /// Set by the view for each cell. When it is null, buy clicks are ignored.
    /// </summary>
    public System.Action<BlackMarketItemVO> buyHandle;

    public void SetData(BlackMarketItemVO vo)
    {
        this.vo = vo;

        // Sold-out items keep a disabled button labelled as bought rather than being hidden.
        if (vo.CanBuy)
        {
            buyBtn.isEnabled = true;
            buyLb.text = DI18n.T("button.buy");
        }
        else
        {
            buyBtn.isEnabled = false;
            buyLb.text = DI18n.T("button.bought");
        }

        shopItem.SetData(vo.shopVo);
        priceLb.text = vo.price.ToString();
        originPriceLb.text = vo.itemShopGDS.coin_price.ToString();
        // The line sprite takes the width of the original-price label, so this must run after that
        // label's text is set.
        line.width = originPriceLb.width;
        // coin_price_type 2 means gold. Every other type is paid in growth points, matching
        // CheckCoin in the mediator.
        if (vo.itemShopGDS.coin_price_type == 2)
        {
            moneyIcon.spriteName = "icon_gold";
        }
        else
        {
            moneyIcon.spriteName = "com_growthvalue";
        }



        // Listeners are fetched per GameObject and their parameter replaced, so a reused pooled
        // cell is rebound to the new VO instead of gaining a second handler.
        UIEventListener btnUIE = UIEventListener.Get(buyBtn.gameObject);
        btnUIE.parameter = vo;
        btnUIE.onClick = ClickBuy;

        UIEventListener iconUIE = UIEventListener.Get(moneyIcon.gameObject);
        iconUIE.parameter = vo;
        iconUIE.onClick = OnClickMoney;

        shopItem.SetCanBuyText(vo.canBuyCount);
    }

    void ClickBuy(GameObject go)
    {
        UIEventListener btnUIE = UIEventListener.Get(go);
        if (btnUIE.parameter != null)
        {
            if (buyHandle != null)
            {
                var vo = (BlackMarketItemVO)btnUIE.parameter;
                buyHandle(vo);
            }
        }
    }

    void OnClickMoney(GameObject go)
    {
        UIEventListener uie = UIEventListener.Get(go);
        if (uie.parameter != null)
        {
            BlackMarketItemVO vo = (BlackMarketItemVO)uie.parameter;
            if (vo == null) return;

            
            // When the player has enough of the currency, nothing happens. Dialogs open only on a
            // shortfall.
            if (vo.itemShopGDS.coin_price_type == 2)
            {
                ulong goldNum = App.ProxyMgr.PlayerProxy.player.gold;
                if (goldNum < vo.price)
                {
                    ItemOperationRequest itemOp = new ItemOperationRequest();
                    itemOp.opType = ItemOperationType.VisitShop;
                    App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, itemOp);
                }
            }
            else
            {
                long growth = App.ProxyMgr.PlayerProxy.player.growthPoint;
                if (growth < vo.price)
                {
                    App.GUIMgr.OpenDialog(GUIDialogId.Confirmation,
                        new Tupple<string, string, System.Action>(DI18n.T("errors.blackmarket.lack"), DI18n.T("button.go_to"), () =>
                        {
                            App.GUIMgr.MainChrome.CloseCityInfoView();
                            App.GUIMgr.MainChrome.OpenEventMenu(new object[] { GUIViewId.GeneralView, "fragment" });
                            App.GUIMgr.OpenDialog(GUIDialogId.FragmentDecompose);
                        }));
                }
            }
        }
    }
}
