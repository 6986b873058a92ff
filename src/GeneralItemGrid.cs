/*
 * Wraps a recycling GridView of GeneralItem cards, backed by a private list of generals.
 * InitGridView installs the grid's count, create, update and return callbacks. Created cells come
 * from a pool or from the template. Updated cells get the general's final info, an optional new
 * flag and a team position. Returned cells are hidden and put back in the pool. activeItems maps a
 * general id to the cell showing it, and it is cleared each time the list is replaced, shrunk or
 * grown, because ReloadData rebuilds the cells. SetData, RmvGeneral and AddGeneral reload the grid
 * and raise hdlOnGeneralDataChanged; UpdateGeneral only replaces the list entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class GeneralItemGrid : MonoBehaviour
{
    public GridView gridView;
    public GameObject itemTemplate;
    public bool displayNew=false;
    public Action hdlOnGeneralDataChanged;

    /// <summary>
    /// Cells handed back by the grid; they are reused before any new instance is created.
    /// </summary>
    private Queue<GameObject> _pool = new Queue<GameObject>();
    public float itemScale = 1;
    public Dictionary<string, GeneralItem> activeItems = new Dictionary<string, GeneralItem>();
    public bool isShowTeamPos = true;
    /// <summary>
    /// Copied onto each card in the update callback before its SetData, so cards check for upgrade
    /// hints only when this is set.
    /// </summary>
    public bool needUpgradeFlag { get; set; }

    public void InitGridView(Action<General> onGeneralClickHandler, bool drag = false)
    {
        gridView.getItemCountHandler = () =>
        {
            return _generalList == null ? 0 : _generalList.Count;
        };

        gridView.getItemHandler = (row, col) =>
        {
            GameObject item = null;
            if (_pool.Count > 0)
            {
                item = _pool.Dequeue();
            }
            else
            {
                item = GameObject.Instantiate(itemTemplate) as GameObject;
            }
            // The name carries the row and column and is registered with FTEMask under that name.
            item.name = "GeneralItem_" + row + "_" + col;
            FTEMask.AddTrigger(item.name, item.gameObject);
            General gnr = _generalList[gridView.RowColToIndex(row, col)];
            GeneralItem generalItem = item.GetComponent<GeneralItem>();
            if (gnr != null)
            {
                activeItems.Add(gnr.id, generalItem);
            }
            generalItem.onClickHdl = onGeneralClickHandler;
            // Dragging a card disables the ScrollView so the grid does not scroll; ending the drag
            // enables it again.
            generalItem.onDragBeginHdl = () =>
            {
                // 防止拖卡牌时滚动卡牌栏
                gridView.GetComponent<ScrollView>().enabled = false;
            };
            generalItem.onDragEndHdl = () =>
            {
                gridView.GetComponent<ScrollView>().enabled = true;
            };

            generalItem.content.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
            Vector3 pos = generalItem.content.transform.localPosition;
            // Every card's content gets the same fixed offset of 5 right and 5 down.
            pos.x = 5;
            pos.y = -5;
            generalItem.content.transform.localPosition = pos;
            item.SetActive(true);

            // With drag on, each new cell is registered as both a draggable and a drop target of
            // the Generals type; the return callback removes both registrations.
            if (drag)
            {
                App.GUIMgr.AddDraggable(DragDropController.DragType.Generals, item.GetComponent<GeneralItem>());
                App.GUIMgr.AddDropable(DragDropController.DragType.Generals, item.GetComponent<GeneralItem>());
            }
            return item;
        };
        gridView.updateItemDataHandler = (item, row, col) =>
        {
            General gnr = _generalList[gridView.RowColToIndex(row, col)];
            if (gnr == null)
                return;
            GeneralProxy.GeneralFinalInfo generalInfo = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(gnr.name);
            if (displayNew)
            {
                item.GetComponent<GeneralItem>().SetNew(App.ProxyMgr.GeneralProxy.IsNew(gnr.id));
            }
            // 查找出武将的队伍信息（如果有的话）
            uint teamPos = 0;
            if (isShowTeamPos)
            {
                List<MarchTeam> teams = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam();
                for (int i = 0; i < teams.Count; ++i)
                {
                    MarchTeam team = teams[i];
                    for (int k = 0; k < team.generalList.Count; ++k)
                    {
                        General general = team.generalList[k];
                        if (general.id != gnr.id)
                        {
                            continue;
                        }
                        teamPos = team.position + 1;
                        // Setting i to teams.Count ends the outer loop once break leaves the inner
                        // one.
                        i = teams.Count; // 强制跳出循环
                        break;
                    }
                }
            }
            GeneralItem gnrItem = item.GetComponent<GeneralItem>();
            gnrItem.needUpgradeFlag = needUpgradeFlag;
            gnrItem.SetData(gnr, generalInfo, teamPos);
            // Assignment through the indexer replaces any entry already added for this id when the
            // cell was created.
            activeItems[gnr.id] = gnrItem;
        };

        gridView.returnItemHandler = (item, row, col) =>
        {
            item.SetActive(false);
            if(drag)
            {
                App.GUIMgr.RmvDraggable(DragDropController.DragType.Generals, item.GetComponent<GeneralItem>());
                App.GUIMgr.RmvDropable(DragDropController.DragType.Generals, item.GetComponent<GeneralItem>());
            }
            GeneralItem generalItem = item.GetComponent<GeneralItem>();
            if (activeItems.ContainsKey(generalItem.general.id))
            {
                activeItems.Remove(generalItem.general.id);
            }
            _pool.Enqueue(item);
        };
        gridView.ReloadData();
    }

    private List<General> _generalList = new List<General>();
    public void SetData(List<General> generalList)
    {
        // The caller's list is copied, so later changes to it do not affect the grid.
        _generalList.Clear();
        _generalList.AddRange(generalList);
        activeItems.Clear();
        gridView.ReloadData();
        if (hdlOnGeneralDataChanged != null)
        {
            hdlOnGeneralDataChanged();
        }
    }
    public void UpdateGeneral(General general)
    {
        // The entry is found by id and replaced without a reload, so cells on screen keep the old
        // data until they are next updated.
        int index = _generalList.IndexOf(_generalList.Find(x=>x.id == general.id));
        _generalList[index] = general;
    }
    public void RmvGeneral(General general)
    {
        _generalList.RemoveAll(g => g.id == general.id);
        activeItems.Clear();
        gridView.ReloadData();
        if (hdlOnGeneralDataChanged != null)
        {
            hdlOnGeneralDataChanged();
        }
    }
    public void AddGeneral(General general)
    {
        // Contains compares General objects for equality, whereas RmvGeneral matches by id.
        if (_generalList.Contains(general))
            return;

        _generalList.Add(general);
        // After each add, the list is replaced by the sorted copy that GeneralProxy returns.
        _generalList = App.ProxyMgr.GeneralProxy.GetSortedGenerals(_generalList);
        activeItems.Clear();
        gridView.ReloadData();
        if (hdlOnGeneralDataChanged != null)
        {
            hdlOnGeneralDataChanged();
        }
    }

    public int GetGeneralCount()
    {
        return _generalList == null ? 0 : _generalList.Count;
    }
}
