/*
 * Displays one reward as an icon tile with a quality-tinted frame and a count label, and opens a
 * detail dialog when clicked. SetData picks the icon, frame and label for the reward type and uses
 * SetActiveBatch to show only those among the tile's direct children. It looks up names and
 * quality in GDSKit tables. Unsupported types throw from SetData, while OnSelfClick reacts only to
 * generals, general fragments and normal items. Width and Height expose the bounding rect so grids
 * can place tiles.
 */
using UnityEngine;

public class TournamentRewardScrap : MonoBehaviour 
{
    /// <summary>
    /// Outline for the fragment sprite in normalized coordinates. It is a unit square with the
    /// corners at (0,0) and (1,1) cut off at 0.292, which gives a hexagon. It is applied to every
    /// fragment tile.
    /// </summary>
    private static readonly System.Collections.Generic.List<Vector2> fragmentSprPolys =
        new System.Collections.Generic.List<Vector2>() {
            new Vector2(1f, 0f),
            new Vector2(0.292f, 0f),
            new Vector2(0f, 0.292f),
            new Vector2(0f, 1f),
            new Vector2(0.708f, 1f),
            new Vector2(1f, 0.708f)
        };
        
    public UILabel lblBottom;
    public UISprite sprGenrealFrame;
    public UISprite sprFragmentFrame;
    public UISprite sprOtherFrame;
    public UISprite sprGeneral;
    public PolygonSprite sprFragment;
    public UISprite sprOther;
    public LoadTexture texOther;
    public GUIAnchor boundingRect;
    public GeneralColor generalColor;

    private proto_structs.Reward vo;

    /// <summary>
    /// Size of the bounding rect, which the rank reward list reads to lay out and size its grid.
    /// </summary>
    public float Width
    {
        get { return boundingRect.width; }
    }

    public float Height
    {
        get { return boundingRect.height; }
    }

	public void SetData(proto_structs.Reward ri)
	{
        vo = ri;

        switch (vo.type)
        {
            case proto_structs.ItemType.ITEM_GENERAL:
                {
                    // The icon sprite name is built from the general's name in lower case. The
                    // frame colour comes from the general's quality.
                    SetActiveBatch(sprGeneral.gameObject, sprGenrealFrame.gameObject, lblBottom.gameObject);
                    var gnr = GDSKit.general_stats.GetInstance(vo.name);
                    sprGeneral.spriteName = "gnr_icon_" + gnr.general_name.ToLower();
                    sprGenrealFrame.color = generalColor.GetGeneralColor(gnr.general_quality);
                    lblBottom.text = "x" + vo.num;
                }
                break;

            case proto_structs.ItemType.ITEM_GENERAL_FRAGMENTS:
                {
                    SetActiveBatch(sprFragment.gameObject, sprFragmentFrame.gameObject, lblBottom.gameObject);
                    var data = GDSKit.general_fragment_state.GetInstance(vo.name);
                    sprFragment.spriteName = "gnr_icon_" + data.general_fragment_icon.ToLower();
                    // Applies the hexagon outline each time, replacing any outline the tile held
                    // before.
                    sprFragment.ClearAndAddPolygon(fragmentSprPolys);
                    // The frame colour comes from the quality of the general this fragment belongs
                    // to, not from the fragment entry.
                    var gnr = GDSKit.general_stats.GetInstance(data.fragment_matching_general);
                    sprFragmentFrame.color = generalColor.GetGeneralColor(gnr.general_quality);
                    lblBottom.text = "x" + vo.num;      
                }
                break;

            case proto_structs.ItemType.ITEM_NORMAL:
                {
                    SetActiveBatch(texOther.gameObject, sprOtherFrame.gameObject, lblBottom.gameObject);
                    // The icon name and frame quality for a normal item come from its GDSKit item
                    // entry.
                    var item = GDSKit.item.GetInstance(vo.name);
                    texOther.spriteName = item.item_icon;
                    sprOtherFrame.color = generalColor.GetGeneralColor(item.item_quality);
                    lblBottom.text = "x" + vo.num;    
                }
                break;

            // Resource rewards use a fixed icon and the fixed quality value 6 for the frame. They
            // show the bare number without the x prefix.
            case proto_structs.ItemType.ITEM_FOOD:
                {
                    SetActiveBatch(texOther.gameObject, sprOtherFrame.gameObject, lblBottom.gameObject);
                    texOther.spriteName = "item_less_food";
                    sprOtherFrame.color = generalColor.GetGeneralColor(6);
                    lblBottom.text = string.Empty + vo.num;    
                }
                break;

            case proto_structs.ItemType.ITEM_WOOD:
                {
                    SetActiveBatch(texOther.gameObject, sprOtherFrame.gameObject, lblBottom.gameObject);
                    texOther.spriteName = "item_less_wood";
                    sprOtherFrame.color = generalColor.GetGeneralColor(6);
                    lblBottom.text = string.Empty + vo.num;    
                }
                break;

            case proto_structs.ItemType.ITEM_SILVER:
                {
                    SetActiveBatch(texOther.gameObject, sprOtherFrame.gameObject, lblBottom.gameObject);
                    texOther.spriteName = "item_less_silver";
                    sprOtherFrame.color = generalColor.GetGeneralColor(6);
                    lblBottom.text = string.Empty + vo.num;    
                }
                break;

            case proto_structs.ItemType.ITEM_GOLD:
                {
                    SetActiveBatch(texOther.gameObject, sprOtherFrame.gameObject, lblBottom.gameObject);
                    texOther.spriteName = "item_gold";
                    sprOtherFrame.color = generalColor.GetGeneralColor(6);
                    lblBottom.text = string.Empty + vo.num;    
                }
                break;

            // Exploit rewards share the resource layout, with their own fixed icon.
            case proto_structs.ItemType.ITEM_GENERAL_EXPLOIT:
                {
                    SetActiveBatch(texOther.gameObject, sprOtherFrame.gameObject, lblBottom.gameObject);
                    texOther.spriteName = "general_exploit";
                    sprOtherFrame.color = generalColor.GetGeneralColor(6);
                    lblBottom.text = string.Empty + vo.num;    
                }
                break;

            default:
                // Any other reward type throws NotSupportedException out of SetData.
                throw new System.NotSupportedException();
        }
	}
    
