/*
 * Fills a general's enhance/evolve panel. SetData caches the general and its final info, then
 * draws only while the object is active in the hierarchy; OnEnable replays the cached data, so a
 * call made while hidden takes effect once the panel is shown. If GeneralProxy says the general is
 * due to evolve, the panel compares the current stats with those after one more evolve. It then
 * fills the cost grid with the needed fragments and items, and enables the evolve button only when
 * every cost is covered. Otherwise it compares the stats with those after one more enhance. It
 * then shows either the growth-point cost against the player's total or a max-level label.
 * PutIntoCostGrid reuses existing cost cells before instantiating new ones from the template.
 */
using UnityEngine;
using System;
using proto_structs;
using System.Collections.Generic;
using GDSKit;


public class GeneralEnhancement : MonoBehaviour
{
    public GameObject dropItemTemplate;

    public float dropItemScale = 0.58f;
    /// <summary>
    /// Applied to all four count labels of every cost cell.
    /// </summary>
    public int dropItemFontSize = 30;
    public GeneralProps generalProps;

    public GameObject enhanceArea;
    public UILabel totalEnhanceValue;
    public UILabel needEnhanceValue;
    public UIButton btnEnhance;
    public UILabel leftTimesTip;

    public GameObject evolveArea;
    public UIButton btnEvolve;
    public UIGrid costGrid;
    public TooltipBtn tooltip_enhance;
    public TooltipBtn tooltip_evolve;

    public UILabel lblTotalEnhanceValue;
    public UILabel lblEnhance;
    public UILabel lblEvolve;
    public UILabel lblCost;
    public UILabel lbEnhanceTop;

    /// <summary>
    /// Cached by SetData so that OnEnable can rebuild the panel.
    /// </summary>
    private GeneralProxy.GeneralFinalInfo mGeneralInfo;
    private General mGeneral;
    private void Start()
    {
        lblTotalEnhanceValue.text = DI18n.T("common.own");
        lblEnhance.text = DI18n.T("button.enhance");
        lblEvolve.text = DI18n.T("button.evolve");
        lblCost.text = DI18n.T("common.require");
        tooltip_enhance.msg = DI18n.T("hints.general.enhance");
        tooltip_evolve.msg = DI18n.T("hints.general.evolve");
    }

    private void OnEnable()
    {
        if (mGeneral != null)
        {
            SetData(mGeneral, mGeneralInfo);
        }
    }

