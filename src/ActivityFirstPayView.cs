/*
 * Shows the first-recharge offer. Init sets the description, picks the pay or get button from the
 * first-recharge state, and picks locale-specific title and caption sprites. SetListData fills up
 * to five reward slots, and for the first general among the rewards it loads an animated spine
 * prefab, falling back to a static texture. The loaded spine's name is kept so the next
 * SetListData can unload it first. Clicks are handed to the callback set with SetBtnClickFunc.
 */
using UnityEngine;
using System;
using proto_structs;

public class ActivityFirstPayView : GUIView
{
    public GUIAnchor anchDescRoot;
    public UILabel lblDescFront;
    public UILabel lblDescCenter;
    public UILabel lblDescEnd;
    public UILabel LblPrice;
    public GameObject btnStatusPay;
    public GameObject btnStatusGet;
    public GameObject DropItem1;
    public GameObject DropItem2;
    public GameObject DropItem3;
    public GameObject DropItem4;
    public GameObject DropItem5;
    public GameObject SpineRoot;
    public LoadTexture GeneralImg;

    public LoadTexture titleTexture;
    public LoadTexture fontPayTexture;
    public LoadTexture fontClaimTexture;

    private GameObject[] mDropItemList;
    private bool mPaid = false;
    private Action mBtnClkFunc;
    private string mLoadedSpineName = string.Empty;

    public void Init()
    {
        string strMoney = DI18n.T("common.moneysign");
        string strMoneySign = Utils.GetStrFromUnicode(strMoney);
        this.lblDescFront.text = DI18n.T("dialog.first_payment.desc.part1");
        this.anchDescRoot.ForceUpdateLayouts(true);

        proto_structs.FirstRechargeStatusType activityStatus = App.ProxyMgr.PaymentProxy.GetFirstChargeState();
        // NO_BEGIN_RECHARGE shows the pay button and NOT_CLAIMED shows the get button. Any other
        // state hides both.
        if (activityStatus == proto_structs.FirstRechargeStatusType.NO_BEGIN_RECHARGE)
        {
            Utils.SetActive(this.btnStatusPay, true);
            Utils.SetActive(this.btnStatusGet, false);
        }
        else if (activityStatus == proto_structs.FirstRechargeStatusType.NOT_CLAIMED)
        {
            Utils.SetActive(this.btnStatusPay, false);
            Utils.SetActive(this.btnStatusGet, true);
        }
        else
        {
            Utils.SetActive(this.btnStatusPay, false);
            Utils.SetActive(this.btnStatusGet, false);
        }
        this.LblPrice.text = DI18n.T("dialog.first_payment.anyprice");

        // Built in Init, so Init must run before SetListData.
        mDropItemList = new GameObject[]{DropItem1, DropItem2, DropItem3, DropItem4, DropItem5};

        // The locale is lowercased and added to each sprite name, so every locale needs its own
        // set of sprites.
        string language = App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString().ToLower();
        titleTexture.spriteName = "first_pay_title_" + language;
        fontPayTexture.spriteName = "first_pay_charge_font_" + language;
        fontClaimTexture.spriteName = "first_pay_claim_font_" + language;
    }

    public void SetBtnClickFunc(Action func)
    {
        mBtnClkFunc = func;
    }

    public void SetListData(DropItemVO[] data_list)
    {
        // Releases the spine from a previous call before the slots are refilled.
        this.UnLoadPrefab();

        bool generalSpined = false;
        int maxDropShowItemCnt = this.mDropItemList.Length;
        int dropItemActualShowCnt = data_list.Length;
        // Capped at the five slots, so rewards beyond the fifth are not shown.
        dropItemActualShowCnt = dropItemActualShowCnt > maxDropShowItemCnt ? maxDropShowItemCnt : dropItemActualShowCnt;
        for(int i = 0; i < dropItemActualShowCnt; i++)
        {
            GameObject obj = this.mDropItemList[i];
            DropItem drop = obj.GetComponent<DropItem>();
            DropItemVO dropData = data_list[i];
            drop.SetData(dropData);

            // Only the first general found gets a spine. Later generals only fill their slots.
            if(!generalSpined && dropData.itemType == proto_structs.ItemType.ITEM_GENERAL)
            {
                this.LoadSpine(dropData.mGeneralInfo.name);
                generalSpined = true;
            }
        }
    }

    private void LoadSpine(string general_name)
    {
        GeneralProxy.GeneralFinalInfo general_finalinfo = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(general_name);
        string spineName = "Spine_" + general_finalinfo.avatar;
        Utils.AddPrefab(this, spineName, this.SpineRoot,
                  new Vector3(0, 0, 0),
                  spine =>
                  {
                      if (spine == null)
                      {
                          // If the spine prefab does not load, the general's static texture is
                          // shown instead.
                          GeneralImg.spriteName = "gnr_tex_" + general_finalinfo.avatar;
                          GeneralImg.gameObject.SetActive(true);
                      }
                      else
                      {
                          GeneralImg.gameObject.SetActive(false);
                          // The name is recorded only on success, so UnLoadPrefab never unloads a
                          // prefab that failed to load.
                          mLoadedSpineName = spineName;
                      }
                  }, true);
    }

    private void UnLoadPrefab()
    {
        if(!string.IsNullOrEmpty(this.mLoadedSpineName))
        {
            App.ResMgr.Unload(this.mLoadedSpineName, typeof(GameObject));
        }
        this.mLoadedSpineName = string.Empty;
    }

    public void OnBtnClick()
    {
        if (null != mBtnClkFunc)
        {
            mBtnClkFunc();
        }
    }
}
