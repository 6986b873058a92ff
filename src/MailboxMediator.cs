using proto_structs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mailbox: lists MailProxy's mails page by page, opens one in the mail dialog, deletes the chosen
/// ones or all, and opens a blank new mail.
/// </summary>
public class MailboxMediator : Mediator<MailboxView>
{
    // The mails shown so far; the mail dialog gets this same list to page through.
    MailList _mailList = new MailList();

    /// <summary>
    /// Set when mails change while the box is hidden behind the mail dialog, so the list reloads
    /// from page 1 when the dialog closes.
    /// </summary>
    private bool mChangedWhenHide = false;

    public override void OnRegister()
    {
        base.OnRegister();

        View.readHandler = ReadThisMail;
        View.requestNewMailHandler = RequestNewMails;
        View.prepare2deleteHandler = Add2Prepare2Delete;

        UIEventListener.Get(View.btnEdit.gameObject).onClick += Switch2EditIn;
        UIEventListener.Get(View.btnDelete.gameObject).onClick += DeleteMails;
        UIEventListener.Get(View.btnDeleteAll.gameObject).onClick += DeleteAllMails;
        UIEventListener.Get(View.btnNewMail.gameObject).onClick += WriteNewMail;

        AddListener(EventId.MailDeleted, OnMailsChanged);
        AddListener(EventId.MailsReceived, OnMailsChanged);
    }

    public override void OnOpen(object param)
    {
        View.Init();
        _mailList = null;
        RequestNewMails();
    }

    private void Add2Prepare2Delete(GameObject go)
    {
        UIToggle choice = go.GetComponent<UIToggle>();
        MailVo vo = go.GetComponentInParent<MailItem>().VO;
        if (choice.value)
        {
            if (!View.prepare2Delete.Contains(vo))
                View.prepare2Delete.Add(vo);
        }
        else
        {
            View.prepare2Delete.Remove(vo);
        }
        View.UpdateDeleteButton();
    }

    private void Switch2EditIn(GameObject go)
    {
        // Edit mode cannot be entered with an empty list.
        if (View.mails.Count == 0) { return; }

        if (View.curState == MailboxViewState.EDIT_OUT)
        {
            View.curState = MailboxViewState.EDIT_IN;
            View.PlayOpenEditAnim();
        }
        else
        {
            Switch2EditOut();
        }
    }

    private void Switch2EditOut()
    {
        View.curState = MailboxViewState.EDIT_OUT;
        View.prepare2Delete.Clear();
        View.CloseEdit();
    }

    private void DeleteMails(GameObject go)
    {
        List<string> toDelete = new List<string>();
        foreach (MailVo item in View.prepare2Delete)
        {
            if (item.CanBeDeleted())
            {
                toDelete.Add(item.id);
            }
        }

        // Mails whose attachments are not claimed are kept, and the player is told so.
        if (toDelete.Count < View.prepare2Delete.Count)
        {
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.attachment_not_received"), null);
        }

        if (toDelete.Count > 0)
        {
            App.ProxyMgr.MailProxy.BulkDeleteMails(toDelete.ToArray(), null);
        }

        Switch2EditOut();
        Reload();
    }

    private void DeleteAllMails(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, System.Action>(DI18n.T("popup.delete_all_mails"), () =>
        {
            App.ProxyMgr.MailProxy.DeleteAllByType(MailCategory.MAIL_CATEGORY_MAILS);
            Switch2EditOut();
            Reload();
        }));
    }

    private void WriteNewMail(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.NewMail, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    // Drops the pages read so far and starts again from page 1.
    private void Reload()
    {
        _mailList = null;
        RequestNewMails();
        View.mailList.ResetPosition();
    }

    /// <summary>
    /// Adds the next page of mails, while pages remain.
    /// </summary>
    public void RequestNewMails()
    {
        if (_mailList == null)
        {
            _mailList = new MailList();
        }
        // totalPage == -1 means nothing has been read yet.
        if (_mailList.totalPage == -1 || _mailList.currentPage < _mailList.totalPage)
        {
            MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_MAILS,
                _mailList.currentPage + 1);

            _mailList.AddData(list);
            _mailList.currentPage++;
            _mailList.totalPage = list.totalPage;

            View.SetData(_mailList.GetMailList());
        }
    }

    public void ReadThisMail(GameObject go)
    {
        // In edit mode a tap chooses the mail instead of opening it.
        if (View.curState == MailboxViewState.EDIT_IN)
            return;

        MailItem item = go.GetComponent<MailItem>();

        Tupple<MailList, string> tupple = new Tupple<MailList, string>();
        // The mail dialog pages through this same list, so pages it loads extend the box too.
        tupple.Item1 = _mailList;
        tupple.Item2 = item.VO.id;

        App.SoundMgr.Play("se_other_page", null);

        App.GUIMgr.OpenDialog(GUIDialogId.Mail, tupple,
            BeforeOpenMailDialog(), ReturnAfterRead(), GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    private IEnumerator BeforeOpenMailDialog()
    {
        App.GUIMgr.MainChrome.HideExcept(null);
        yield break;
    }

    private IEnumerator ReturnAfterRead()
    {
        App.GUIMgr.MainChrome.ResumeFromHide();
        // A change made while the box was hidden invalidates the pages; otherwise the rows are
        // redrawn to show read and claimed marks.
        if (mChangedWhenHide)
        {
            mChangedWhenHide = false;
            Reload();
        }
        else
        {
            View.RefreshActiveItems();
        }
        yield break;
    }

    private void OnMailsChanged(object param)
    {
        // While the box is visible, its own actions reload the list; new mails arriving reload it
        // here.
        if (!gameObject.activeInHierarchy)
        {
            mChangedWhenHide = true;
        }
        else if (param == null)
        {
            Reload();
        }
    }
}