    public void SetData(General general, GeneralProxy.GeneralFinalInfo generalInfo)
    {
        mGeneralInfo = generalInfo;
        mGeneral = general;
        // The data is stored before this check, so skipping the drawing here loses nothing;
        // OnEnable redraws from the stored values.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        GeneralProxy proxy = App.ProxyMgr.GeneralProxy;
        // Filled by IsGeneralShouldEvolve. It is also read in the enhance branch, where it builds
        // the remaining-enhance hint.
        GDSKit.general_evolve conf=null;
        if (proxy.IsGeneralShouldEvolve(mGeneral, mGeneralInfo, out conf))
        {
            lbEnhanceTop.gameObject.SetActive(false);//进阶清除升级到最高等级的提示
            //进阶
            enhanceArea.SetActive(false);

            // Stats whose change is highlighted in the evolve comparison.
            List<string> greenKeys = new List<string>();
            greenKeys.Add("attack");
            greenKeys.Add("defense");
            greenKeys.Add("life");
            greenKeys.Add("growrate");
            greenKeys.Add("leadership");

            // A next-evolve preview is built only for evolveTimes 0 to 4. At 5, nextInfo is null
            // and only the current stats are shown.
            bool showLineUp = (general.evolveTimes < 5);
            Dictionary<string, int> curInfo = generalInfo.CreateCompatibleInfoDict(general, true);
            Dictionary<string, int> nextInfo = showLineUp ? generalInfo.CreateCompatibleInfoDict(general, general.level, general.enhanseTimes, general.evolveTimes + 1, true) : null;
            if (conf != null)
            {
                generalProps.SetData(curInfo, nextInfo, true, greenKeys);
                evolveArea.SetActive(true);               

                bool okToEvolve = true;
                // Existing grid children are collected so that cells are reused by position. Index
                // 0 always holds the fragment cost.
                List<Transform> dropTransforms = new List<Transform>();
                for (int i = 0; i < costGrid.transform.childCount; i++)
                {
                    dropTransforms.Add(costGrid.transform.GetChild(i));
                }

                int index = 0;
                //进阶需要的武将碎片
                DropItemVO vo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                vo.mGeneralInfo.name = mGeneral.name;
                vo.quality = mGeneralInfo.quality;
                vo.count = conf.general_revolution_fragment_need;
                vo.ownCount = App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumberByGeneralName(mGeneral.name);
                vo.style = DropItemVO.DropStyle.Cost;
                // The fragment check sets the starting value of okToEvolve; each item below can
                // only turn it false.
                okToEvolve = PutIntoCostGrid(index, dropTransforms, vo);
                index++;

                //进阶需要道具
                foreach (GDSKit.general_evolve.composed_generl_revolution_item_need need in conf.generl_revolution_item_need)
                {

                    vo = new DropItemVO(DropItemVO.DropType.ITEM);
                    GDSKit.item itemConf = GDSKit.item.GetInstance(need.item_name);
                    vo.mItemInfo.order = itemConf.item_order;
                    vo.mItemInfo.iconName = itemConf.item_icon;
                    vo.mItemInfo.itemName = itemConf.item_name;
                    vo.quality = itemConf.item_quality;
                    vo.count = need.item_quantity;
                    vo.ownCount = App.ProxyMgr.PlayerItemProxy.GetItemCount(need.item_name);
                    vo.style = DropItemVO.DropStyle.Cost;

                    // Once a cost falls short, the remaining items are still drawn, but their
                    // results are ignored so the flag stays false.
                    if (okToEvolve)
                    {
                        okToEvolve = PutIntoCostGrid(index, dropTransforms, vo);
                    }
                    else
                    {
                        PutIntoCostGrid(index, dropTransforms, vo);
                    }

                    index++;
                }

                // Surplus cells left over from a general with more costs are hidden rather than
                // destroyed, so they can be reused later.
                for (; index < dropTransforms.Count; index++)
                {
                    dropTransforms[index].gameObject.SetActive(false);
                }
                // Forces the grid to lay out its cells again after the set of active cells
                // changed.
                costGrid.repositionNow = true;

                btnEvolve.isEnabled = okToEvolve;
            }
            else
            {
                generalProps.SetData(curInfo, nextInfo, true, null);
                evolveArea.SetActive(false);
            }
        }
        else
        {
            //更新属性
            evolveArea.SetActive(false);


            List<string> greenKeys = new List<string>();
            // Only growth rate is highlighted in the enhance comparison.
            greenKeys.Add("growrate");

            Dictionary<string, int> curInfo = generalInfo.CreateCompatibleInfoDict(general, true);
            // Leadership is left out of the current enhance stats.
            curInfo.Remove("leadership");
            // A next-enhance preview is built only while enhanseTimes is below 50.
            bool showEnhanceInfo = (general.enhanseTimes < 50);
            Dictionary<string, int> nextInfo = showEnhanceInfo ? generalInfo.CreateCompatibleInfoDict(general, general.level, general.enhanseTimes + 1, general.evolveTimes, true) : null;

            //更新资源
            int curNeedGrowthValue = proxy.GetCurNeedGrowthValue(mGeneral, mGeneralInfo);
            leftTimesTip.gameObject.SetActive(true);
            // A value of -1 is handled as the top enhance level: the enhance area is hidden and
            // the max-level label is shown instead.
            if (curNeedGrowthValue == -1)
            {
                generalProps.SetData(curInfo, nextInfo, true, null);
                enhanceArea.SetActive(false);

                lbEnhanceTop.gameObject.SetActive(true);
                lbEnhanceTop.text = DI18n.T("dialog.general.enhance.max_level");//升到达最高等级
            }
            else
            {
                lbEnhanceTop.gameObject.SetActive(false);
                nextInfo.Remove("leadership");
                generalProps.SetData(curInfo, nextInfo, true, greenKeys);
                enhanceArea.SetActive(true);
                needEnhanceValue.text = curNeedGrowthValue.ToString();
                long playerGrowth = App.ProxyMgr.PlayerProxy.player.growthPoint;
                totalEnhanceValue.text = playerGrowth.ToString();

                if (conf != null)
                {
                    int needLevel = conf.generl_revolution_need_gowth_level;
                    Dictionary<string, object> tipsParams = new Dictionary<string, object>();
                    tipsParams.Add("enhanced_times", general.enhanseTimes);
                    // Example: a needed growth level of 10 with 7 enhances done gives
                    // need_enhance_time 3.
                    tipsParams.Add("need_enhance_time", needLevel - general.enhanseTimes);
                    leftTimesTip.text = DI18n.T("dialog.general.evolve.need.enhance", tipsParams);
                }
                else
                {
                    // Without an evolve config, there is no target to count toward, so the hint is
                    // hidden.
                    leftTimesTip.gameObject.SetActive(false);
                }

                // Example: 120 growth points against a cost of 100 enables the button; 80 against
                // 100 disables it.
                btnEnhance.isEnabled = playerGrowth >= curNeedGrowthValue;
            }
        }
    }

    /// <summary>
    /// Puts vo into the cell at index, either reusing an existing child or instantiating the
    /// template under costGrid. It returns whether the owned count covers the required count.
    /// </summary>
    private bool PutIntoCostGrid(int index, List<Transform> drops, DropItemVO vo)
    {
        GameObject obj = null;
        if (index < drops.Count)
        {
            obj = drops[index].gameObject;
            obj.SetActive(true);
        }
        else
        {
            obj = GameObject.Instantiate(dropItemTemplate) as GameObject;
            Utils.AddChildAndReset(costGrid.gameObject, obj, true, true);            
        }

        DropItem drop = obj.GetComponent<DropItem>();
        drop.SetData(vo);
        drop.lblCount_cost.fontSize = dropItemFontSize;
        drop.count.fontSize = dropItemFontSize;
        drop.lblCount_luckyDraw.fontSize = dropItemFontSize;
        drop.lblCountBesides.fontSize = dropItemFontSize;

        // Equal counts pass: 5 owned of 5 needed returns true.
        return vo.ownCount >= vo.count;
    }
}
