/*
 * Shows one reward or cost icon cell for any drop kind (general, item, resource, fragment or an
 * experience-like value) from a DropItemVO, and opens detail dialogs when it is clicked. SetData
 * is the entry point. It switches between the common and fragment roots, picks the sprite or
 * texture icon, and works out the name and quality colours. It writes the count into the label the
 * style selects and, when a cost label and grid exist, lets UpdateStyle adjust scale and
 * visibility before the grid is repositioned. OnClick and ShowGeneralDetail read the stored vo, so
 * SetData must run first.
 */
using UnityEngine;

/// <summary>
/// 描述：统一的物品图标，可以显示多种类型的物品图标
/// </summary>
public class DropItem : MonoBehaviour
{
    /// <summary>
    /// Sprite icon used only by the GENERAL drop type; the other non-fragment types switch it off
    /// and use texIcon instead.
    /// </summary>
    public UISprite icon;
    /// <summary>
    /// Texture icon for item, resource and experience-style drops; SetData always turns it on or
    /// off opposite to icon.
    /// </summary>
    public LoadTexture texIcon;
    /// <summary>
    /// Quality frame tinted from vo.quality after the switch; resource and experience-style types
    /// reset quality to 0 first, so they get the quality-0 tint.
    /// </summary>
    public UISprite frame;
    public UILabel count;                  // 数字在图标底部
    public UILabel lblCountBesides;        // 数字在图标右侧
    public UILabel lblName;

    /// <summary>
    /// Lays out the count and name labels; SetData calls Reposition on it last so the layout
    /// matches the labels' final visibility.
    /// </summary>
    public UIGrid gridLabel;

    /// <summary>
    /// Receives owned/required text, e.g. 3/5, on every SetData call; whether it is assigned also
    /// decides whether UpdateStyle runs at all.
    /// </summary>
    public UILabel lblCount_cost;           // 数字样式cost
    public UILabel lblCount_luckyDraw;
    /// <summary>
    /// Root of lblCount_luckyDraw; the CountRightBottom style turns it on, and most UpdateStyle
    /// branches turn it off.
    /// </summary>
    public GameObject luckyDraw;

    public GameObject commonIcon;           // 普通显示根节点
    public GameObject fragmentIcon;         // 碎片显示根节点
    /// <summary>
    /// Both fragment-root polygon sprites get the shared outline in Awake; sprGeneral also carries
    /// the general's portrait for fragment drops.
    /// </summary>
    public PolygonSprite sprGeneral;
    public PolygonSprite sprBg;
    public UISprite sprQualityFrame;


    /// <summary>
    /// Data from the last SetData call; UpdateStyle, OnClick and ShowGeneralDetail all read it.
    /// </summary>
    private DropItemVO vo;
    /// <summary>
    /// Outline shared by every instance, built once in the static constructor before any instance
    /// exists.
    /// </summary>
    private static System.Collections.Generic.List<Vector2> polys;
	/// <summary>
	/// Gate for OnClick, true by default; setting it false through showItemToaster makes clicks do
	/// nothing.
	/// </summary>
	private bool _showItemToaster = true;
    // 物品数量的默认字体颜色
    public static Color defaultCountCol = new Color(255.0f / 255.0f, 248.0f / 255.0f, 202.0f / 255.0f);
    // 资源奖励，数量大于0的时候，其数量字体颜色
    public static Color countResGainCol = new Color(21.0f / 255.0f, 216.0f / 255.0f, 64.0f / 255.0f);
    // 资源扣除，数量小于0的时候，其数量字体颜色
    public static Color countResLoseCol = new Color(250.0f / 255.0f, 187.0f / 255.0f, 48.0f / 255.0f);

    /// <summary>
    /// 重新设置大小大小
    /// </summary>
    /// <param name="localScale"></param>
    public void SetLocalScale(Vector3 localScale)
    {
        transform.localScale = localScale;
    }

