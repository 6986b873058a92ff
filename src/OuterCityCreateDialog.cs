/*
 * Fills the outer city creation dialog for one secondary city index. It sets the fixed localized
 * labels, the recommended badge and the create button state. It also shows the silver, food and
 * wood costs, each colored by whether the city holds enough. When the config lists a required
 * item, the first one is shown in a DropItem that is loaded and instantiated asynchronously on
 * first use and reused afterwards.
 */
using proto_structs;
using UnityEngine;

public class OuterCityCreateDialog : GUIDialog
{
    public UILabel lblTitle;
    public UILabel lblTips;

    public UILabel lblRecommend;
    public GameObject goRecommendRoot;

    public UILabel lblResCityTitle;
    public UISprite sprResDisplayImage;
    public UILabel lblResDescription;
    public UISprite sprbackimageLeft1;
    public UISprite sprbackimageRight1;

    public UILabel lblMilitaryCityTitle;
    public UISprite sprMilitaryDisplayImage;
    public UILabel lblMilitaryDescription;
    public UISprite sprbackimageLeft2;
    public UISprite sprbackimageRight2;

    public UILabel lblSilverCost;
    public UILabel lblFoodCost;
    public UILabel lblWoodCost;

    public GameObject goItemRoot;
    private DropItem dropItem;

    public UILabel lblCreateText;

    public UIButton btnCreate;
    public GameObject frame1;
    public GameObject frame2;
    public GameObject root1;
    public GameObject root2;

    /// <summary>
    /// Secondary city index given to Init; the mediator also sends it with the create request.
    /// </summary>
    public int outerCityIndex { get; set; }

    /// <summary>
    /// Type chosen in the dialog, written by the mediator's frame selection and read when creating.
    /// </summary>
    public SatelliteCityType outerCityType { get; set; }

    /// <summary>
    /// Green marks costs the city can pay and orange marks costs it cannot.
    /// </summary>
    private static readonly Color enoughColor = new Color(48f / 255f, 255f / 255f, 0f / 255f);
    private static readonly Color notEnoughColor = new Color(250f / 255f, 120f / 255f, 0f / 255f);

    private static ResMgr.OnAssetLoadedFailed aww = null;

    public void Init(int index)
    {
        outerCityIndex = index;

        //不可变的静态信息
        lblTitle.text = DI18n.T("dialog.secondary_city.title");
        lblTips.text = DI18n.T("dialog.secondary_city.guide");
        lblResCityTitle.text = DI18n.T("building.economy_secondary_city.name");
        lblMilitaryCityTitle.text = DI18n.T("building.military_secondary_city.name");
        lblRecommend.text = DI18n.T("common.recommend");
        lblResDescription.text = DI18n.T("building.economy_secondary_city.desc");
        lblMilitaryDescription.text = DI18n.T("building.military_secondary_city.desc");
        lblCreateText.text = DI18n.T("button.build");


        #region 数据结构转换

        // The recommended marker is shown only for index 1.
        goRecommendRoot.SetActive(outerCityIndex == 1);

        // Button enablement comes from the outer city proxy check, separate from the per-resource
        // colors set below.
        btnCreate.isEnabled = App.ProxyMgr.OuterCityProxy.IsHaveEnoughToCreateOuterCity(outerCityIndex);

        var conf = GDSKit.secondary_city.GetInstance(outerCityIndex);
        lblSilverCost.text = conf.need_silver.ToString();
        lblFoodCost.text = conf.need_food.ToString();
        lblWoodCost.text = conf.need_wood.ToString();
        // Each cost is cast to uint before comparing: with silver 500 and need_silver 800, the
        // silver label turns orange.
        if (App.ProxyMgr.CityProxy.city.silver >= (uint)conf.need_silver)
        {
            lblSilverCost.color = enoughColor;
        }
        else
        {
            lblSilverCost.color = notEnoughColor;
        }

        if (App.ProxyMgr.CityProxy.city.food >= (uint)conf.need_food)
        {
            lblFoodCost.color = enoughColor;
        }
        else
        {
            lblFoodCost.color = notEnoughColor;
        }
        if (App.ProxyMgr.CityProxy.city.wood >= (uint)conf.need_wood)
        {
            lblWoodCost.color = enoughColor;
        }
        else
        {
            lblWoodCost.color = notEnoughColor;
        }

        goItemRoot.SetActive(conf.need_item.Length > 0);
        if (conf.need_item.Length > 0)
        {
            // The required item is looked up by its config name, then again by that entry's
            // item_name, and the second entry supplies order, icon, name and quality.
            var itemConfInConfing = GDSKit.item.GetInstance(conf.need_item[0].name);
            DropItemVO vo = new DropItemVO(DropItemVO.DropType.ITEM);
            
            var itemConf = GDSKit.item.GetInstance(itemConfInConfing.item_name);

            vo.mItemInfo.order = itemConf.item_order;
            vo.mItemInfo.iconName = itemConf.item_icon;
            vo.mItemInfo.itemName = itemConf.item_name;

            vo.quality = itemConf.item_quality;

            vo.count = (int)conf.need_item[0].num;
            // ownCount holds the player's current count, set beside the required count in cost
            // style.
            vo.ownCount = App.ProxyMgr.PlayerItemProxy.GetItemCount(itemConfInConfing.item_name);
            vo.style = DropItemVO.DropStyle.Cost;//此处是需求数，显示样式不同

            // The DropItem prefab loads asynchronously the first time and the callback uses this
            // call's vo; later calls only call SetData. A failed load leaves the item area empty.
            if (dropItem == null)
            {
                App.ResMgr.LoadAsync<GameObject>(this, "DropItem", (GameObject obj) =>
                {
                    GameObject item = Instantiate(obj) as GameObject;
                    dropItem = item.GetComponent<DropItem>();
                    Utils.AddChildAndReset(goItemRoot, item);
                    dropItem.lblCount_cost.fontSize = 50;
                    dropItem.SetData(vo);

                }, (string error) => { });
            }
            else
            {
                dropItem.SetData(vo);

            }
        }



        #endregion
    }
}
