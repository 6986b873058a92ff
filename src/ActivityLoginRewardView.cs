/*
 * Fills a scroll view with one reward cell per login day and keeps the title, subtitle and claim
 * button in step with the login proxy. Two prefabs load asynchronously, and each load callback
 * calls UpdateAllItems. The header and button therefore refresh at once, while the cells are built
 * only once both templates have arrived, whichever finishes last. Cells are created lazily, laid
 * out in rows of seven, and re-checked for visibility whenever the panel clips. OnDestroy unloads
 * only the templates whose load actually finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivityLoginRewardView : GUIView
{
    public UILabel lblTitle;

    public UILabel lblSubTitle;

    public UIScrollView scrollItemList;

    public UIButton btnGet;
    public UILabel lblButtonGetText;

    GameObject rewardItemTemplate = null;

    GameObject dropItemTemplate = null;

    private List<ActivityLoginRewardItem> itemList = new List<ActivityLoginRewardItem>();

    public void InitAllItems()
    {
        App.ResMgr.LoadAsync<GameObject>(this, "ActivityLoginRewardItem", delegate(GameObject obj)
        {
            rewardItemTemplate = obj;
            UpdateAllItems();
        }, null);

        App.ResMgr.LoadAsync<GameObject>(this, "DropItem", delegate(GameObject obj)
        {
            dropItemTemplate = obj;
            UpdateAllItems();
        }, null);

        // Whenever the scroll panel moves, each created cell is asked to re-check its visibility
        // against the moved panel.
        scrollItemList.panel.onClipMove = delegate(UIPanel panel)
        {
            float width = scrollItemList.panel.width * 0.5f;
            float height = scrollItemList.panel.height * 0.5f;
            Rect worldRect = new Rect(-width, -height, scrollItemList.panel.width, scrollItemList.panel.height);
            foreach (ActivityLoginRewardItem item in itemList)
            {
                item.CheckVisible(panel);   
            }
        };
    }
    void OnDestroy()
                  {
        // Unload is skipped for a template whose load never completed, so each unload pairs with a
        // finished load.
        if (rewardItemTemplate != null)
        {
            App.ResMgr.Unload("ActivityLoginRewardItem", typeof(GameObject));
        }
        if (dropItemTemplate != null)
        {
            App.ResMgr.Unload("DropItem", typeof(GameObject));
        }
                  }

    bool HasLoadFinish()
    {
        return rewardItemTemplate != null && dropItemTemplate != null;
    }

    public void UpdateAllItems()
    {
        lblTitle.text = DI18n.T("dialog.loginreward.short");
        lblSubTitle.text = App.ProxyMgr.ActivityLoginProxy.GetSubTitle();
        if(App.ProxyMgr.ActivityLoginProxy.IsTodayClaimed())
        {
            btnGet.isEnabled = false;
            lblButtonGetText.text = DI18n.T("button.claimed");
        }
        else
        {
            btnGet.isEnabled = true;
            lblButtonGetText.text = DI18n.T("button.claim");
            lblButtonGetText.color = Utils.getBtnColor(true);
        }
        // The header and button above refresh even before loading ends. The cell grid needs both
        // the cell prefab and the drop item prefab that is passed to Init.
        if(!HasLoadFinish())
        {
            return;
        }
        int count = App.ProxyMgr.ActivityLoginProxy.GetRewardCount();
        float width = scrollItemList.panel.width * 0.5f;
        float height = scrollItemList.panel.height * 0.5f;
        GUIAnchor anchor = rewardItemTemplate.GetComponent<GUIAnchor>();
        // Layout starts at the panel's top-left: x begins at minus half the panel width and y at
        // half its height.
        float bottom = -width;
        float top = height;
        for (int index = 0; index < count; index++)
        {
            ActivityLoginRewardItem item = null;
            // Cells beyond the current list are instantiated and positioned once. Existing cells
            // are reused where they are and only refreshed.
            if (index >= itemList.Count)
            {
                GameObject objTemp = UnityEngine.Object.Instantiate(rewardItemTemplate) as GameObject;
                item = objTemp.GetComponent<ActivityLoginRewardItem>();
                itemList.Add(item);
                Utils.AddChildAndReset(scrollItemList.gameObject, objTemp, true, true);
                objTemp.transform.localPosition = new Vector3(bottom, top, objTemp.transform.localPosition.z);
                item.Init(index, dropItemTemplate);
            }
            else
            {
                item = itemList[index];
            }
            // Every seventh cell ends a row. With cell width w, index 0 sits at x = -width and
            // index 1 at -width + w + 20. After index 6, x resets and y drops by the cell height
            // plus 20.
            if ((index + 1) % 7 == 0)
            {
                bottom = -width;
                top -= anchor.Height + 20f;
            }
            else
            {
                bottom += anchor.Width + 20f;
            }
            item.UpdateInfo();
            item.CheckVisible(scrollItemList.panel);
        }
    }
}
