/*
 * Draws one entry of the item list in one of two modes. Inventory mode shows a use button, and
 * store mode shows the price and a buy button. SetData first fills the shared fields: icon,
 * quality-coloured title, description, owned count and button texts. It then shows one group and
 * hides the other, using the filter type. The button callbacks pass the stored item to the
 * handlers that the owning list assigns.
 */
using UnityEngine;
using System;

public class ItemListItem : MonoBehaviour {

    /// <summary>
    /// Kept so that the buy and use callbacks report the item this row currently shows.
    /// </summary>
    private ItemVO mItem;
    public UILabel lblTitle;
    public ItemIcon itemIcon;
    public UILabel lblDesc;
    public UILabel lblOwn;
    public UISprite sprHotFlag;
    // store item
    public GameObject storeGroup;
    public UIButton btnBuy;
    public UILabel lblBuy;
    public UILabel lblDefaultPrice;
    public UILabel lblOffPrice;
    public Color colOffPrice;
    // inventory item
    public GameObject inventoryGroup;
    public UIButton btnUse;
    public UILabel lblUse;

    public Action<ItemVO> hdlBtnBuyClicked;
    public Action<ItemVO> hdlBtnUseClicked;

	public void SetData (ItemVO itemVO, ItemFilterType filterType) {

        mItem = itemVO;
        itemIcon.SetData(itemVO.item);
        lblTitle.text = itemVO.name;
        // The title uses the same quality colour as the icon's quality sprite.
        lblTitle.color = Utils.getQualityColor(itemVO.item.item_quality);
        lblDesc.text = itemVO.desc;
        lblOwn.text = DI18n.T("common.own") + ": " + UILabel.FormateNumberText(itemVO.ownCnt.ToString(), UILabel.NumShowType.Full);
        lblBuy.text = DI18n.T("button.buy");
        lblUse.text = DI18n.T("button.use");

        // multi-settings for different item list filter type
        // inventory item
        if (filterType == ItemFilterType.Inventory)
        {
            // Inventory mode hides the price group. The use button shows only when is_usable is
            // non-zero.
            storeGroup.SetActive(false);
            inventoryGroup.SetActive(true);
            // is_usable = 0 is not usable , 1 is usable.
            btnUse.gameObject.SetActive(itemVO.item.is_usable != 0);
        }
        // store item
        else
        {
            // Store mode: every value other than Inventory lands here.
            storeGroup.SetActive(true);
            inventoryGroup.SetActive(false);
            // Discounted item: for example, a default of 100 and an off price of 80 show a
            // struck-through 100 in colOffPrice next to 80. With equal prices, only the default
            // price shows.
            if (itemVO.shop.default_price != itemVO.shop.off_price)
            {
                lblDefaultPrice.gameObject.SetActive(true);
                // [s]...[/s] is NGUI's strikethrough markup, and the colour prefix tints the
                // struck price.
                lblDefaultPrice.text = Utils.ToHtmlColor(colOffPrice) + "[s]" + UILabel.FormateNumberText(itemVO.shop.default_price.ToString(), UILabel.NumShowType.Full) + "[/s]";
                lblOffPrice.gameObject.SetActive(true);
                // Concatenating with "" turns the off price into a string without the full number
                // formatting used for the default price.
                lblOffPrice.text = itemVO.shop.off_price + "";
            }
            else 
            {
                lblDefaultPrice.gameObject.SetActive(true);
                lblDefaultPrice.text = UILabel.FormateNumberText(itemVO.shop.default_price.ToString(), UILabel.NumShowType.Full);
                lblOffPrice.gameObject.SetActive(false);
            }

            // is_hot = 0 is not hot
            sprHotFlag.gameObject.SetActive(itemVO.shop.is_hot != 0);
        }
	}

    // EventHandler
    public void OnBtnBuyClicked() {

        // Throws if the handler is unassigned. ItemListView sets both handlers every time it fills
        // a row.
        hdlBtnBuyClicked(mItem);
    }

    public void OnBtnUseClicked()
    {
        hdlBtnUseClicked(mItem);
    }
}
