/*
 * Feeds a ListView through the handlers set in InitListView, building rows from a template that
 * loads asynchronously. Until the template arrives UpdateMailList does nothing, and
 * OnItemTemplateLoaded reloads once it does, so Init must run before any data can show. Rows are
 * recycled through _pool, while _activeItems tracks the rows on screen; those are the only rows
 * that RefreshActiveItems, PlayOpenEditAnim and CloseEdit reach. Callers own curState and
 * prepare2Delete, and UpdateItemData reads both whenever a row is bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list of mails with an edit mode for choosing mails to delete, and a button to write a
/// new mail.
/// </summary>
public class MailboxView : GUIView
{
    #region Inspector
    public UIButton btnEdit;
    public UIButton btnDelete;
    public UIButton btnDeleteAll;
    public UIButton btnNewMail;
    public ListView mailList;
    /// <summary>
    /// Stays null until the load succeeds, so it also serves as the loaded flag for UpdateMailList
    /// and OnDestroy.
    /// </summary>
    GameObject _mailItemTemplate;
    public GameObject deleteMenu;
    public UILabel lblNoMails;
    public UILabel lblEdit;
    public UILabel lblDelete;
    public UILabel lblDeleteAll;
    public UILabel lblNewMail;
    #endregion

    /// <summary>
    /// Only callers change curState; this view only reads it when binding rows.
    /// </summary>
    public MailboxViewState curState = MailboxViewState.EDIT_OUT;
    public List<MailVo> mails = new List<MailVo>();
    public List<MailVo> prepare2Delete = new List<MailVo>();
    /// <summary>
    /// GetItemHeight returns this for every index.
    /// </summary>
    public int itemHeight = 150;

    public UIEventListener.VoidDelegate readHandler;
    public Action requestNewMailHandler;
    public UIEventListener.VoidDelegate prepare2deleteHandler;

    void Start()
    {
        lblNoMails.text = DI18n.T("dialog.no_mails");
        lblEdit.text = DI18n.T("button.edit");
        lblDelete.text = DI18n.T("button.delete");
        lblDeleteAll.text = DI18n.T("button.delete_all");
        lblNewMail.text = DI18n.T("button.new_mail");

        // Resizing the view reloads the list one frame later, once the new size has settled.
        GetComponent<GUIAnchor>().sizeChangedHandler += OnSizeChanged;
    }

    void OnDestroy()
    {
        GetComponent<GUIAnchor>().sizeChangedHandler -= OnSizeChanged;
        if (null != _mailItemTemplate)
        {
            // The template is unloaded only if it finished loading.
            App.ResMgr.Unload("MailItemTemplate", typeof(GameObject));
        }
    }

    IEnumerator LateAdjust()
    {
        yield return null;
        UpdateMailList();
    }

    void OnSizeChanged(Vector2 size)
    {
        App.TaskMgr.Exec(LateAdjust());
    }

    public void Init()
    {
        InitListView();
    }

    public void RefreshActiveItems()
    {
        foreach (MailItem item in _activeItems)
        {
            item.Refresh();
        }
    }

    void InitListView()
    {
        mailList.getItemHandler = this.GetItem;
        mailList.dragEndFromBottom = this.OnDragEndFromBottom;
        mailList.returnItemHandler = this.ReturnItem;
        mailList.getItemCountHandler = this.GetItemCount;
        mailList.getItemHeightHandler = this.GetItemHeight;
        mailList.updateItemDataHandler = this.UpdateItemData;
        // On failure only an error is logged; the template stays null, so no row is ever built for
        // this view.
        App.ResMgr.LoadAsync<GameObject>(this, "MailItemTemplate", OnItemTemplateLoaded, delegate (string err) {
            UnityEngine.Debug.LogError("###Load MailItemTemplate failed: " + err);
        });
    }

    public void UpdateMailList()
    {
        // Nothing can be built until the template arrives; OnItemTemplateLoaded reloads then.
        if (_mailItemTemplate == null)
            return;
        mailList.ReloadData();
    }

    /// <summary>
    /// _activeItems gains a row in GetItem and loses it in ReturnItem, so it matches the rows the
    /// ListView currently holds.
    /// </summary>
    private Queue<GameObject> _pool = new Queue<GameObject>();
    private List<MailItem> _activeItems = new List<MailItem>();

    /// <summary>
    /// Reuses pooled rows; click handlers are attached only to new rows, so a pooled row never gets
    /// them twice.
    /// </summary>
    private GameObject GetItem(int index)
    {
        GameObject go = null;
        if (_pool.Count > 0)
        {
            go = _pool.Dequeue();
        }
        else
        {
            go = (GameObject)Instantiate(_mailItemTemplate);
            MailItem item = go.GetComponent<MailItem>();
            // Both handlers are read when the row is created, so they need to be set before the
            // first reload; later changes do not reach existing rows.
            UIEventListener.Get(go).onClick += readHandler;
            UIEventListener.Get(item.tglSelect.gameObject).onClick += prepare2deleteHandler;
        }
        MailItem mi = go.GetComponent<MailItem>();
        go.SetActive(true);
        _activeItems.Add(mi);
        return go;
    }

    void OnDragEndFromBottom()
    {
        if (requestNewMailHandler != null)
        {
            requestNewMailHandler.Invoke();
        }
    }

    private void ReturnItem(GameObject item, int index)
    {
        item.SetActive(false);
        _pool.Enqueue(item);
        // A row that GetItem never added is not found, and the list is left unchanged.
        _activeItems.Remove(item.GetComponent<MailItem>());
    }

    private int GetItemCount()
    {
        return mails != null ? mails.Count : 0;
    }

    private float GetItemHeight(int index)
    {
        return itemHeight;
    }

    private void UpdateItemData(GameObject item, int index)
    {
        MailItem mi = item.GetComponent<MailItem>();
        mi.SetData(mails[index]);
        // Rows built while editing keep their selection and skip the slide animation.
        if (curState == MailboxViewState.EDIT_IN)
        {
            mi.tglSelect.value = prepare2Delete.Contains(mails[index]);
            mi.ChangeToEditImmediately();
        }
        else
        {
            mi.Reset();
        }
    }

    public void SetData(List<MailVo> list)
    {
        // list must not be null, because its Count is read before anything else.
        lblNoMails.gameObject.SetActive(list.Count == 0);
        // The entries are copied into mails, so later changes to the caller's list do not reach
        // the rows.
        mails.Clear();
        mails.AddRange(list);
        UpdateMailList();
    }

    // Delete is only offered once a mail is chosen.
    public void UpdateDeleteButton()
    {
        btnDelete.isEnabled = prepare2Delete.Count > 0;
    }

    public void PlayOpenEditAnim()
    {
        // Rows bound after this call take their look from curState in UpdateItemData, not from
        // this loop.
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
        // curState and prepare2Delete are left as they are; resetting them is up to the caller.
        deleteMenu.SetActive(false);
    }

    void OnItemTemplateLoaded(GameObject obj)
    {
        _mailItemTemplate = obj;
        UpdateMailList();
    }
}
