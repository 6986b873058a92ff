/*
 * Fills one mail-attachment cell from a MailAttachment. Gold shows a localized gold label and the
 * gold sprite. A normal item shows its icon, name and quality colours from the item table. Every
 * type shows the quantity.
 */
using UnityEngine;
using proto_structs;

public class AttachmentItem : MonoBehaviour {

	public LoadTexture texItemIcon;
	public UISprite sprQuality;
	public UILabel lblName;
	public UILabel lblCount;
	
	public UISprite sprGold;
	public GameObject item;
	

	private MailAttachment _attachment;

	public void SetData(MailAttachment vo)
	{
		_attachment = vo;
		// Types other than gold and normal leave the sprites and name as an earlier call left
		// them, and only the count is updated.
		if(vo.type == ItemType.ITEM_GOLD)
		{
			lblName.text = DI18n.T("common.gold");
			sprGold.gameObject.SetActive(true);
			item.SetActive(false);
		}
		else if(vo.type == ItemType.ITEM_NORMAL)
		{
			sprGold.gameObject.SetActive(false);
			item.SetActive(true);

			GDSKit.item currentitem = GDSKit.item.GetInstance(_attachment.name);
			if (currentitem != null) {
				texItemIcon.spriteName=currentitem.item_icon;
				lblName.text = ItemVO.getName(currentitem);
				lblName.color = Utils.getQualityColor(currentitem.item_quality);
				sprQuality.color = Utils.getQualityColor(currentitem.item_quality);
			}
		}
		lblCount.text = _attachment.quantity.ToString();
		
		lblCount.GetComponent<GUIAnchor>().SetDirty();
	}

	public MailAttachment VO
	{
		get{ return _attachment; }
	}
}
