/*
 * Displays one shop entry from a ShopItemVO and opens its detail dialog on click. Awake clips the
 * general and background sprites to a shared six-point polygon and caches the atlases of icon and
 * sprGeneral. SetData later uses those cached atlases to swap icon between the common and the
 * general atlas. SetData also chooses which icon widgets are visible for the item type and fills
 * the name, owned count and quality colors. SetCanBuyText fills the remaining-purchase label
 * separately. OnClick uses the view model stored by SetData to pick the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour
{
    public UISprite icon;
    public LoadTexture texIcon;
    public UISprite frame;
    public GameObject commonIcon;
    public GameObject fragmentIcon;
    public PolygonSprite sprGeneral;
    public PolygonSprite sprBg;
    public UISprite sprQualityFrame;
    public UILabel nameLb;
    public UILabel canBuyNumLb;
    public UILabel ownNumLb;
    public Color ownNumColor;
    public Color buyNumColor;


    private UIAtlas commAtlas;
    private UIAtlas generaLAtlas;
    private ShopItemVO _vo;
    /// <summary>
    /// Normalized outline shared by all instances: the unit square with the corners at (0,0) and
    /// (1,1) cut off diagonally at 0.292.
    /// </summary>
    private static List<Vector2> polys = new List<Vector2>() { new Vector2(1, 0), new Vector2(0.292f, 0), new Vector2(0, 0.292f), new Vector2(0, 1), new Vector2(0.708f, 1), new Vector2(1, 0.708f) };

    private void Awake()
    {

        if (sprGeneral != null)
        {
            sprGeneral.ClearAndAddPolygon(polys);
        }
        if (sprBg != null)
        {

            sprBg.ClearAndAddPolygon(polys);
        }

        // Cached in Awake, before SetData reassigns icon.atlas, so the original common atlas can
        // be restored when an ITEM entry follows a GENERAL one.
        if (commAtlas == null)
        {
            commAtlas = icon.atlas;
        }
        if (generaLAtlas == null)
        {
            // The general atlas comes from sprGeneral and is later assigned to icon for GENERAL
            // entries.
            generaLAtlas = sprGeneral.atlas;
        }
    }
    public void SetData(ShopItemVO vo)
    {
        Color color = Color.white;
        _vo = vo;
        // ITEM and RESOURCE show the loaded texture. GENERAL shows the icon sprite from the
        // general atlas. FRAGMENT shows the polygon general sprite inside a quality-colored frame.
        // A type not listed here leaves every widget as it was.
        switch (vo.mItemType)
        {
            case ShopItemVO.ItemType.ITEM:
                if (commonIcon != null)
                {
                    commonIcon.SetActive(true);
                }
                if (fragmentIcon != null)
                {
                    fragmentIcon.SetActive(false);
                }
                // Resets icon to the common atlas even though icon is hidden for items, undoing
                // any earlier GENERAL assignment.
                icon.atlas = commAtlas;
                icon.gameObject.SetActive(false);
                texIcon.gameObject.SetActive(true);
                texIcon.spriteName = vo.icon;
                frame.gameObject.SetActive(true);
                break;
            case ShopItemVO.ItemType.FRAGMENT:
                if (commonIcon != null)
                {
                    commonIcon.SetActive(false);
                }
                if (fragmentIcon != null)
                {
                    fragmentIcon.SetActive(true);
                    // Hides the "rbg" child of the fragment icon when it exists.
                    var rbg = fragmentIcon.transform.FindChild("rbg");
                    if (rbg != null)
                    {
                        rbg.gameObject.SetActive(false);
                    }
                }
                sprQualityFrame.color = Utils.getQualityColor(vo.quality);
                sprGeneral.spriteName = vo.icon;
                frame.gameObject.SetActive(true);
                break;
            case ShopItemVO.ItemType.GENERAL:
                if (commonIcon != null)
                {
                    commonIcon.SetActive(true);
                }
                if (fragmentIcon != null)
                {
                    fragmentIcon.SetActive(false);
                }
                icon.gameObject.SetActive(true);
                texIcon.gameObject.SetActive(false);
                icon.atlas = generaLAtlas;
                icon.spriteName = vo.icon;
                frame.gameObject.SetActive(true);
                break;
            case ShopItemVO.ItemType.RESOURCE:
                if (commonIcon != null)
                {
                    commonIcon.SetActive(true);
                }
                if (fragmentIcon != null)
                {
                    fragmentIcon.SetActive(false);
                }
                icon.gameObject.SetActive(false);
                texIcon.gameObject.SetActive(true);
                texIcon.spriteName = vo.icon;
                frame.gameObject.SetActive(true);
                break;
        }
        // The same quality color is applied to the name label and the frame.
        color = Utils.getQualityColor(vo.quality);
        nameLb.color = color;
        ownNumLb.color = ownNumColor;
        ownNumLb.text = DI18n.T("dialog.blackmarket.own") + ": " + vo.itemCnt;
        frame.color = Utils.getQualityColor(vo.quality);
        canBuyNumLb.color = buyNumColor;
        // This replaces the text set a few lines above, so the label shows the common.own key
        // followed by itemCnt.
        ownNumLb.text = DI18n.T("common.own") + ": " + vo.itemCnt;
        nameLb.text = vo.itemName;

    }

    /// <summary>
    /// The number is shown as given, with no clamping at zero.
    /// </summary>
    public void SetCanBuyText(int num)
    {
        canBuyNumLb.text = string.Empty;
        canBuyNumLb.text = DI18n.T("dialog.alliance_shop.buy_enable") + ":" + num.ToString();
    }

    private void OnDestory()
    {

    }

    private void OnClick()
    {

        // Clicks are ignored until SetData has run, and for entries with an empty name.
        if (_vo == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(_vo.name))
        {
            return;
        }
        ItemInfoMediator.ItemInfoVM param = new ItemInfoMediator.ItemInfoVM();
        switch (_vo.mItemType)
        {
            case ShopItemVO.ItemType.ITEM:
                param.name = _vo.name;
                param.type = DropItemVO.DropType.ITEM;
                App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, param);
                break;
            case ShopItemVO.ItemType.FRAGMENT:
                param.type = DropItemVO.DropType.FRAGMENT;
                param.name = _vo.name;
                App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, param);
                break;
            case ShopItemVO.ItemType.GENERAL:
                // General entries open the general detail view with a freshly created general
                // instead of the ItemInfo parameter. RESOURCE entries match no case and open
                // nothing.
                App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, GeneralProxy.CreateOriginalGeneral(_vo.name));
                break;
        }
    }
}
