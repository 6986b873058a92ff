/*
 * Drives the dialog of actions on one player, opened with that player's id. OnOpen requests the
 * player's basic info and shows an empty view. The reply arrives through the PlayerSimpleInfo
 * event, and the matching handler stores it and builds the button list. Player info and mail are
 * always offered. Reinforce and transport are offered only for the same alliance, and changing
 * title and kicking also need the right permission and a higher title than the target. Each
 * button's action works from the stored RpPlayerInfo.
 */
using System;
using System.Collections.Generic;

public class PlayerOperateMediator : Mediator<PlayerOperateDialog>
{
	public PlayerOperateMediator() : base() { }
	
	private proto_structs.RpPlayerInfo mPlayerInfo;
	/// <summary>
	/// mPlayerId is known from OnOpen, but mPlayerInfo stays null until the matching reply arrives.
	/// </summary>
	private string mPlayerId;

	public override void OnRegister ()
	{
		base.OnRegister ();
		AddListener(EventId.PlayerSimpleInfo, OnPlayerSimpleInfoReceived);
	}
	
	public override void OnOpen(object param)
	{
		View.initBanner();
		
		// The parameter is expected to be the target's player id as a string.
		mPlayerId = param as string;
		App.ProxyMgr.PlayerInfoProxy.GetPlayerSimpleInfo(mPlayerId);
		// The view is shown before any info arrives and filled later by the two-argument SetData.
		View.SetData();
		
		base.OnOpen(param);
	}
	
	private void OnPlayerSimpleInfoReceived(object param)
	{
		var info = param as proto_structs.RpPlayerInfo;
		
		// Replies about any other player are ignored, so only the requested player fills this
		// dialog.
		if (info.playerId != mPlayerId)
			return;
		
		mPlayerInfo = info;
		
		var funcBtnInfo = new List<PlayerOperateFuncBtnInfo>();
	
		funcBtnInfo.Add(createMemberInfo(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_PLAYER_INFO));	
		funcBtnInfo.Add(createMemberInfo(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_MAIL));	
		
		// Actions inside the alliance are offered only when the target shares the current player's
		// alliance.
		if (App.ProxyMgr.AllianceProxy.IsSameAlliance(mPlayerInfo.allianceId))
		{			
			// Changing a title needs both the change_rank permission and a title that
			// isTitleHigher ranks above the target's.
			if (App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.change_rank) &&
			    AllianceProxy.isTitleHigher(App.ProxyMgr.PlayerProxy.player.allianceTitle, mPlayerInfo.allianceTitle))
			{
				funcBtnInfo.Add(createMemberInfo(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_CHANGE_TITLE));
			}
			
			if (App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.kick_off_alliance_member) &&
			    AllianceProxy.isTitleHigher(App.ProxyMgr.PlayerProxy.player.allianceTitle, mPlayerInfo.allianceTitle))
			{
				funcBtnInfo.Add(createMemberInfo(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_KICK_OUT));
			}	
			