    /// <summary>
    /// 静态构造函数，静态构造函数会在类或者对象被调用之前调用
    /// </summary>
    static DropItem()
    {
        // 初始化多边形
        polys = new System.Collections.Generic.List<Vector2>();
        // Points lie in the unit square and run around the outline: the bottom-left and top-right
        // corners are cut 0.292 along each side, which gives six vertices.
        polys.Add(new Vector2(1f, 0f));
        polys.Add(new Vector2(0.292f, 0f));
        polys.Add(new Vector2(0f, 0.292f));
        polys.Add(new Vector2(0f, 1f));
        polys.Add(new Vector2(0.708f, 1f));
        polys.Add(new Vector2(1f, 0.708f));
    }

    void Awake()
    {
        // Each polygon sprite is optional; only the ones assigned get the outline.
        if (null != sprGeneral)
        {
            sprGeneral.ClearAndAddPolygon(polys);
        }

        if (null != sprBg)
        {
            sprBg.ClearAndAddPolygon(polys);
        }
    }

    /// <summary>
    /// 设置数据信息
    /// </summary>
    /// <param name="vo">掉落物品数据</param>
    public void SetData(DropItemVO vo)
    {
        this.vo = vo;

        // For an unhandled drop type nameTxt stays null and nameColor stays clear, which later
        // hides the name label and leaves its colour untouched.
        string nameTxt = null;
        Color nameColor = Color.clear;
        // Only the RESOURCE branch changes this, by the sign of the count.
        Color curCountCol = defaultCountCol;

        // 是否显示框
        bool showFrame = true;

        switch (vo.mDropType)
        {
            case DropItemVO.DropType.GENERAL:
                {
                    // 切换图标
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

                    // The sprite and localisation key both use the lower-cased general name; e.g.
                    // a general named Abc gives the sprite gnr_icon_abc.
                    icon.spriteName = "gnr_icon_" + vo.mGeneralInfo.name.ToLower();

                    // 获得物品名
                    nameTxt = DI18n.T("general." + vo.mGeneralInfo.name.ToLower() + ".name");

                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            case DropItemVO.DropType.ITEM:
                {
                    // 切换图标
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

                    // Items use their own icon name for the texture, and the name key uses
                    // itemName with its case unchanged.
                    texIcon.spriteName = vo.mItemInfo.iconName;

                    // 获得物品名
                    nameTxt = DI18n.T("item." + vo.mItemInfo.itemName + ".name");

                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            case DropItemVO.DropType.RESOURCE:
                {
                    // 切换图标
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
                    
                    texIcon.spriteName = vo.mItemInfo.iconName;


                    // 资源类型，使用资源名当做itemName
                    nameTxt = vo.mItemInfo.itemName;

                    // Name colour comes from quality 0 directly, not from vo.quality.
                    nameColor = Utils.getQualityColor(0);

                    // E.g. +500 gives the gain colour and -500 the lose colour; a count of 0 keeps
                    // the default colour.
                    if (0 != vo.count)
                    {
                        curCountCol = vo.count > 0 ? countResGainCol : countResLoseCol;
                    }

                    // Reset so that the frame tint after the switch uses the quality-0 colour.
                    vo.quality = 0;
                    showFrame = true;
                }
                break;
            case DropItemVO.DropType.FRAGMENT:
                {
                    // 切换图标
                    if (commonIcon != null)
                    {
                        commonIcon.SetActive(false);
                    }

                    if (fragmentIcon != null)
                    {
                        fragmentIcon.SetActive(true);

                        // The rbg child of the fragment root is hidden whenever it exists.
                        var trans = fragmentIcon.transform.FindChild("rbg");
                        if (trans != null)
                        {
                            trans.gameObject.SetActive(false);
                        }
                    }

                    // Unlike the root objects, these two sprites have no null checks, so fragment
                    // drops need both of them assigned.
                    sprGeneral.spriteName = "gnr_icon_" + vo.mGeneralInfo.name.ToLower();
                    sprQualityFrame.color = Utils.getQualityColor(vo.quality);

                    // 获得物品名
                    nameTxt = DropItemVO.GetFragmentText(vo.mGeneralInfo.name);

                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            // This case and the three after it share one pattern: texture icon, quality reset to
            // 0, and a fixed localisation key for the name.
            case DropItemVO.DropType.GENERAL_EXP:
                {
                    // 切换图标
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

                    texIcon.spriteName = vo.mItemInfo.iconName;

                    nameTxt = DI18n.T("common.general_exp");

                    vo.quality = 0;
                    showFrame = true;
                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            case DropItemVO.DropType.GENERAL_EXPLOIT:
                {
                    // 切换图标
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

                    texIcon.spriteName = vo.mItemInfo.iconName;

                    nameTxt = DI18n.T("common.honor");

                    vo.quality = 0;
                    showFrame = true;
                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            case DropItemVO.DropType.GENERAL_SOUL:
                {
                    // 切换图标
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

                    texIcon.spriteName = vo.mItemInfo.iconName;

                    nameTxt = DI18n.T("common.general_enhance_value");

                    vo.quality = 0;
                    showFrame = true;
                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            case DropItemVO.DropType.VIP_EXP:
                {
                    // 切换图标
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

                    texIcon.spriteName = vo.mItemInfo.iconName;

                    nameTxt = DI18n.T("common.vip_exp");

                    vo.quality = 0;
                    showFrame = true;
                    nameColor = Utils.getQualityColor(vo.quality);
                }
                break;
            default:
                break;
        }

        // 设置框体
        frame.color = Utils.getQualityColor(vo.quality);
        frame.gameObject.SetActive(showFrame);

        // 显示缩略
        UILabel.NumShowType numShowType = UILabel.NumShowType.Short;
        // Gold counts are written in full; every other item type uses the short form.
        if (vo.itemType == proto_structs.ItemType.ITEM_GOLD)
        {
            numShowType = UILabel.NumShowType.Full;
        }

        // Resources get no x prefix, so a count of 20 shows as the formatted 20 for a resource and
        // as x plus the formatted 20 for anything else.
        string countText = ((vo.mDropType == DropItemVO.DropType.RESOURCE) ? string.Empty : "x") + UILabel.FormateNumberText(vo.count.ToString(), numShowType);

        // 物品数量
        if (vo.isShowCount)
        {
            // The style picks which label gets the count; labels a branch doesn't mention keep the
            // visibility they had.
            switch (vo.style)
            {
                case DropItemVO.DropStyle.CountBelowIcon:
                case DropItemVO.DropStyle.LuckyDraw: // 显示一次抽取物品的图标
                    {
                        count.text = countText;
                        count.color = curCountCol;
                        Utils.SetActive(count.gameObject, true);
                    }
                    break;

                case DropItemVO.DropStyle.CountBesidesIcon:
                case DropItemVO.DropStyle.CountBesidesIconNoScale:
                case DropItemVO.DropStyle.SmallIconWithCountAtRight:
                    {
                        lblCountBesides.text = countText;
                        lblCountBesides.color = curCountCol;
                        Utils.SetActive(lblCountBesides.gameObject, true);
                    }
                    break;
                // This style sends the count to the lucky-draw label, hides the other count labels
                // and leaves the text colour as it was.
                case DropItemVO.DropStyle.CountRightBottom:
                    {
                        lblCount_luckyDraw.text = countText;
                        luckyDraw.SetActive(true);
                        lblCount_luckyDraw.gameObject.SetActive(true);
                        Utils.SetActive(count.gameObject, false);
                        Utils.SetActive(lblCountBesides.gameObject, false);
                        lblCount_cost.gameObject.SetActive(false);
                    }
                    break;
                // Styles with no count label here, such as Cost and NoCount, hide both count
                // labels.
                default:
                    {
                        if (null != count)
                        {
                            Utils.SetActive(count.gameObject, false);
                        }

                        if (null != lblCountBesides)
                        {
                            Utils.SetActive(lblCountBesides.gameObject, false);
                        }
                    }
                    break;
            }
        }
        else
        {
            // 不需要显示数量，隐藏
            if (null != count)
            {
                Utils.SetActive(count.gameObject, false);
            }

            if (null != lblCountBesides)
            {
                Utils.SetActive(lblCountBesides.gameObject, false);
            }
        }


        // 显示背包物品需要 扣除的数量（目前只有商人表里用到）
        if (lblCount_cost != null)
        {
            // Owning 3 of 5 needed gives 3/5 in the colour for false; the text is written whatever
            // the style, and UpdateStyle decides whether it is shown.
            lblCount_cost.text = vo.ownCount + "/" + vo.count;
            lblCount_cost.color = Utils.getItemCountColor(vo.ownCount >= vo.count);
        }

        // 物品名
        if (lblName != null)
        {
            lblName.text = nameTxt;
            // Color.clear marks that no colour was chosen, so the label keeps its current colour.
            if (nameColor != Color.clear)
            {
                lblName.color = nameColor;
            }
            // The name shows only when there is text and the data asks for a name.
            Utils.SetActive(lblName.gameObject, !string.IsNullOrEmpty(nameTxt) && vo.isShowName);
        }

        if (null != gridLabel)
        {
            if (null != lblCount_cost) // count和recost共享html, 因此共享gridLabel
            {
                // UpdateStyle runs after the count branches above, so its scale and visibility
                // settings override theirs.
                UpdateStyle();
            }

            // Comes last so the grid lays out the labels in their final visibility.
            gridLabel.Reposition();
        }
    }

    /// <summary>
    /// 显示将军详情.
    /// </summary>
    public void ShowGeneralDetail(GameObject go)
    {
        // Builds a fresh original general from the stored name, so SetData must have run; the go
        // argument is not read.
        App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, GeneralProxy.CreateOriginalGeneral(vo.mGeneralInfo.name));
    }

    /// <summary>
    /// Applies per-style scale and label visibility. It uses lblCountBesides, luckyDraw, count and
    /// lblName without null checks, so those must be assigned whenever lblCount_cost and gridLabel
    /// are. Styles with no case here, such as CountRightBottom, change nothing.
    /// </summary>
    private void UpdateStyle()
    {
        switch (vo.style)
        {
            case DropItemVO.DropStyle.CountBelowIcon:
                {
                    lblCount_cost.gameObject.SetActive(false);
                    lblCountBesides.gameObject.SetActive(false);
                    gridLabel.gameObject.SetActive(true);
                    luckyDraw.SetActive(false);
                }
                break;
            case DropItemVO.DropStyle.Cost:
                {
                    // Cost and CountBesidesIcon shrink the whole cell to 0.58, and
                    // CountBesidesIconNoScale to 0.86. The other styles never reset the scale, so
                    // a reused cell keeps the last value set.
                    transform.localScale = new Vector3(0.58f, 0.58f, 0.58f);
                    lblCount_cost.gameObject.SetActive(true);
                    lblCountBesides.gameObject.SetActive(false);
                    gridLabel.gameObject.SetActive(false);
                    luckyDraw.SetActive(false);
                }
                break;
            case DropItemVO.DropStyle.CountBesidesIcon:
                {
                    transform.localScale = new Vector3(0.58f, 0.58f, 0.58f);
                    lblCount_cost.gameObject.SetActive(false);
                    lblCountBesides.gameObject.SetActive(true);
                    gridLabel.gameObject.SetActive(false);
                    luckyDraw.SetActive(false);
                }
                break;
            case DropItemVO.DropStyle.CountBesidesIconNoScale:
                {
                    transform.localScale = new Vector3(0.86f, 0.86f, 0.86f);
                    lblCount_cost.gameObject.SetActive(false);
                    lblCountBesides.gameObject.SetActive(true);
                    gridLabel.gameObject.SetActive(false);
                    luckyDraw.SetActive(false);
                }
                break;
            case DropItemVO.DropStyle.LuckyDraw: // 显示一次抽取物品的图标
                {
                    luckyDraw.SetActive(false);
                    lblCount_cost.gameObject.SetActive(false);
                    lblCountBesides.gameObject.SetActive(false);
                    gridLabel.gameObject.SetActive(true);
                    // Here count is shown again and its text replaced by x plus the raw number,
                    // bypassing SetData's short formatting and its no-prefix rule for resources;
                    // general drops hide it.
                    count.gameObject.SetActive(true);
                    lblName.gameObject.SetActive(vo.isShowName);
                    lblCount_luckyDraw.gameObject.SetActive(vo.isShowCount);
                    if (vo.mDropType == DropItemVO.DropType.GENERAL)
                    {
                        count.gameObject.SetActive(false);
                    }
                    count.text = "x" + vo.count;
                }
                break;

            case DropItemVO.DropStyle.NoCount:
                {
                    lblCount_cost.gameObject.SetActive(false);
                    lblCountBesides.gameObject.SetActive(false);
                    gridLabel.gameObject.SetActive(false);
                    luckyDraw.SetActive(false);
                }
                break;
            case DropItemVO.DropStyle.SmallIconWithCountAtRight:
                {
                    lblCount_cost.gameObject.SetActive(false);
                    lblCountBesides.gameObject.SetActive(vo.isShowCount);
                    // Only the side label is scaled, to 2 in its own local space, on top of the
                    // cell's scale.
                    lblCountBesides.gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
                    gridLabel.gameObject.SetActive(false);
                    luckyDraw.SetActive(false);
                    break;
                }
        }
    }

    /// <summary>
    /// Read by OnClick; false turns the cell into a display-only icon.
    /// </summary>
    public bool showItemToaster
    {
        get { return _showItemToaster; }
        set { _showItemToaster = value; }
    }

	/// <summary>
	/// Only FRAGMENT, ITEM and GENERAL drops with a non-empty name open a dialog; other types and
	/// empty names do nothing.
	/// </summary>
	void OnClick()
	{
		if (showItemToaster)
		{
			ItemInfoMediator.ItemInfoVM item = new ItemInfoMediator.ItemInfoVM();
			item.type = vo.mDropType;
			// Fragments pass the general's name, and ItemInfoMediator looks up its fragment record
			// from that name.
			if (vo.mDropType == DropItemVO.DropType.FRAGMENT && !string.IsNullOrEmpty(vo.mGeneralInfo.name))
			{
				item.name = vo.mGeneralInfo.name;
				App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, item);

			}
			else if (vo.mDropType == DropItemVO.DropType.ITEM && !string.IsNullOrEmpty(vo.mItemInfo.itemName))
			{
				item.name = vo.mItemInfo.itemName;
				App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, item);

			}
			else if (vo.mDropType == DropItemVO.DropType.GENERAL && !string.IsNullOrEmpty(vo.mGeneralInfo.name))
			{
                // If the general dialog is already open, it is closed and reopened with this
                // general, waiting only for the animation lock, so repeated clicks replace its
                // content.
                var obj = App.GUIMgr.GetDialog(GUIDialogId.GeneralDetail);
			    if (obj == null)
			    {
					App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, GeneralProxy.CreateOriginalGeneral(vo.mGeneralInfo.name));
			    }
			    else
			    {
                    App.GUIMgr.CloseDialog(GUIDialogId.GeneralDetail);
                    App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, GeneralProxy.CreateOriginalGeneral(vo.mGeneralInfo.name),null,null,GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			    }
			}
		}

	}
}
