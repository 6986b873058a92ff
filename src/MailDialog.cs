/*
 * Drives the mail detail dialog. SetData stores a MailVo, and Refresh picks either the wide text
 * layout or a narrower one with an attachment column, then fills in sender, subject, time and
 * body. Attachment cells need the DropItem prefab, which Init loads asynchronously.
 * UpdateAttachment returns early until the prefab arrives and is called again from the load
 * callback, so attachments set before the load still appear. Cells are kept in dropItemCache and
 * reused across mails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class MailDialog : GUIDialog {
	public UISprite sprPlayer;
	public UILabel lblPlayerName;

	public UILabel subject;
	public UILabel lblMailContent;

	public UILabel lblTime;

	public UIScrollView scrollAttachment;
	public UIGrid gridAttachment;

	public UIButton btnDelete;
	public UIButton btnReply;
	public UIButton btnCollectAll;

	public UIButton btnLast;
	public UIButton btnNext;

	public GameObject attachmentRegion;

	public GUIAnchor mailContentAnchor;
	public UILabel allianceName;
	public UISprite campFlag;
	public GameObject allianceBannerAnchor;
	public UILabel senderLv;
	GameObject _attachmentItemTemplate;

	public UILabel lblTitle;
	public UILabel lblSubject;
	public UILabel lblBody;
	public UILabel lblBtnReply;
	public UILabel lblBtnDelete;
	public UILabel lblBtnCollect;
	public UILabel lblAttachment;
	public GameObject allianceBannerTemplate;

	public UIEventListener.VoidDelegate showGiftInfoHandler;

	private MailVo mVO;

	private GameObject mAllianceBanner;

	
	private Queue<GameObject> mPool = new Queue<GameObject>();

	private List<MailAttachment> mMailAttachments = new List<MailAttachment>();

	private List<DropItem> dropItemCache = new List<DropItem>();

	private int attachmentItemHeight = 175;

	public void Start()
	{
		lblTitle.text = DI18n.T("dialog.mail.title");
		lblSubject.text = DI18n.T("dialog.mail.subject");
		lblBody.text = DI18n.T("dialog.mail.content");
		lblBtnReply.text = DI18n.T("button.reply");
		lblBtnDelete.text = DI18n.T("button.delete");
		lblAttachment.text = DI18n.T("dialog.mail.attachment");
	}
	/// <summary>
	/// The template is requested at most once per dialog. A failed load is only logged, and then no
	/// attachment cells are ever built.
	/// </summary>
	public void Init(){
		if(_attachmentItemTemplate == null){
			App.ResMgr.LoadAsync<GameObject>(this, "DropItem", delegate(GameObject obj) {
				_attachmentItemTemplate = obj;
				UpdateAttachment();
			}, delegate(string err) {
				Debug.LogError("###Load DropItem failed: " + err);
			});
		}
	}

	void UpdateAttachment(){
		if(_attachmentItemTemplate == null){
			return;
		}
		int attachmentCount = mMailAttachments.Count;

		// Every cached cell is hidden first, then the first attachmentCount are shown again with
		// new data. New cells are instantiated only when attachments outnumber the cache, so 3
		// cached and 5 attachments creates 2; the cache never shrinks.
		for(int i = 0; i < dropItemCache.Count; i++) {
			dropItemCache[i].gameObject.SetActive(false);
		}
		
		for(int i = 0; i < attachmentCount; i++) {
			DropItem dropItem = null;
			if(i >= dropItemCache.Count) {
				var dd = GameObject.Instantiate(_attachmentItemTemplate) as GameObject;
				dropItem = dd.GetComponent<DropItem>();
				dropItemCache.Add(dropItem);

        Utils.AddChildAndReset(this.gridAttachment.gameObject, dd);

			} else {
				dropItem = dropItemCache[i];
			}
			
			dropItem.gameObject.SetActive(true);

			Reward r = MailProxy.GetRewardInfoByMailAttachment(mMailAttachments[i]);
			dropItem.SetData(RewardParse.GetDropItemInfo(r, DropItemVO.DropStyle.CountBelowIcon));
		}

		// Lays the cells out again after their activation changed, then resets the scroll view to
		// its start.
		gridAttachment.Reposition();

		scrollAttachment.ResetPosition();
	}
 
	void OnDestroy(){
		if(_attachmentItemTemplate != null){
			App.ResMgr.Unload("DropItem", typeof(GameObject));
		}
	}
	
	public void SetData(MailVo vo) {
		mVO = vo;
		Refresh();
	}
	
	public void Refresh() {
		if(mVO.HasAttachment()) {
			ShowLargeMail();
		} else {
			ShowSmallMail();
		}
		
		ShowMailTxt();
	}
	
	private void ShowSmallMail() {
		attachmentRegion.SetActive(false);
		// Without attachments the content anchor is 1650 wide and the label 1490. This keeps the
		// same 160 margin as the 1215/1055 pair used when the attachment column takes space.
		mailContentAnchor.Size = new Vector2(1650f, mailContentAnchor.height);
		lblMailContent.width = 1490;
	}
	
	private void ShowLargeMail() {
		attachmentRegion.SetActive(true);
		mailContentAnchor.Size = new Vector2(1215f, mailContentAnchor.height);
		lblMailContent.width = 1055;
		// Once the mail reports its attachment claimed, the collect button is disabled and
		// relabelled.
		btnCollectAll.GetComponent<UIButton>().isEnabled = !mVO.HasClaimed();
		lblBtnCollect.text = mVO.HasClaimed() ? DI18n.T("button.claimed") : DI18n.T("button.claim");
		
		// MailContent must be non-null here; the mediator assigns it just before calling SetData.
		SetGift(mVO.MailContent.attachments);
	}

	private void ShowMailTxt() {
		// System mail gets a fixed icon, hidden alliance and level, and a disabled reply. Player
		// mail takes its icon, camp flag, level and alliance details from senderInfo.
		if(mVO.IsSystemMessage()) {
			sprPlayer.spriteName = "npc_fte01";
			allianceName.gameObject.SetActive(false);
			allianceBannerAnchor.SetActive(false);
			campFlag.spriteName = "console_mail";
			senderLv.gameObject.SetActive(false);
			btnReply.isEnabled=false;
		} else {
			btnReply.isEnabled=true;
			sprPlayer.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, mVO.senderInfo.playerIcon);
			
			// camp is used directly as an index into RankListProxy.CampIcon.
			campFlag.spriteName = RankListProxy.CampIcon[(int)mVO.senderInfo.camp];
			senderLv.gameObject.SetActive(true);
			senderLv.text = mVO.senderInfo.playerLevel.ToString();
			if(!string.IsNullOrEmpty(mVO.senderInfo.allianceId)) {
				allianceName.gameObject.SetActive(true);
				allianceBannerAnchor.SetActive(true);
				
				allianceName.text = "[" + mVO.senderInfo.allianceTag + "]" + mVO.senderInfo.allianceName;
				// The banner is created once and reused for later player mails with an alliance.
				if(mAllianceBanner == null) {
					mAllianceBanner=Utils.AddPrefab(allianceBannerTemplate,allianceBannerAnchor, Vector3.zero);
				}
				AllianceBanner allianceBanner=mAllianceBanner.GetComponent<AllianceBanner>();
				allianceBanner.SetFlagStr(mVO.senderInfo.allianceFlag);
				
			} else {
				allianceName.gameObject.SetActive(false);
				allianceBannerAnchor.SetActive(false);
				
				
			}
		}
		
		// These lines also run for system mail, so senderInfo must be set even then.
		lblPlayerName.text = mVO.senderInfo.playerName;
		subject.text = mVO.subject;
		lblTime.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(mVO.createdAt));
		lblMailContent.text = mVO.MailContent.text;
		lblMailContent.GetComponent<GUIAnchor>().SetDirty();
	}
	
	/// <summary>
	/// Attachments are copied into mMailAttachments, so sorting leaves the mail's own list
	/// untouched. Gold sorts first. Any comparison involving food, wood or silver counts as equal.
	/// Two normal items compare by item_order from the item table, so orders 2 and 7 put the 2
	/// first, and missing table rows compare as equal.
	/// </summary>
	public void SetGift(List<MailAttachment> list) {
		mMailAttachments.Clear();
		mMailAttachments.AddRange(list);
		mMailAttachments.Sort(delegate(MailAttachment x, MailAttachment y) {
			if(x.type == ItemType.ITEM_GOLD) {
				return -1;
			} else if(y.type == ItemType.ITEM_GOLD) {
				return 1;
			}
			if(x.type==ItemType.ITEM_FOOD || x.type==ItemType.ITEM_WOOD || x.type==ItemType.ITEM_SILVER
			   || y.type==ItemType.ITEM_FOOD || y.type==ItemType.ITEM_WOOD || y.type==ItemType.ITEM_SILVER){
				return 0;
			} else if(x.type == ItemType.ITEM_NORMAL && y.type == ItemType.ITEM_NORMAL) {
				var nx = GDSKit.item.GetInstance(x.name);
				var ny = GDSKit.item.GetInstance(y.name);

				if(nx!=null && ny !=null){
					return nx.item_order.CompareTo(ny.item_order);
				}else{
					return 0;
				}
				
			}
			return 0;
		});
		UpdateAttachment();
	}
}