			funcBtnInfo.Add(createMemberInfo(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_REINFORCE));	
			funcBtnInfo.Add(createMemberInfo(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_TRANSPORT));	
		}
		
		View.SetData(funcBtnInfo, mPlayerInfo);
	}
	
	public class PlayerOperateFuncBtnInfo
	{
		public Action hdlOnBtnClicked;
		public string btnNameKey;
		public string btnSpriteName;
	}
	
	/// <summary>
	/// Maps an action type to its label key, sprite and click handler. A type with no case returns
	/// an object whose fields are all null.
	/// </summary>
	private PlayerOperateFuncBtnInfo createMemberInfo(proto_structs.MemberManagementType manageMent)
	{
		var info = new PlayerOperateFuncBtnInfo();
		
		switch (manageMent)
		{
			case proto_structs.MemberManagementType.MEMBER_MANAGEMENT_PLAYER_INFO:
				info.btnNameKey = "button.player_info";
				info.btnSpriteName = "manage_icon_alliance_info";
				info.hdlOnBtnClicked = onMemberInfoBtnClicked;
				break;

			case proto_structs.MemberManagementType.MEMBER_MANAGEMENT_REINFORCE:
                info.btnNameKey = "button.reinforcement";
				info.btnSpriteName = "manage_icon_alliance_reinforce";
				info.hdlOnBtnClicked = OnReinforceBtnClicked;
				break;
				
			case proto_structs.MemberManagementType.MEMBER_MANAGEMENT_TRANSPORT:
                info.btnNameKey = "button.transport";
				info.btnSpriteName = "manage_icon_alliance_transport";
				info.hdlOnBtnClicked = onTransportBtnClicked;
				break;
				
			case proto_structs.MemberManagementType.MEMBER_MANAGEMENT_MAIL:
                info.btnNameKey = "button.mail";
				info.btnSpriteName = "manage_icon_alliance_mail";
				info.hdlOnBtnClicked = onMailBtnClicked;
				break;
				
			case proto_structs.MemberManagementType.MEMBER_MANAGEMENT_CHANGE_TITLE:
                info.btnNameKey = "button.change_rank";
				info.btnSpriteName = "manage_icon_alliance_title";
				info.hdlOnBtnClicked = onChangeTitleBtnClicked;
				break;
				
			case proto_structs.MemberManagementType.MEMBER_MANAGEMENT_KICK_OUT:
                info.btnNameKey = "button.kick_off_alliance";
				info.btnSpriteName = "manage_icon_alliance_kick";
				info.hdlOnBtnClicked = onKickBtnClicked;
				break;
		}
		
		return info;
	}
	
	private void onMemberInfoBtnClicked()
	{
		// The player info dialog is given the id, not the stored RpPlayerInfo.
		App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, mPlayerId,
			null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
	}
	
	private void OnReinforceBtnClicked()
	{
		App.GUIMgr.CloseDialog(GUIDialogId.PlayerOperate);
		App.GUIMgr.MainChrome.CloseEventMenu();
		// The city coordinates are cast to int before the map moves there.
		var coord = new Coord((int)mPlayerInfo.cityX, (int)mPlayerInfo.cityY);
		App.ProxyMgr.MapProxy.MoveTo(coord);
	}
	
	private void onTransportBtnClicked()
	{
		var closeAction = new GUIMgr.GUIDialogCloseRequest();
		closeAction.dialogId = GUIDialogId.PlayerOperate;
		// The transport dialog opens only after this dialog has closed, and receives the
		// RpPlayerInfo its mediator expects as a parameter.
		closeAction.afterClosed = () =>
		{
			App.GUIMgr.OpenDialog(GUIDialogId.AllianceTransport, mPlayerInfo);
		};
		App.GUIMgr.CloseDialog(closeAction);
	}
	
	private void onMailBtnClicked()
	{
		// Buttons are built only after mPlayerInfo is set, and this check also guards mail when
		// the info is still missing.
		if (mPlayerInfo != null)
		{
			App.GUIMgr.OpenDialog(GUIDialogId.NewMail, mPlayerInfo);
		}
	}
	
	private void onChangeTitleBtnClicked()
	{
		App.GUIMgr.CloseDialog(GUIDialogId.PlayerOperate);
		// WaitUntilAllClosed makes the title dialog wait for this dialog to finish closing.
		App.GUIMgr.OpenDialog(GUIDialogId.AllianceChangeTitle, mPlayerInfo, null, null, GUIMgr.GUIDialogWaitOption.WaitUntilAllClosed);
	}
	
	private void onKickBtnClicked()
	{
		var keyValues = new Dictionary<string, object>();
		keyValues.Add("player_name", mPlayerInfo.playerName);
		var txt = DI18n.T("popup.confirm_to_kick_off_alliance_member", keyValues);
		
		// Runs only if the player confirms. The kick is sent with ALLIANCE_TITLE_NONE, and on
		// success this dialog closes and AllianceRefreshMemberList is posted so member lists
		// reload.
		Action onYes = () =>
		{
			SocketMgr.SuccessCallback kickOffSuccess = () =>
			{
				GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
				request.dialogId = GUIDialogId.PlayerOperate;
				request.waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly;
				App.GUIMgr.CloseDialog(request);
				
				App.EventMgr.Post(EventId.AllianceRefreshMemberList, null);
			};
			App.ProxyMgr.AllianceProxy.AllianceMemberManagement(proto_structs.MemberManagementType.MEMBER_MANAGEMENT_KICK_OUT, mPlayerInfo.playerId, proto_structs.AllianceTitle.ALLIANCE_TITLE_NONE, kickOffSuccess);
		};
		// DoubleConfirm takes the prompt text and the confirm action together as a Tupple.
		var parm = new Tupple<string, Action>(txt, onYes);
		App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, parm);
	}
}
