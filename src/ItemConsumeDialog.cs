/*
 * Renders the confirmation popup for consuming one item. Init fills the icon, name and quality
 * colour. It then shows either the owned count with a use button, or a price with a buy-and-use
 * button. Both buttons report through hdlUse, passing false for use and true for buy-and-use.
 * Update re-dirties the price anchor once, two frames after an Init that shows a price.
 */
using UnityEngine;

public class ItemConsumeDialog : GUIDialog
{
	public UILabel lblConfirm;
	public LoadTexture texItemIcon;
	public UILabel lblItemName;
	public UISprite sprItemQuatity;
	public UILabel lblOwn;
	public UILabel lblUse;
	public GameObject useGroup;
	public Color FixOwnColor;
	public Color OwnColor;
	
	public UILabel lblBuyAndUse;
	public UILabel lblPrice;
	public GUIAnchor anchPrice;
	public GameObject buyAndUseGroup;
	public Color DefaultColorWhenOff;
	public Color OffPriceColor;
	
	public System.Action<bool> hdlUse;
	
	/// <summary>
	/// Target frame for the one-off anchor refresh; -1 means no refresh is pending.
	/// </summary>
	int m_refreshFrameCount = -1;
	
	public void Init(int itemCount, GDSKit.shop _shop, GDSKit.item _item, string confirm, string useStr, string buyAndUseStr)
	{
		lblConfirm.text = confirm;
		lblConfirm.GetComponent<GUIAnchor>().SetDirty();
		texItemIcon.spriteName = _item.item_icon;
		sprItemQuatity.color = Utils.getQualityColor(_item.item_quality);
		lblItemName.text = ItemVO.getName(_item);
		lblItemName.GetComponent<GUIAnchor>().SetDirty();

		// A count of zero or less switches to the purchase layout.
		if (itemCount > 0) {
			useGroup.gameObject.SetActive(true);
			buyAndUseGroup.gameObject.SetActive(false);
			lblUse.text = useStr;
			lblUse.GetComponent<GUIAnchor>().SetDirty();
			lblOwn.text = Utils.ToHtmlColor(FixOwnColor) + DI18n.T("common.own") + ": " + Utils.ToHtmlColor(OwnColor) + itemCount.ToString();
			lblOwn.GetComponent<GUIAnchor>().SetDirty();
		} else {
			useGroup.gameObject.SetActive(false);
			buyAndUseGroup.gameObject.SetActive(true);
			lblBuyAndUse.text = buyAndUseStr;
			lblBuyAndUse.GetComponent<GUIAnchor>().SetDirty();
			// On a discount, the list price is struck through and followed by the sale price, each
			// in its own NGUI colour tag, so default 500 and off 400 show as [s]500[/s] 400.
			if (_shop.off_price < _shop.default_price) {
				lblPrice.text = Utils.ToHtmlColor(DefaultColorWhenOff) + "[s]" + _shop.default_price + "[/s] " + Utils.ToHtmlColor(OffPriceColor) + _shop.off_price.ToString();
			} else {
				lblPrice.text = _shop.default_price.ToString();
			}
			lblPrice.GetComponent<GUIAnchor>().SetDirty();
			// NGUI's anchor will cause a wrong behavior under iOS 5.0.x, so add a two frames update to workaround.
			m_refreshFrameCount = Time.frameCount + 2;
		}
	}
	
	void Update()
	{
		// Because this is an exact frame match, the refresh fires once: an Init at frame 100
		// refreshes at frame 102 only.
		if (m_refreshFrameCount == Time.frameCount) {
			anchPrice.GetComponent<GUIAnchor>().SetDirty();
		}
	}
	
	public void OnBtnUse()
	{
		if (null != hdlUse) {
			hdlUse(false);
		}
	}
	
	public void OnBtnUseAndBuy()
	{
		if (null != hdlUse) {
			hdlUse(true);
		}
	}
}
