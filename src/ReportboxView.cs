/*
 * Lists mail reports in a recycled list view and drives its edit-and-delete mode. Init hands the
 * list view its callbacks and starts loading the row template asynchronously. Nothing is drawn
 * until that load completes; after that, SetData, size changes and the load itself all reload the
 * list. Rows come from a pool and are tracked in an active list for refresh and edit animations.
 * They take their selection state from prepare2Delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReportboxView : GUIView
{
    #region Inspector
    public UIButton btnEdit;
    public UIButton btnDelete;
    public UIButton btnDeleteAll;
	public ListView reportList;
	GameObject _reportItemTemplate;
    public GameObject deleteMenu;
    public UILabel lblNoReports;
    public UILabel lblEdit;
    public UILabel lblDelete;
    public UILabel lblDeleteAll;
    public Color disableTextColor;
    public Color disableIconColor;
    #endregion

    public MailboxViewState curState = MailboxViewState.EDIT_OUT;
	public List<MailVo> reports = new List<MailVo> ();
	public List<MailVo> prepare2Delete = new List<MailVo> ();
	public int itemHeight = 150;

    public UIEventListener.VoidDelegate readHandler;
	public Action requestNewReportHandler;
	public UIEventListener.VoidDelegate prepare2deleteHandler;

    void Start () {
        lblNoReports.text = DI18n.T("dialog.no_reports");
        lblEdit.text = DI18n.T("button.edit");
        lblDelete.text = DI18n.T("button.delete");
        lblDeleteAll.text = DI18n.T("button.delete_all");

        GetComponent<GUIAnchor>().sizeChangedHandler += OnSizeChanged;
    }

    void OnDestroy()
    {
        GetComponent<GUIAnchor>().sizeChangedHandler -= OnSizeChanged;
        // The template resource is unloaded only if its load had finished and set the field.
        if (null != _reportItemTemplate)
        {
            App.ResMgr.Unload("ReportItemTemplate", typeof(GameObject));
        }
    }

    IEnumerator LateAdjust()
    {
        // Waiting one frame lets the resize settle before the list reloads.
        yield return null;
        UpdateReportList();
    }

    void OnSizeChanged(Vector2 size)
    {
        App.TaskMgr.Exec(LateAdjust());
    }

    public void Init()
    {
		InitListView ();
    }

    public void RefreshActiveItems()
    {
        foreach(ReportItem item in _activeItems)
        {
            item.Refresh();
        }
    }
    
    void InitListView()
    {
		reportList.getItemHandler = this.GetItem;
		reportList.dragEndFromBottom = this.onDragEndFromBottom;
		reportList.returnItemHandler = this.ReturnItem;
		reportList.getItemCountHandler = this.GetItemCount;
		reportList.getItemHeightHandler = this.GetItemHeight;
		reportList.updateItemDataHandler = this.UpdateItemData;
        App.ResMgr.LoadAsync<GameObject>(this, "ReportItemTemplate", OnItemTemplateLoaded, delegate(string err) {
			UnityEngine.Debug.LogError("###Load MailItemTemplate failed: " + err);
		});
    }

    public void UpdateReportList()
    {
		// With no template there is nothing to instantiate, so the reload is dropped;
		// OnItemTemplateLoaded reloads once the field is set.
		if (_reportItemTemplate == null)
			return;
		reportList.ReloadData ();
    }

	private Queue<GameObject> _pool = new Queue<GameObject>();
	private List<ReportItem> _activeItems = new List<ReportItem>();

	private GameObject GetItem(int index)
	{
		GameObject go = null;
		if (_pool.Count > 0) {
			go = _pool.Dequeue();
		} else {
			go = (GameObject)Instantiate(_reportItemTemplate);
			ReportItem item = go.GetComponent<ReportItem>();
			// Handlers are attached only when a row is first created, using the delegate values at
			// that moment. Pooled rows keep them, so later assignments to readHandler or
			// prepare2deleteHandler do not reach existing rows.
			UIEventListener.Get(go).onClick += readHandler;
			UIEventListener.Get(item.tglSelect.gameObject).onClick += 
				prepare2deleteHandler;
		}
		ReportItem ri = go.GetComponent<ReportItem>();
		go.SetActive(true);
		_activeItems.Add(ri);
		return go;
	}

	void onDragEndFromBottom()
	{
		if (requestNewReportHandler != null) {
			requestNewReportHandler.Invoke();
		}
	}

	private void ReturnItem(GameObject item, int index)
	{
		item.SetActive(false);
		_pool.Enqueue(item);
		ReportItem mi = item.GetComponent<ReportItem>();
		_activeItems.Remove(mi);
	}
	
	private int GetItemCount()
	{
		if (reports != null)
			return reports.Count;
		return 0;
	}
	
	private float GetItemHeight(int index)
	{
		return itemHeight;
	}
	
	private void UpdateItemData(GameObject item, int index)
	{
		ReportItem ri = item.GetComponent<ReportItem>();
		ri.SetData(reports[index]);
		// In edit mode a recycled row is placed straight into the shifted position and its toggle
		// is restored from prepare2Delete, so scrolling keeps selections.
		if (curState == MailboxViewState.EDIT_IN) {
			ri.tglSelect.value = prepare2Delete.Contains(reports[index]);
			ri.ChangeToEditImmediately();
		} else {
			ri.Reset();
		}
	}
    public void SetData(List<MailVo> list)
    {
        lblNoReports.gameObject.SetActive(list.Count == 0);
        // The caller's list is copied into reports, so its later changes are not seen until
        // SetData is called again.
        reports.Clear();
        reports.AddRange(list);
        UpdateReportList();
    }

    public void UpdateDeleteButton()
    {
        // The button changes only when its enabled state must flip. On enabling it copies the
        // delete-all button's icon and text colors; on disabling it sets the icon to the disabled
        // color.
        if(prepare2Delete.Count > 0 && false == btnDelete.isEnabled)
        {
            btnDelete.isEnabled = true;
            btnDelete.transform.FindChild("icon").GetComponent<UISprite>().color = btnDeleteAll.transform.FindChild("icon").GetComponent<UISprite>().color;
            btnDelete.transform.FindChild("txt").GetComponent<UILabel>().color = btnDeleteAll.transform.FindChild("txt").GetComponent<UILabel>().color;
        }
        else if(prepare2Delete.Count <= 0 && btnDelete.isEnabled)
        {
            btnDelete.isEnabled = false;
            btnDelete.transform.FindChild("icon").GetComponent<UISprite>().color = disableIconColor;
        }
    }

    public void PlayOpenEditAnim()
    {
        for (int i = 0; i < _activeItems.Count; i++)
        {
            _activeItems[i].ChangeToEdit();
        }
        UpdateDeleteButton();
        deleteMenu.SetActive(true);
    }

    public void CloseEdit()
    {
        for (int i = 0; i < _activeItems.Count; i++)
        {
            _activeItems[i].Reset();
        }
        deleteMenu.SetActive(false);
    }

    void OnItemTemplateLoaded(GameObject obj)
    {
        _reportItemTemplate = obj;
        UpdateReportList();
    }
}
