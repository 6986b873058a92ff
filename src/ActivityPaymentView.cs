/*
 * Shows the monthly card offer: localised titles, a locale-specific title sprite, four description
 * tips in a pooled list, and claim and buy buttons whose state comes from the payment proxy. Init
 * wires the list's handlers before resetting and reloading it, because ReloadData asks those
 * handlers for the count, heights and cells. Button clicks are forwarded to callbacks that a
 * mediator assigns. UpdateView recomputes only the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class ActivityPaymentView : GUIView
{
    public UILabel titleLb;

    public UILabel subTitleLb;

    public UILabel btnGotoLb;

    public UILabel btnGotLb;

    public UILabel tipInfoLb;

    public UILabel lbLeftTime;

    public ListView listView;

    public GameObject listTemp;

    public UIButton GotBtn;

    public UIButton gotoBuyBtn;

    public LoadTexture titleTexture;

    public System.Action gotHandle;

    public System.Action gotoBuyHandle;

    /// <summary>
    /// Cells handed back by the list are deactivated and queued here, then reused before any new
    /// instance is made.
    /// </summary>
    Queue<GameObject> itemPool = new Queue<GameObject>();

    List<string> tips = new List<string>();

    public void Init()
    {
        tipInfoLb.text = DI18n.T("monthly_card.desc_title");
        titleLb.text = DI18n.T("monthly_card.desc_title");
        subTitleLb.text = DI18n.T("monthly_card.short_desc");
        // The sprite name ends in the lower-cased application locale, so each supported locale
        // needs its own title sprite.
        string locale = App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString().ToLower();
        titleTexture.spriteName = "monthCard_title_" + locale;
        InitTips();
        InitButtons();
        listView.getItemHandler = delegate(int index) {
            GameObject obj = null;

            if (itemPool.Count > 0)
            {
                obj = itemPool.Dequeue();
                
            }else
            {
                obj = UnityEngine.Object.Instantiate(listTemp) as GameObject;
                // New instances get unit scale; reused ones keep the scale they already had.
                obj.transform.localScale = Vector3.one;
            }

            obj.SetActive(true);
            return obj; 
        };

        listView.updateItemDataHandler = delegate(GameObject item, int index)
        {
            ActivityPaymentTipItem tmpItem = item.GetComponent<ActivityPaymentTipItem>();
            tmpItem.SetData(tips[index]);
        };

        listView.returnItemHandler = delegate(GameObject item, int index)
        {
            item.SetActive(false);
            itemPool.Enqueue(item);
        };

        listView.getItemCountHandler = delegate()
        {
            return tips.Count; 
        };

        listView.getItemHeightHandler = delegate(int index)
        {
            return 110f;
        };

        listView.ResetPosition();

        listView.ReloadData();
    }

    void InitTips()
    {
        // Tips come from four numbered localisation keys, suffixes 1 to 4, appended in that order.
        for (int i = 1; i <= 4; ++i )
        {
            tips.Add(DI18n.T("monthly_card.detail_description" + i.ToString())); 
        }
    }

    void InitButtons()
    {
        btnGotoLb.text = DI18n.T("button.go_and_buy");

        bool havePay = App.ProxyMgr.PaymentProxy.HavePayMent();
        bool canClcaimed = false;
        List<string> ids = App.ProxyMgr.PaymentProxy.GetAllPaymnetIds();
        PaymentGoldMineRec rec = null;
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Stops at the first claimable goldmine. If none is claimable, rec ends up as the record
        // for the last id, which may be null.
        for(int i = 0; i < ids.Count; ++i)
        {
            PaymentGoldMineRec goldmine = App.ProxyMgr.PaymentProxy.GetGoldmine(ids[i]);
            if(goldmine != null && PaymentProxy.CanClaimGoldmine(goldmine))
            {
                canClcaimed = true;
                rec = goldmine;
                break;
            }
            rec = goldmine;
        }



        // There are three states. Nothing bought disables the button and hides the remaining time.
        // Bought but not claimable shows the button as claimed. Claimable enables it. Both bought
        // states show the days left for rec.
        if(!havePay)
        {
            GotBtn.isEnabled = false;
            btnGotLb.text = DI18n.T("common.didnot_buy");
            lbLeftTime.gameObject.SetActive(false);
        }else if(havePay && !canClcaimed)
        {
            GotBtn.isEnabled = false;
            btnGotLb.text = DI18n.T("button.claimed");
            lbLeftTime.gameObject.SetActive(true);
            ulong dayLeft = PaymentProxy.GetGoldmineRemainTimes(rec);
            param.Clear();
            param.Add("month_card_remaining_days", dayLeft.ToString());
            lbLeftTime.text = DI18n.T("monthly_card.remainingdays", param);
        }
        else if (havePay && canClcaimed)
        {
            GotBtn.isEnabled = true;
            btnGotLb.text = DI18n.T("button.claim");
            lbLeftTime.gameObject.SetActive(true);
            ulong dayLeft = PaymentProxy.GetGoldmineRemainTimes(rec);
            param.Clear();
            param.Add("month_card_remaining_days", dayLeft.ToString());
            lbLeftTime.text = DI18n.T("monthly_card.remainingdays", param);

        }
        
    }

    public void UpdateView()
    {
        InitButtons();
    }

    public void OnGotBtnClick()
    {
        if(gotHandle != null)
        {
            gotHandle();
        }
    }

    public void OnGotoBuyBtnClick()
    {
        if (gotoBuyHandle != null)
        {
            gotoBuyHandle();
        }
    }

}
