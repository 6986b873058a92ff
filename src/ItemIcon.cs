/*
 * Shows an item's icon and tints its quality sprite by the item's quality.
 */
using UnityEngine;

public class ItemIcon : MonoBehaviour {

    public LoadTexture texIcon;
    public UISprite sprQuatity;

    public void SetData(GDSKit.item item)
    {
        texIcon.spriteName = item.item_icon;
        sprQuatity.color = Utils.getQualityColor(item.item_quality);
    }
}
