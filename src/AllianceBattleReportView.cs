/*
 * Drives the alliance battle report screen's two lists: ongoing PvP raids and finished raid
 * history. initList installs every list callback and starts async loads of both row prefabs, while
 * the data arrives separately through SetPvpReportList and SetHistroyReportList. Each Update
 * method reloads its list only once both the prefab and the data are present, so whichever arrives
 * last triggers the first draw. Rows are recycled through a private queue per list, and OnDestroy
 * releases only the prefabs that finished loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto_structs;

public class AllianceBattleReportView : GUIView {

    public ListView listPvpReport;
    public ListView listReportHistroy;

    public UILabel lblRaidButtonText;
    public UILabel lblRaidHistroyText;
    public UILabel lblRaidButtonTextUnCheck;
    public UILabel lblRaidHistroyTextUnCheck;
    public UIToggle togRaidButton;
    public UIToggle togRaidHistroy;
    public UILabel lblTips;

    private GameObject _pvpReportItemTemplate;
    private GameObject _reportHistroyItemTemplate;

    public UIEventListener.VoidDelegate leftPositionClickHandle;
    public UIEventListener.VoidDelegate rightPositionClickHandle;

    /// <summary>
    /// Inactive rows kept for reuse, one queue per list; rows are deactivated when returned and
    /// reactivated when taken.
    /// </summary>
    private Queue<GameObject> _itemPool = new Queue<GameObject>();
    private Queue<GameObject> _pvpItemPool = new Queue<GameObject>();

    private List<AllianceRaid> raidDataList;
    private List<AllianceRaidHistory> raidHistroyDataList;

    public enum PAGE_TYPE
    {
        NONE = 0,
        RAID,
        RAID_HISTROY,
    }
    public PAGE_TYPE pageType { get; set; }

    public void initList()
    {
        pageType = PAGE_TYPE.NONE;
        // Takes a pooled row or instantiates the loaded prefab; ReloadData is only called here
        // after the prefab has loaded.
        listPvpReport.getItemHandler = delegate (int index)
        {
            GameObject item = null;
            if (_pvpItemPool.Count > 0)
            {
                item = _pvpItemPool.Dequeue();
            }
            else
            {
                item = Instantiate(_pvpReportItemTemplate) as GameObject;
            }
            item.SetActive(true);

            AllianceBattleReportPvpItem comp = item.GetComponent<AllianceBattleReportPvpItem>();
            // The click listeners are reassigned on every take, replacing any earlier onClick, so
            // a reused row keeps one handler per button.
            UIEventListener.Get(comp.btnLeftPosition.gameObject).onClick = comp.onClickLeftPosition;
            UIEventListener.Get(comp.btnRightPosition.gameObject).onClick = comp.onClickRightPosition;
            UIEventListener.Get(comp.texLeftHeadIcon.gameObject).onClick = comp.onClickLeftPlayer;
            UIEventListener.Get(comp.texRightHeadIcon.gameObject).onClick = comp.onClickRightPlayer;
            return item;

        };
        //拖动到底部就请求下一页
        listPvpReport.dragEndFromBottom =delegate ()
        {
            // Requests the next page, capped at the last one: on page 2 of 3 it requests page 3,
            // and on page 3 of 3 it requests page 3 again.
            uint nowPage = App.ProxyMgr.AllianceProxy.nowRaidPage;
            if (nowPage < App.ProxyMgr.AllianceProxy.totalRaidPage)
            {
                nowPage += 1;
            }
            App.ProxyMgr.AllianceProxy.GetRaidList(nowPage);
        };
        //加载完不用的recycle
        listPvpReport.returnItemHandler = delegate (GameObject item, int index)
        {
            item.SetActive(false);
            _pvpItemPool.Enqueue(item);
        };
        //获取list数量
        listPvpReport.getItemCountHandler = delegate ()
        {
            // Reads raidDataList directly; reloads are gated on it being non-null.
            return raidDataList.Count;
        };
        listPvpReport.getItemHeightHandler = delegate (int index)
        {
            return 174f;
        };
        listPvpReport.updateItemDataHandler = delegate (GameObject item, int index)
        {
            AllianceBattleReportPvpItem comp  = item.GetComponent<AllianceBattleReportPvpItem>();
            var raidInfo = raidDataList[index];
            comp.SetData(raidInfo);
        };

        // The loaded prefab becomes the row template, and the list is drawn if raid data has
        // already arrived; a failed load is only logged, so the list stays undrawn.
        App.ResMgr.LoadAsync<GameObject>(this, "AllianceBattleReportPvpItem", delegate (GameObject obj)
        {
            _pvpReportItemTemplate = obj;
            UpdatePvpReportList();

        }, delegate (string err)
        {
            Debug.LogError("###Load AllianceBattleReportPvpItem failed: " + err);
        });


        listReportHistroy.getItemHandler = delegate (int index)
        {
            GameObject item = null;
            if(_itemPool.Count > 0)
            {
                item = _itemPool.Dequeue();
            }
            else 
            {
                item = Instantiate(_reportHistroyItemTemplate) as GameObject;
            }
            item.SetActive(true);
            return item;
        };
        //拖动到底部就请求下一页
        listReportHistroy.dragEndFromBottom =delegate ()
        {
            // Same paging rule as the PvP list, using the history page counters.
            uint nowPage = App.ProxyMgr.AllianceProxy.nowRaidHistroyPage;
            if (nowPage < App.ProxyMgr.AllianceProxy.totalRaidHistroyPage)
            {
                nowPage += 1;
            } 
            App.ProxyMgr.AllianceProxy.GetRaidHistroy(nowPage);
        };
        //加载完不用的recycle
        listReportHistroy.returnItemHandler = delegate (GameObject item, int index)
        {
            item.SetActive(false);
            _itemPool.Enqueue(item);
        };
        //获取list数量
        listReportHistroy.getItemCountHandler = delegate ()
        {
            return raidHistroyDataList.Count;
        };
        listReportHistroy.getItemHeightHandler = delegate (int index)
        {
            return 113f;
        };
        listReportHistroy.updateItemDataHandler = delegate (GameObject item, int index)
        {
            AllianceBattleReportItem comp  = item.GetComponent<AllianceBattleReportItem>();
            AllianceRaidHistory raidHistory = raidHistroyDataList[index];
            comp.SetData(raidHistory);
        };

        // As with the PvP prefab, loading this template draws the history list only if its data is
        // already set.
        App.ResMgr.LoadAsync<GameObject>(this, "AllianceBattleReportItem", delegate (GameObject obj) 
        {
            _reportHistroyItemTemplate = obj;
            UpdateHistroyReportList();

        }, delegate (string err) 
        {
            Debug.LogError("###Load AllianceBattleReportItem failed: " + err);
        });
    }

	public void SetPvpReportList(List<AllianceRaid> raidList)
    {
        raidDataList = raidList;
        UpdatePvpReportList();
    }

    void UpdatePvpReportList()
    {
        if (_pvpReportItemTemplate == null || raidDataList == null)
        {
            return;
        }

        listPvpReport.ReloadData();
    }

    public void SetHistroyReportList(List<AllianceRaidHistory> histroyList)
    {
        raidHistroyDataList = histroyList;
        UpdateHistroyReportList();
    }

    void UpdateHistroyReportList()
    {
        if (_reportHistroyItemTemplate == null || raidHistroyDataList == null)
        {
            return;
        }

        listReportHistroy.ReloadData();
    }
    void OnDestroy()
    {
        // Unloads by name only when the load succeeded, pairing each release with a completed
        // LoadAsync.
        if(_pvpReportItemTemplate != null)
            App.ResMgr.Unload("AllianceBattleReportPvpItem", typeof(GameObject));
        if (_reportHistroyItemTemplate != null)
            App.ResMgr.Unload("AllianceBattleReportItem", typeof(GameObject));
    }
}
