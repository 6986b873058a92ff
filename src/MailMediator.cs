/*
 * Controls the mail dialog. OnOpen receives the MailList and a mail id, then either shows the mail
 * at once if its content is cached, or asks MailProxy for it and waits for the MailContentReceived
 * event. Each shown mail is marked read before the view is filled. The paging buttons move through
 * the list by index and can fetch the following server page when the end is reached.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;


public class MailMediator : Mediator<MailDialog> {

	private MailVo _mailVO;
	private MailList _mailList;
	
	public override void OnRegister() {
		base.OnRegister();
		AddButtonListener();
		AddListener(EventId.MailContentReceived, OnMailContentReceived);
	}
	
	public override void OnOpen(object param) {
		Tupple<MailList, string> tuple = param as Tupple<MailList, string>;
		_mailList = tuple.Item1;
		string mailId = tuple.Item2;
		
		_mailVO = _mailList.GetMailVoById(mailId);
		
		UpdateBtnState();
		
		View.showGiftInfoHandler = new UIEventListener.VoidDelegate(ShowGiftInfo);
		
		View.Init();

		if(_mailVO.MailContent != null){
			OnMailContentReceived(_mailVO.MailContent);
		}else{
			App.ProxyMgr.MailProxy.GetMailContent(_mailVO.id);
		}
	}
	
	void AddButtonListener(){
		UIEventListener.Get(View.btnDelete.gameObject).onClick += Delete;
		UIEventListener.Get(View.sprPlayer.gameObject).onClick += OnIconClicked;
		UIEventListener.Get(View.btnReply.gameObject).onClick += Reply;
		UIEventListener.Get(View.btnCollectAll.gameObject).onClick += CollectAllGift;
		
		// btnLast is wired to NextMail, which steps to index - 1, and btnNext to PreMail, which
		// steps to index + 1.
		UIEventListener.Get(View.btnLast.gameObject).onClick += NextMail;
		UIEventListener.Get(View.btnNext.gameObject).onClick += PreMail;
	}
	/// <summary>
	/// Content arriving by event is attached to whichever mail is current at that moment.
	/// </summary>
	public void OnMailContentReceived(object param) {
		MailContent mailContent = param as MailContent;
		_mailVO.MailContent = mailContent;
		List<MailVo> markAsRead=new List<MailVo>();
		markAsRead.Add(_mailVO);
		App.ProxyMgr.MailProxy.BulkReadMails(markAsRead);
		
		View.SetData(_mailVO);
	}
	
	private void UpdateBtnState() {
		int mailIdx=_mailList.GetMailIndexById(_mailVO.id);
		// btnNext shows while a later page exists or the mail is not at the last index; btnLast
		// shows when the index is above 0.
		View.btnNext.gameObject.SetActive(_mailList.currentPage < _mailList.totalPage || mailIdx < _mailList.GetCount() - 1);
		
		View.btnLast.gameObject.SetActive(mailIdx > 0);
	}
	
	
	private void Delete(GameObject go) {
		// Mail with unclaimed attachments is not deleted and a popup is shown instead. The dialog
		// closes only from the delete callback.
		if(_mailVO.CanBeDeleted()){
			App.ProxyMgr.MailProxy.DeleteMail(_mailVO.id, delegate(){
				View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
			});
		}else{
			App.GUIMgr.OpenConfirmation(
				DI18n.T("popup.attachment_not_received"),
				null);
		}
	}
	
	private void Reply(GameObject go) {
		App.GUIMgr.OpenDialog(GUIDialogId.NewMail, _mailVO.senderInfo, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
	}

	private void OnIconClicked(GameObject go){
		if(_mailVO.IsSystemMessage()){
			return;
		}
		App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, _mailVO.senderId, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
	}
	
	private void CollectAllGift(GameObject go) {
		List<MailVo> list = new List<MailVo>();
		list.Add(_mailVO);
		App.ProxyMgr.MailProxy.BulkClaimAttachments(list);
		App.SoundMgr.Play("se_other_reward", null, -1f);
		View.Refresh();
	}
	
	private int GetMailIndex() {
		return _mailList.GetMailIndexById(_mailVO.id);
	}
	
	private void ShowMail(int mailIdx) {
		_mailVO = _mailList.GetMailVoByIndex(mailIdx);
		UpdateBtnState();		
		if(_mailVO.MailContent != null){
			OnMailContentReceived(_mailVO.MailContent);
		}else{
			App.ProxyMgr.MailProxy.GetMailContent(_mailVO.id);
		}

	}
	
	private void PreMail(GameObject go) {
		int mailIdx=GetMailIndex();
		if(mailIdx==-1){
			return;
		}
		// At the end of the loaded list, the next page is fetched and merged, and currentPage and
		// totalPage advance before newMailIdx is shown. A mail not found in the list gives -1, and
		// nothing happens.
		int newMailIdx=mailIdx+1;
		if(newMailIdx < _mailList.GetCount())
		{
			ShowMail(newMailIdx);
		}else if(_mailList.currentPage < _mailList.totalPage){
			
			MailList nextMailList=App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_MAILS, _mailList.currentPage+1);
			
			_mailList.AddData(nextMailList);
			_mailList.currentPage++;
			_mailList.totalPage=nextMailList.totalPage;
			ShowMail(newMailIdx);
		}else {
			return;
			
		}
	}
	
	private void NextMail(GameObject go) {
		int mailIdx = GetMailIndex();
		if(mailIdx==-1){
			return;
		}
		int newMailIdx=mailIdx-1;
		if(newMailIdx>=0)
		{
			ShowMail(newMailIdx);
		}
	}
	
	private void ShowGiftInfo(GameObject go) {
	}
}
