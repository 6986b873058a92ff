/*
 * Fills the general reborn panel. SetData first clears the previous reward icons, then checks
 * whether the general can be reborn. If it cannot, it shows the reason; otherwise it builds one
 * DropItemVO per compensation and instantiates a DropItem for each into gridCompensation. Every
 * created icon is tracked in itemList so the next SetData call can remove it. The gold cost label
 * is taken from the consume list, and the reborn button forwards its click to rebornHandler, which
 * the owning view assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeneralReborn : MonoBehaviour
{
    /// <summary>
    /// Consume type id that marks a gold cost in RebornInfo.consumes; only entries with this type
    /// write lblGold.
    /// </summary>
    public const int ConsumeTypeGold = 7;//金砖

    public UIGrid gridCompensation;
    public UILabel lblCompensationTitle;
    public UILabel lblBtnReborn;
    public UILabel lblInrebornable;

    public GameObject goRebornable;
    public GameObject goInrebornable;

    public UILabel lblGold; //当前需要消耗的金钱数量

    public TooltipBtn tooltip;

    public UIButton btnReborn;
    
    public GameObject goGold;

    public DropItem dropItemTemplate;

    public System.Action rebornHandler;    //重生按钮点击时的回调

    /// <summary>
    /// Clamped to the range 0..1 when AddDropItem applies it.
    /// </summary>
    public float dropItemScale = 0.58f;
    public int dropItemFontSize = 30;

    void Start()
    {
        InitString();
    }

    // init string
    private void InitString()
    {
        lblCompensationTitle.text = DI18n.T("dialog.general.reborn.get");
        lblBtnReborn.text = DI18n.T("button.reborn");
        tooltip.msg = DI18n.T("hints.general.reborn");
    }

    public void OnRebornClick()
    {
        rebornHandler();
    }

    public void SetData(GeneralProxy.RebornInfo info)
    {
        // Old icons are removed before either early return, so a blocked general shows an empty
        // grid rather than another general's rewards.
        RemoveAllItems();

       var generalInfo= App.ProxyMgr.GeneralProxy.GetGeneralByName(info.generalName);

        // Team membership is tested before rebornability, so a general that fails both checks
        // shows misscondition2.
        if (App.ProxyMgr.MarchTeamProxy.IsGeneralInTeam(generalInfo))
        {
            lblInrebornable.text = DI18n.T("dialog.general.reborn.misscondition2");
            goInrebornable.SetActive(true);
            goRebornable.SetActive(false);
            return;
        }
        
        if (!App.ProxyMgr.GeneralProxy.Rebornable(info.generalName))
        {
            lblInrebornable.text = DI18n.T("dialog.general.reborn.misscondition1");
            goInrebornable.SetActive(true);
            goRebornable.SetActive(false);
            return;
        }
         goInrebornable.SetActive(false);
         goRebornable.SetActive(true);

        DropItemVO general = new DropItemVO(DropItemVO.DropType.GENERAL);
        general.mGeneralInfo.name = info.generalName;
        general.quality = GDSKit.general_stats.GetInstance(info.generalName).general_quality;
        general.count = 1;

        // The CountBelowIcon style given here is overwritten with CountBesidesIcon by
        // AddCompensationItem, like every other reward.
        DropItemVO generalExp = RewardParse.GetGeneralExp((uint)info.exp, DropItemVO.DropStyle.CountBelowIcon);

        DropItemVO food = new DropItemVO(DropItemVO.DropType.RESOURCE);
        food.mItemInfo.iconName = "item_growthvalue";
        food.count = (int)info.growth;

        DropItemVO silver = new DropItemVO(DropItemVO.DropType.RESOURCE);
        silver.mItemInfo.iconName = "item_less_silver";
        silver.count = (int) info.silver;

		DropItemVO fragment = new DropItemVO (DropItemVO.DropType.FRAGMENT);
        fragment.mGeneralInfo.name = info.generalName;
        fragment.quality = GDSKit.general_stats.GetInstance(info.generalName).general_quality;
		fragment.count = (int)info.fragment;

        // Icon order in the grid is general, fragments, each entry of info.items, then experience,
        // silver and growth; AddDropItem skips any of them whose count is zero.
        AddCompensationItem(general);
		AddCompensationItem (fragment);
        foreach (var item in info.items)
        {
            DropItemVO dropItem = new DropItemVO(DropItemVO.DropType.ITEM);
			GDSKit.item p = GDSKit.item.GetInstance(item.Item1);
			dropItem.count = (int)item.Item2;
			dropItem.mItemInfo.itemName = p.item_name;
			dropItem.mItemInfo.order = p.item_order;
			dropItem.mItemInfo.iconName = p.item_icon;
			dropItem.quality = p.item_quality;
			AddCompensationItem(dropItem);
        }

        AddCompensationItem(generalExp);
        AddCompensationItem(silver);
        AddCompensationItem(food);

        gridCompensation.Reposition();

        // The gold group shows whenever any cost exists; if no cost has ConsumeTypeGold, lblGold
        // keeps its earlier text, and with several gold entries the last one wins.
        goGold.SetActive(info.consumes.Length > 0);

        foreach (var cost in info.consumes)
        {
            if (cost.consume_type == ConsumeTypeGold)
            {
                lblGold.text = cost.consume_quantity.ToString();
            }
        }

    }

    void AddDropItem(DropItemVO item, UIGrid grid)
    {
        // Zero-count rewards get no icon, e.g. a reborn that refunds no fragments shows no
        // fragment slot.
        if (item.count == 0)
            return;
        
        item.isShowCount = true;

        GameObject go = Utils.AddPrefab(dropItemTemplate.gameObject, grid.gameObject, Vector3.zero);

        DropItem dropItem = go.GetComponent<DropItem>();
        dropItem.SetData(item);
        // Clamps the scale to 0..1: the default 0.58 is used as is, 1.5 becomes 1 and -0.2 becomes
        // 0.
        float scale = dropItemScale > 1 ? 1 : dropItemScale;
        scale = scale<0 ? 0 : scale;
        go.transform.localScale = Vector3.one*scale;
        dropItem.lblCount_cost.fontSize = dropItemFontSize;
        dropItem.count.fontSize = dropItemFontSize;
        dropItem.lblCount_luckyDraw.fontSize = dropItemFontSize;
        dropItem.lblCountBesides.fontSize = dropItemFontSize;

        // The instance is also recorded in itemList so RemoveAllItems can destroy it on the next
        // SetData.
        grid.AddChild(dropItem.transform);
        itemList.Add(go);
    }

    void AddCompensationItem(DropItemVO item)
    {
        item.style = DropItemVO.DropStyle.CountBesidesIcon;
        AddDropItem(item, gridCompensation);
    }

    private List<GameObject> itemList = new List<GameObject>();
    void RemoveAllItems()
    {
        for(int i=0; i<itemList.Count; i++)
        {
            var item = itemList[i];
            if(item != null)
            {
                // Destroy takes effect only at the end of the frame, so the item is detached
                // first; otherwise Reposition, run later in the same SetData call, would lay it
                // out together with the new items.
                item.transform.parent = null;
                GameObject.Destroy(item);
            }
        }
        itemList.Clear();
    }

    void OnEnable()
    {
        // Asks the grid to lay out its children again on its next update each time the panel
        // becomes active.
        gridCompensation.repositionNow = true;
    }
    
	
}
