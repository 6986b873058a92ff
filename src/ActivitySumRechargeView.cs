/*
 * Shows the cumulative recharge activity panel. UpdateData fills the title and remaining-time
 * labels and picks a title sprite for the current locale. If neither prefab is cached yet, it
 * starts two asynchronous loads, and the callback that finishes last calls InitList. InitList
 * points the list view's handlers at a queue of pooled reward rows and at the proxy's reward
 * count. Rows the list gives back are deactivated and queued for reuse rather than destroyed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class ActivitySumRechargeView : GUIView {

	public UILabel        lblTitle;
	public UILabel        lblRemainTime;
	public UILabel        lblRemainTimeText;

	public ListView       listRewardItem;
    public LoadTexture titleTexture;
    private GameObject rewardItemTemplate;
    private GameObject dropItemTemplate;
    /// <summary>
    /// Rows handed back through returnItemHandler wait here and are reused before any new copy of
    /// the template is instantiated.
    /// </summary>
    private Queue<GameObject> mItemPool = new Queue<GameObject>();

    public void InitList()
    {
        // The count is asked of the proxy on every query, so a later ReloadData picks up a changed
        // number of reward ranks.
        listRewardItem.getItemCountHandler = () => App.ProxyMgr.ActivitySumRechargeProxy.GetRewardListRankCount();
        listRewardItem.getItemHandler = (index) => {
            GameObject go = null;
            if (mItemPool.Count > 0)
            {
                go = mItemPool.Dequeue();
            }
            else
            {
                go = UnityEngine.Object.Instantiate(rewardItemTemplate) as GameObject;
            }
            go.SetActive(true);
            return go;
        };
        // Every row reports the template's anchor height, so all rows share one height;
        // rewardItemTemplate must already be loaded when this runs.
        listRewardItem.getItemHeightHandler = (index) => {
            GUIAnchor anchor = rewardItemTemplate.GetComponent("GUIAnchor") as GUIAnchor;
            return anchor.Height;
        };
        listRewardItem.returnItemHandler = (item, index) => {
            item.SetActive(false);
            mItemPool.Enqueue(item);
        };
        // The drop-item template is handed to each row so the row can build its own reward icons
        // for the given index.
        listRewardItem.updateItemDataHandler = (item, index) => {
            var rewardItem = item.GetComponent("ActivitySumRechargeRewardItem") as ActivitySumRechargeRewardItem;
            rewardItem.UpdataData(dropItemTemplate, index);
        };
        listRewardItem.ReloadData();
    }


    public void UpdateData()
    {
        lblTitle.text = DI18n.T("dialog.addup_recharge.desc");
        lblRemainTimeText.text = DI18n.T("dialog.timeleft");
        lblRemainTime.text = App.ProxyMgr.ActivitySumRechargeProxy.GetRemainTimeText();

        // Counts outstanding loads and is shared by both callbacks; each callback decrements it,
        // and only the one bringing it to zero calls InitList.
        int needLoadCount = 2;


        // Example: a locale that prints as "EN" gives the sprite name "sum_recharge_title_en".
        string local = App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString().ToLower();
        titleTexture.spriteName = "sum_recharge_title_" + local;
        
        if (rewardItemTemplate == null)
        {
            App.ResMgr.LoadAsync<GameObject>(this, "ActivitySumRechargeRewardItem", obj =>
            {
                rewardItemTemplate = obj as GameObject;
                needLoadCount--;
                if (needLoadCount == 0)
                {
                    InitList();
                }
            }, reason =>
            {
            });
        }
		if (dropItemTemplate == null) 
		{
			App.ResMgr.LoadAsync<GameObject>(this, "DropItem", obj =>
			{
				dropItemTemplate = obj as GameObject;
                needLoadCount--;
                if (needLoadCount == 0)
                {
                    InitList();
                }
			}, reason =>
			{
			});
		}
        // This runs at once, before any asynchronous load completes; when both templates are
        // already cached, it is what refreshes the rows.
        listRewardItem.ReloadData();
    }

}
