/*
 * Runs the report mailbox list. It pulls report mails page by page from the mail proxy into a
 * MailList and hands them to the view, lets the player select items for deletion in edit mode, and
 * opens the report dialog for a tapped item. After mails are deleted, the list is set to null so
 * that RequestNewReports rebuilds it from a fresh MailList. A deletion event received while the
 * mailbox is inactive is remembered, and it triggers that rebuild when the report dialog closes.
 */
using proto_structs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战报控制器
/// </summary>
public class ReportboxMediator : Mediator<ReportboxView>
{
    // 显示的消息列表
    MailList _mailList = new MailList();
    /// <summary>
    /// Set by OnReportDelete when a mail is deleted while this view is inactive, and consumed in
    /// ReturnAfterRead.
    /// </summary>
    private bool mHasDeleteMailWhenHide = false;

    public override void OnRegister()
    {
        base.OnRegister();
        AddListeners();
    }

    public override void OnOpen(object param)
    {
        View.Init();
        _mailList = null;
        RequestNewReports();
    }
    /// <summary>
    /// 添加监听事件
    /// </summary>
	private void AddListeners()
    {
        this.View.readHandler = this.ReadThisMail;
        this.View.requestNewReportHandler = this.RequestNewReports;
        this.View.prepare2deleteHandler = Add2Prepare2Delete;

        UIEventListener.Get(View.btnEdit.gameObject).onClick += Switch2EditIn;
        UIEventListener.Get(View.btnDelete.gameObject).onClick += DeleteMails;
        UIEventListener.Get(View.btnDeleteAll.gameObject).onClick += DeleteAllMails;

        AddListener(EventId.MailDeleted, OnReportDelete);
    }

    private void Add2Prepare2Delete(GameObject go)
    {
        UIToggle choice = go.GetComponent<UIToggle>();
        // A checked toggle adds its item's mail to the deletion set, and an unchecked toggle
        // removes it.
        if (choice.value == true)
        {
            View.prepare2Delete.Add(go.GetComponentInParent<ReportItem>().VO);
        }
        else
        {
            View.prepare2Delete.Remove(go.GetComponentInParent<ReportItem>().VO);
        }
        View.UpdateDeleteButton();
    }

    private void Switch2EditIn(GameObject go)
    {
        // Edit mode cannot be entered with an empty list. The same button also switches edit mode
        // off.
        if (View.reports.Count == 0) { return; }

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
            // Mails that fail CanBeDeleted are skipped. If any were skipped, a confirmation
            // explains why, but the remaining mails are still deleted.
            if (item.CanBeDeleted())
            {
                toDelete.Add(item.id);
            }
        }

        if (toDelete.Count < View.prepare2Delete.Count)
        {
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.attachment_not_received"),null);
        }

        App.ProxyMgr.MailProxy.BulkDeleteMails(toDelete.ToArray(), null);
		
	    View.prepare2Delete.Clear();
        Switch2EditOut();

        // After deletion the list is rebuilt and scrolled back to its start.
        _mailList = null;
        RequestNewReports();
		View.reportList.ResetPosition();
	}

    private void DeleteAllMails(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, System.Action>(DI18n.T("popup.delete_all_reports"), () =>
        {
            App.ProxyMgr.MailProxy.DeleteAllByType(MailCategory.MAIL_CATEGORY_REPORTS);
            Switch2EditOut();
            //所有消息删除后要重新拉取
            _mailList = null;
            RequestNewReports();
        }));
    }
    
    /// <summary>
    /// 请求新的战报
    /// </summary>
    public void RequestNewReports()
    {
        if (_mailList == null)
        {
            _mailList = new MailList();
        }
        // Fetches the next page only when totalPage is -1 or more pages remain, and then passes
        // the whole accumulated list to the view. Example: on page 2 of 2 no request is made.
        if (_mailList.totalPage == -1 || _mailList.currentPage < _mailList.totalPage)
        {
            MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 
                _mailList.currentPage + 1);

            _mailList.AddData(list);
            _mailList.currentPage++;
            _mailList.totalPage = list.totalPage;

            View.SetData(_mailList.GetMailList());
        }
    }

    //阅读邮件
    public void ReadThisMail(GameObject go)
    {
        ReportItem item = go.GetComponent<ReportItem>();

        Tupple<MailList, string> tupple = new Tupple<MailList, string>();
        // The report dialog receives this list, so it can page through the same mails.
        tupple.Item1 = _mailList;
        tupple.Item2 = item.VO.id;

        List<MailVo> list = new List<MailVo>();
        list.Add(item.VO);
        App.ProxyMgr.MailProxy.BulkReadMails(list);
        App.SoundMgr.Play("se_other_page", null);

        App.GUIMgr.OpenDialog(GUIDialogId.Report, tupple, 
            BeforeOpenReportDialog(), ReturnAfterRead(item), GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }

    //打开战报前
    private IEnumerator BeforeOpenReportDialog()
    {
        Debugger.Log("Before Open Report Dialog");
        // The main chrome stays hidden while the report dialog is open and is restored in
        // ReturnAfterRead.
        App.GUIMgr.MainChrome.HideExcept(null);

        yield break;
    }
    //返回
    private IEnumerator ReturnAfterRead(ReportItem reportItem)
    {
        Debugger.Log("After Close Report Dialog");
        App.GUIMgr.MainChrome.ResumeFromHide();
        // A deletion that happened while the mailbox was inactive forces a full rebuild. Otherwise
        // the existing items are only refreshed.
        if (mHasDeleteMailWhenHide)
        {
            mHasDeleteMailWhenHide = false;

            _mailList = null;
            RequestNewReports();
        }
        else
        {
            View.UpdateReportList();
        }
        yield break;
    }

    private void OnReportDelete(object param)
    {
        if (!gameObject.activeInHierarchy)
        {
            mHasDeleteMailWhenHide = true;
        }
    }
}