    /// <summary>
    /// Activates each direct child of this tile that is one of the given objects and deactivates
    /// every other child. Passed objects that are not direct children are left alone. Example:
    /// passing the general icon, its frame and the label hides the fragment and other-item
    /// children.
    /// </summary>
    private void SetActiveBatch(params GameObject[] gos)
    {
        var childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            var child = transform.GetChild(i);
            var find = false;
            foreach (var go in gos)
            {
                if (go == child.gameObject)
                {
                    find = true;
                    break;
                }
            }
            Utils.SetActive(child.gameObject, find);
        }
    }

    /// <summary>
    /// Does nothing before SetData has run. Resource and exploit rewards open no dialog.
    /// </summary>
    public void OnSelfClick()
    {
        if (null == vo)
        {
            return;
        }

        switch (vo.type)
        {
            case proto_structs.ItemType.ITEM_GENERAL:
                {
                    var gnr = GDSKit.general_stats.GetInstance(vo.name);
                    App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, gnr);
                }
                break;

            case proto_structs.ItemType.ITEM_GENERAL_FRAGMENTS:
                {
                    var data = new ItemInfoMediator.ItemInfoVM();
                    data.name = vo.name;
                    // Removes a trailing _fragment from the name, so abc_fragment becomes abc,
                    // before opening the item info dialog as a fragment.
                    if (data.name.EndsWith("_fragment")) 
                    {
                        data.name = data.name.Substring(0, data.name.Length - "_fragment".Length);
                    }
                    data.type = DropItemVO.DropType.FRAGMENT;
                    App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, data);
                }
                break;

            case proto_structs.ItemType.ITEM_NORMAL:
                {
                    var data = new ItemInfoMediator.ItemInfoVM();
                    data.name = vo.name;
                    data.type = DropItemVO.DropType.ITEM;
                    App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, data);
                }
                break;
            
            default:
                break;
        }
    }
}
