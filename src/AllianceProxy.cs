/*
 * Client-side cache and request layer for alliance features, built on the app's socket manager and
 * event bus. DoInit registers a handler for each alliance response id and builds the title
 * permission table. Those handlers store server replies and post EventMgr events for the UI: paged
 * diary, raid and raid-history lists are merged by id, title counts and help data are replaced.
 * Request methods build RequestVO messages and send them through App.SocketMgr. Donation replies
 * are handed back to callers through per-key FIFO queues, and the upgrade helpers read per-level
 * rows from GDSKit tables.
 */
using GDSKit;
using System;
using System.Collections.Generic;
using proto_structs;

public class AllianceProxy : Proxy
{
	public AllianceProxy ()
	{
	}

	public bool cancelInputFlag { get; set; }

	public AllianceInfo allianceInfo {
		get {
			return _allianceInfo;
		}
	}

	public uint totalDiaryPage {
		get {
			return _totalDiaryPage;
		}
	}

	public uint nowDiaryPage {
		get {
			return _nowDiaryPage;
		}
	}

	public bool HasApplications ()
	{
		// Returns false both when no info object is cached and when the cached info reports zero
		// pending applications.
		return _allianceInfo != null && _allianceInfo.applicationCount != 0;
	}

	/// <summary>
	/// Written by both the raid-count reply and the raid-list reply (from its totalCount);
	/// ClearCacheData resets it to 0.
	/// </summary>
	public uint raidCount { get; private set; }

	public uint totalRaidPage { get; private set; }

	public uint nowRaidPage { get; private set; }

	public uint totalRaidHistroyPage { get; private set; }

	public uint nowRaidHistroyPage { get; private set; }


	/// <summary>
	/// Besides counting, this drops the cached help reply whenever the player has no alliance, so
	/// help data from a previous alliance is not counted later.
	/// </summary>
	public int GetAllianceHelpCount ()
	{
		var count = 0;
		if (this.HasAlliance()) {
			if (_allianceHelp != null && _allianceHelp.otherJobList != null) {
				count = _allianceHelp.otherJobList.Count;
			}
		} else {
			_allianceHelp = null;
		}
		return count;
	}

	public const int alliancePlayerLimitedLevel = 3;
	public const int createNeedSilver = 1000;
	/// <summary>
	/// Keys into pretendHttp; each key owns its own queue of waiting donation callbacks.
	/// </summary>
	const string DONATION_POINT = "donation_point";
	const string DONATION_LIST = "donation_list";

	/// <summary>
	/// One-shot flag shared with CreateAlliance: OnRpAllianceValidateFailed sets it, and the create
	/// success callback consumes and clears it.
	/// </summary>
	public bool createAllianceValidateFlag = false;

	/// <summary>
	/// Must run before any permission check, because mAlliancePurview stays null until it is built
	/// here. titleCount uses Dictionary.Add, so running DoInit twice on one instance would throw on
	/// the duplicate keys.
	/// </summary>
	public override void DoInit ()
	{
		RegisterNetworkHandlers ();
		mAlliancePurview = new Dictionary<AllianceTitle, bool[]> ();
		// Each row has 15 entries, indexed by (int)AlliancePurview in hasPurView. A column is one
		// permission and a row is one title, so changing the enum order means reordering every
		// row.
		mAlliancePurview [AllianceTitle.ALLIANCE_TITLE_LEADER] = new bool[] { true, true, true, true, true, true, true, true, true, true, true, true, true, false, true };
		mAlliancePurview [AllianceTitle.ALLIANCE_TITLE_VICE_LEADER] = new bool[] { false, false, false, true, true, true, true, true, true, true, true, true, true, true, true };
		mAlliancePurview [AllianceTitle.ALLIANCE_TITLE_OFFICER] = new bool[] { false, false, false, false, false, false, false, true, true, true, true, true, true, true, false };
		mAlliancePurview [AllianceTitle.ALLIANCE_TITLE_ELITE] = new bool[] { false, false, false, false, false, false, false, false, false, false, false, true, true, true, false };

		mAlliancePurview [AllianceTitle.ALLIANCE_TITLE_MEMBER] = new bool[] { false, false, false, false, false, false, false, false, false, false, false, false, true, true, false };

		// init title count
		titleCount.Add (AllianceTitle.ALLIANCE_TITLE_LEADER, 1);
		titleCount.Add (AllianceTitle.ALLIANCE_TITLE_VICE_LEADER, 0);
		titleCount.Add (AllianceTitle.ALLIANCE_TITLE_OFFICER, 0);
		titleCount.Add (AllianceTitle.ALLIANCE_TITLE_ELITE, 0);
		titleCount.Add (AllianceTitle.ALLIANCE_TITLE_MEMBER, 0);
	}

	public override void DoDestroy ()
	{
		// Removes the same delegates that DoInit added, so the proxy stops receiving alliance
		// responses after destruction.
		UnRegisterNetworkHandlers ();
	}

	#region network callback

	public void RegisterNetworkHandlers ()
	{
		// Each response id is bound to exactly one method of this proxy. UnRegisterNetworkHandlers
		// must list the same pairs, or a handler stays attached after DoDestroy.
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_LIST, OnRqAllianceList);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_INFO, OnRpAllianceInfo);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_APPLICATION_LIST, OnRqApplicationList);
		App.SocketMgr.AddListener (common.ResponseId.APPLY_ALLIANCE, OnRqApplyAlliance);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_DIARY_LIST, OnRpDiaryList);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_MEMBER_LIST, OnRqAllianceMemberList);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_VALIDATE_FAILED, OnRpAllianceValidateFailed);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_RAID_COUNT, OnRpRaidCount);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_RAID_LIST, OnRpRaidList);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_RAID_HISTORY, OnRpRaidHistroy);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_TITLE_COUNT, OnRpTitleCount);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_HELP, OnRpAllianceHelp);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_HELPER, OnRpAllianceHelper);
		App.SocketMgr.AddListener (common.ResponseId.TRANSPORT_NOTIFY, OnRpTransportNotify);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_PLAYER_DONATE_POINTS, OnRpDonatePoint);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_DONATE_LIST, OnRpDonateList);
		App.SocketMgr.AddListener (common.ResponseId.PUSH_ALLIANCE_UPGRADE, OnAllianceUpgradeComplete);
		App.SocketMgr.AddListener (common.ResponseId.ALLIANCE_MEMBERS_SHORTCUTS, OnRpAllianceMemberShortCut);
	}

	public void UnRegisterNetworkHandlers ()
	{
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_LIST, OnRqAllianceList);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_INFO, OnRpAllianceInfo);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_APPLICATION_LIST, OnRqApplicationList);
		App.SocketMgr.RmListener (common.ResponseId.APPLY_ALLIANCE, OnRqApplyAlliance);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_DIARY_LIST, OnRpDiaryList);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_MEMBER_LIST, OnRqAllianceMemberList);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_VALIDATE_FAILED, OnRpAllianceValidateFailed);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_RAID_COUNT, OnRpRaidCount);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_RAID_LIST, OnRpRaidList);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_RAID_HISTORY, OnRpRaidHistroy);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_TITLE_COUNT, OnRpTitleCount);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_HELP, OnRpAllianceHelp);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_HELPER, OnRpAllianceHelper);
		App.SocketMgr.RmListener (common.ResponseId.TRANSPORT_NOTIFY, OnRpTransportNotify);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_PLAYER_DONATE_POINTS, OnRpDonatePoint);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_DONATE_LIST, OnRpDonateList);
		App.SocketMgr.RmListener (common.ResponseId.PUSH_ALLIANCE_UPGRADE, OnAllianceUpgradeComplete);
		App.SocketMgr.RmListener (common.ResponseId.ALLIANCE_MEMBERS_SHORTCUTS, OnRpAllianceMemberShortCut);
	}
	#endregion

	/// <summary>
	/// Only the raid count is reset. The accumulated diary, raid and history lists and their page
	/// cursors are kept.
	/// </summary>
	public void ClearCacheData ()
	{
		raidCount = 0;
	}

	#region OnFunction
	public void OnRpTransportNotify (object rp)
	{
		// A reply that is not an RpTransportNotify is ignored. receiver false shows the "arrived"
		// toaster with the other player as target_playername, and true shows the "received"
		// toaster.
		var notice = rp as RpTransportNotify;
		if (notice != null) {	
			if (!notice.receiver) {
				System.Collections.Generic.Dictionary<string,object> parameters = new System.Collections.Generic.Dictionary<string, object> ();
				parameters.Add ("target_playername", notice.playerName);
				App.GUIMgr.ShowTextToaster (DI18n.T ("toaster.trasport_arrived", parameters));
			} else {
				System.Collections.Generic.Dictionary<string,object> parameters = new System.Collections.Generic.Dictionary<string, object> ();
				parameters.Add ("playername", notice.playerName);
				App.GUIMgr.ShowTextToaster (DI18n.T ("toaster.trasport_received", parameters));
			}
		}
	}

	public void OnRpAllianceInfo (object rp)
	{
		RpAllianceInfo _rp = rp as RpAllianceInfo;
		// The cache is replaced and AllianceInfoReceived is posted only when the reply carries
		// info. A reply without info keeps the previous data and posts nothing.
		if (_rp.allianceInfo != null) {
			_allianceInfo = _rp.allianceInfo;
			App.EventMgr.Post (EventId.AllianceInfoReceived);
		}
	}

	private void OnRqAllianceList (object vo)
	{
		// Forwarded to listeners without caching; subscribers get null if the cast fails.
		RpAllianceList _rp = vo as RpAllianceList;
		App.EventMgr.Post (EventId.AllianceListReceived, _rp);
	}

	private void OnRqApplicationList (object vo)
	{
		// Kept in _applicationList as well as forwarded with the event.
		_applicationList = vo as RpAllianceApplicationList;
		App.EventMgr.Post (EventId.AllianceApplicationstReceived, _applicationList);
	}

	private void OnRqApplyAlliance (object vo)
	{
		RpApplyAlliance _rp = vo as RpApplyAlliance;
		App.EventMgr.Post (EventId.AllianceApplyResult, _rp);
	}

	private void OnRpDiaryList (object vo)
	{
		RpAllianceDiaryList _diaryList = vo as RpAllianceDiaryList;
		if (_diaryList == null) {
			return;
		}
		// The total page count always follows the reply. The current page moves only when entries
		// arrive, so asking for page 4 past the end leaves nowDiaryPage at 3.
		_totalDiaryPage = _diaryList.totalPage;
		if (_diaryList.diaryList.Count > 0) {
			_nowDiaryPage = _diaryList.page;					
		}

		// Entries whose Id is already cached are skipped, so re-requesting a page adds no
		// duplicates. The scan is linear for each incoming entry.
		foreach (var diary in _diaryList.diaryList) {
			var inList = false;
			foreach (var diaryR in diaryDataList) {
				if (diaryR.Id == diary.Id) {
					inList = true;
					break;
				}
			}
			if (inList == false) {
				diaryDataList.Add (diary);
			}
		}
		// Newest first: for CreatedAt 100 and 200 the comparer returns 200 - 100 = 100, so the
		// later entry sorts ahead. The stable sort keeps equal timestamps in arrival order.
		Utils.StableSort<AllianceDiary> (diaryDataList, (data1, data2) => {
			return (int)data2.CreatedAt - (int)data1.CreatedAt;
		});

		App.EventMgr.Post (EventId.AllianceDiaryList);
	}

	private void OnRpRaidCount (object vo)
	{
		// The count event is posted even when the cast fails, with raidCount left unchanged.
		RpAllianceRaidCount list = vo as RpAllianceRaidCount;
		if (list != null) {
			raidCount = list.raidCount;
		}
		App.EventMgr.Post (EventId.AllianceRaidCount);
	}

	private void OnRpRaidList (object vo)
	{

		RpAllianceRaidList list = vo as RpAllianceRaidList;
		if (list != null) {
			// totalCount overwrites the separate raid-count value, and both the list and count
			// events fire. Unlike diary and history, raid entries are merged by id but not
			// re-sorted, so they stay in arrival order.
			raidCount = list.totalCount;
			totalRaidPage = list.totalPage;
			if (list.raidList.Count > 0) {
				nowRaidPage = list.page;					
			}

			foreach (var raid in list.raidList) {
				var inList = false;
				foreach (var raidH in raidDataList) {
					if (raidH.id == raid.id) {
						inList = true;
						break;
					}
				}
				if (inList == false) {
					raidDataList.Add (raid);
				}
			}
			App.EventMgr.Post (EventId.AllianceRaidList);
			App.EventMgr.Post (EventId.AllianceRaidCount);
		}

	}

	private void OnRpRaidHistroy (object vo)
	{
		RpAllianceRaidHistoryList list = vo as RpAllianceRaidHistoryList;
		if (list == null) {
			return;
		}
		// Same paging and merge rules as the diary list: the total always updates, the current
		// page moves only on a non-empty reply, and known ids are skipped.
		totalRaidHistroyPage = list.totalPage;
		if (list.historyList.Count > 0) {
			nowRaidHistroyPage = list.page;					
		}
		foreach (var history in list.historyList) {
			var inList = false;
			foreach (var historyR in raidHistroyDataList) {
				if (historyR.id == history.id) {
					inList = true;
					break;
				}
			}
			if (inList == false) {
				raidHistroyDataList.Add (history);
			}
		}
		// Sorted newest first by createdAt, using the same subtraction comparer as the diary list.
		Utils.StableSort<AllianceRaidHistory> (raidHistroyDataList, (value1, value2) => {
			return (int)value2.createdAt - (int)value1.createdAt;
		});
		App.EventMgr.Post (EventId.AllianceRaidHistroyList);

	}

	private void OnRqAllianceMemberList (object vo)
	{
		RpAllianceMemberList _rp = vo as RpAllianceMemberList;
		App.EventMgr.Post (EventId.AllianceMemberReceived, _rp);
	}

	private void OnRpAllianceValidateFailed (object vo)
	{
		RpAllianceValidateFailed _rp = vo as RpAllianceValidateFailed;
		if (_rp != null) {
			App.EventMgr.Post (EventId.AllianceValidateFailed, _rp);
			createAllianceValidateFlag = true;
		}
	}

	private void OnRpTitleCount (object vo)
	{
		RpAllianceTitleCount list = vo as RpAllianceTitleCount;
		// Only titles present in the reply are overwritten. Titles left out keep their previous
		// counts or the DoInit defaults.
		for (var i = 0; i < list.titleList.Count; i++) {
			AllianceTitleCount player = list.titleList [i];			
			titleCount [player.title] = player.count;		
		}
		App.EventMgr.Post (EventId.AllianceTitleCount);
	}

	private void OnRpAllianceHelp (object vo)
	{
		RpAllianceHelp h = vo as RpAllianceHelp;
		// Stored even when the cast yields null; GetAllianceHelpCount treats a null reply as zero
		// requests.
		_allianceHelp = h;
		App.EventMgr.Post (EventId.AllianceHelpUpdated);
		
	}

	private void OnRpAllianceHelper (object vo)
	{
		RpAllianceHelper h = vo as RpAllianceHelper;
		// A toaster is shown only when helper info and the job are both present. cutDuration is
		// divided by 60 with integer division, so 150 gives 2.
		if (h != null && h.helperInfo != null && h.job != null) {
			System.Collections.Generic.Dictionary<string,object> parameters = new System.Collections.Generic.Dictionary<string, object> ();
			parameters.Add ("player_name", h.helperInfo.playerName);
			parameters.Add ("reduce_time", h.cutDuration / 60);
			var job = new JobVO (h.job);
			parameters.Add ("job_name", job.JobDesc);
			String s = DI18n.T ("toaster.alliance_help", parameters);
			
			App.GUIMgr.ShowTextToaster (s);
		}
		
	}

	void OnRpAllianceMemberShortCut (object vo)
	{
		var rp = vo as RpAllianceMembersShortcut;
		// Replaces the whole list with the reply. RequestMembersShortCutInfo has already cleared
		// it and posted an empty state.
		memberShortCutList = rp.memberList;
		App.EventMgr.Post (EventId.AllianceMemberShortCutChanged);
	}
	#endregion

	#region request handle

	public void QuiteAlliance ()
	{
		// An empty request with no callbacks; the outcome has to come from other responses.
		RqData rqData = RequestVO.CreateEmpty ();
		App.SocketMgr.SendProto (common.RequestId.H_LEAVE_ALLIANCE, rqData.seqNum, rqData, true);
	}

	/// <summary>
	/// An empty searchTag is sent when the caller gives none.
	/// </summary>
	public void GetAllianceList (AllianceListType listType, uint page, string searchTag = "")
	{
		RqAllianceList rqAllianceList = RequestVO.Create<RqAllianceList> ();
		rqAllianceList.type = listType;
		rqAllianceList.page = page;
		rqAllianceList.searchTag = searchTag;
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_LIST, rqAllianceList.rqData.seqNum, rqAllianceList, true);
	}

	public void GetAllianceInfo ()
	{
		RqData rqInfo = RequestVO.CreateEmpty ();
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_INFO, rqInfo.seqNum, rqInfo, true);		
	}

	public void CreateAlliance (string name, string tag, string flag)
	{
		RqCreateAlliance rqCreateAlliance = RequestVO.Create<RqCreateAlliance> ();
		rqCreateAlliance.name = name;
		rqCreateAlliance.tag = tag;
		rqCreateAlliance.flag = flag;
		// Success is announced only when no validation-failure response arrived first. If one did,
		// the callback just clears the flag so the next create attempt starts fresh. This relies
		// on the failure response being handled before the success callback runs.
		App.SocketMgr.SendProto (common.RequestId.H_CREATE_ALLIANCE, rqCreateAlliance.rqData.seqNum, rqCreateAlliance, true, () => {
			// Success callback
			if (!createAllianceValidateFlag) {
				App.EventMgr.Post (EventId.AllianceCreateSuccess);
				App.GUIMgr.ShowTextToaster (DI18n.T ("toaster.create_alliance_successfully"));
			} else {
				createAllianceValidateFlag = false;
			}
			
		}, null);
	}

	public void ApplyAlliance (string allianceId, SocketMgr.SuccessCallback sc=null, SocketMgr.FailCallbak fc=null)
	{
		RqApplyAlliance rqApplyAlliance = RequestVO.Create<RqApplyAlliance> ();
		rqApplyAlliance.id = allianceId;

		App.SocketMgr.SendProto (common.RequestId.H_APPLY_ALLIANCE, rqApplyAlliance.rqData.seqNum, rqApplyAlliance, true, sc, fc);	
	}

	public void GetAllianceDiaryList (int page)
	{
		RqAllianceDiaryList rqAllianceDiaryList = RequestVO.Create<RqAllianceDiaryList> ();
		// The int page is cast to uint, so a negative page becomes a very large value.
		rqAllianceDiaryList.page = (uint)page;
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_DIARY_LIST, rqAllianceDiaryList.rqData.seqNum, rqAllianceDiaryList, true);
	}

	public void GetAllianceApplicationList (uint page)
	{
		RqAllianceApplicationList rqAllianceDApplicationList = RequestVO.Create<RqAllianceApplicationList> ();
		rqAllianceDApplicationList.page = page;
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_APPLICATION_LIST, rqAllianceDApplicationList.rqData.seqNum, rqAllianceDApplicationList, true);			
	}

	/// <summary>
	/// playerIds are copied into the request so that one call accepts or rejects several
	/// applicants.
	/// </summary>
	public void AllianceApplicationManagement (ApplicationManagementType managementType, string[] playerIds, SocketMgr.SuccessCallback sc=null)
	{
		RqAllianceApplicationManagement rqAllianceApplicationManagement = RequestVO.Create<RqAllianceApplicationManagement> ();
		rqAllianceApplicationManagement.type = managementType;
		rqAllianceApplicationManagement.playerIds.AddRange (playerIds);
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_APPLICATION_MANAGEMENT, rqAllianceApplicationManagement.rqData.seqNum, rqAllianceApplicationManagement, true, sc);	
		
	}

	public void GetAllianceMemberList (uint page)
	{
		RqAllianceMemberList rqAllianceMemberList = RequestVO.Create<RqAllianceMemberList> ();
		rqAllianceMemberList.page = page;
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_MEMBER_LIST, rqAllianceMemberList.rqData.seqNum, rqAllianceMemberList, true);
	}

	/// <summary>
	/// title defaults to NONE for management actions that do not involve a rank.
	/// </summary>
	public void AllianceMemberManagement (MemberManagementType managementType, string playerId, AllianceTitle title = AllianceTitle.ALLIANCE_TITLE_NONE, SocketMgr.SuccessCallback sc=null)
	{
		RqAllianceMemberManagement rqAllianceMemberManagement = RequestVO.Create<RqAllianceMemberManagement> ();
		rqAllianceMemberManagement.type = managementType;
		rqAllianceMemberManagement.playerId = playerId;
		rqAllianceMemberManagement.title = title;
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_MEMBER_MANAGEMENT, rqAllianceMemberManagement.rqData.seqNum, rqAllianceMemberManagement, true, sc);
	}

	public void AllianceManagement (AllianceManagementType managementType, AllianceManagementStruct allianceManagement, SocketMgr.SuccessCallback sc=null)
	{
		RqAllianceManagement rqAllianceManagement = RequestVO.Create<RqAllianceManagement> ();
		rqAllianceManagement.type = managementType;
		// Only the field that belongs to the chosen type is copied. Dismiss, cancel-dismiss and
		// types without a case here, such as the upgrade sent by DoUpgrade, send the type alone.
		switch (managementType) {
		case AllianceManagementType.MANAGEMENT_DISMISS:
		case AllianceManagementType.MANAGEMENT_CANCEL_DISMISS:
			break;
		case AllianceManagementType.MANAGEMENT_CHANGE_OPEN_APPLICATION:
			rqAllianceManagement.openApplication = allianceManagement.openApplication;
			break;
		case AllianceManagementType.MANAGEMENT_CHANGE_FLAG:
			rqAllianceManagement.flag = allianceManagement.flag;
			break;
		case AllianceManagementType.MANAGEMENT_CHANGE_DESC:
			rqAllianceManagement.desc = allianceManagement.desc;
			break;
		case AllianceManagementType.MANAGEMENT_CHANGE_ANNOUNCEMENT:
			rqAllianceManagement.announcement = allianceManagement.announcement;
			break;
		case AllianceManagementType.MANAGEMENT_CHANGE_OPEN_ENROLLMENT:
			rqAllianceManagement.openEnrollment = allianceManagement.openEnrollment;
			break;
		case AllianceManagementType.MANAGEMENT_CHANGE_REQUIRED_LEVEL:
			rqAllianceManagement.requiredLevel = allianceManagement.requiredLevel;
			break;
		}
		App.SocketMgr.SendProto (common.RequestId.H_ALLIANCE_MANAGEMENT, rqAllianceManagement.rqData.seqNum, rqAllianceManagement, true, sc);
	}

	/// <summary>
	/// Defaults to the first page. Replies are merged into raidDataList by OnRpRaidList.
	/// </summary>
	public void GetRaidList (uint page = 1)
	{
		var vo = RequestVO.Create<RqAllianceRaidList> ();
		vo.page = page;
		App.SocketMgr.SendProto (common.RequestId.H_GET_ALLIANCE_RAID_LIST, vo.rqData.seqNum, vo, true);
	}

	public void GetRaidHistroy (uint page)
	{
		var vo = RequestVO.Create<RqAllianceRaidHistoryList> ();
		vo.page = page;
		App.SocketMgr.SendProto (common.RequestId.H_GET_ALLIANCE_RAID_HISTORY_LIST, vo.rqData.seqNum, vo, true);
	}

	public void GetAllianceHelp ()
	{
		RqData rqInfo = RequestVO.CreateEmpty ();
		App.SocketMgr.SendProto (common.RequestId.H_GET_ALLIANCE_HELP, rqInfo.seqNum, rqInfo, true);
	}

	public void DoAllianceHelp ()
	{
		RqData rqInfo = RequestVO.CreateEmpty ();
		App.SocketMgr.SendProto (common.RequestId.H_PUT_DO_ALLIANCE_HELP, rqInfo.seqNum, rqInfo, true, () => {
			App.GUIMgr.ShowTextToaster (DI18n.T ("toaster.alliance_help_self"));
		});
	}

	public void RequestTransport (Coord from, Coord to, ulong silver, ulong food, ulong wood, SocketMgr.SuccessCallback sc=null)
	{
		RqTransportMarch rp = RequestVO.Create<RqTransportMarch> ();
		rp.fromX = (uint)from.x;
		rp.fromY = (uint)from.y;

		rp.toX = (uint)to.x;
		rp.toY = (uint)to.y;

		rp.silver = silver;
		rp.food = food;
		rp.wood = wood;
		rp.allianceId = App.ProxyMgr.PlayerProxy.player.allianceId;

		App.SocketMgr.SendProto (common.RequestId.H_PUT_TRANSPORT_MARCH, rp.rqData.seqNum, rp, true, sc);
	}

	public void RequestMembersShortCutInfo ()
	{
		RqAllianceMembersShortcut rp = RequestVO.Create<RqAllianceMembersShortcut> ();

		// The list is cleared and listeners are notified right after sending, so the UI shows an
		// empty list until OnRpAllianceMemberShortCut fills it.
		App.SocketMgr.SendProto (common.RequestId.H_GET_ALLIANCE_MEMBERS_SHORTCUT, rp.rqData.seqNum, rp, true);	
		memberShortCutList.Clear ();
		App.EventMgr.Post (EventId.AllianceMemberShortCutChanged);
	}

	#endregion

	const uint ALLIANCE_GUIDE_LEVEL = 3;

	public void checkAllianceGuideWhenLevelup ()
	{
		// Shows the guide once, at exactly level 3, to a player with no alliance and no sanction,
		// and only while isShouldLevelupCheck is set. Clearing the flag afterwards keeps it from
		// reopening.
		if (!App.ProxyMgr.PlayerProxy.IsInAllianceSanction () && isShouldLevelupCheck == true && App.ProxyMgr.PlayerProxy.player.level == ALLIANCE_GUIDE_LEVEL && String.IsNullOrEmpty (App.ProxyMgr.PlayerProxy.player.allianceId)) {
			
			App.GUIMgr.OpenDialog (GUIDialogId.AllianceGuide);
			isShouldLevelupCheck = false;
		}
	}

	public void checkAllianceGuideWhenLogin ()
	{
		// Uses >= rather than the exact level, so every login at level 3 or above without an
		// alliance shows the guide again.
		if (!App.ProxyMgr.PlayerProxy.IsInAllianceSanction () && App.ProxyMgr.PlayerProxy.player.level >= ALLIANCE_GUIDE_LEVEL && String.IsNullOrEmpty (App.ProxyMgr.PlayerProxy.player.allianceId)) {
			
			App.GUIMgr.OpenDialog (GUIDialogId.AllianceGuide);
		}
	}

	public bool checkAllianceGuideWhenMoveCityFail ()
	{
		// Same conditions as the login check, but it returns whether the dialog was opened so the
		// caller can react to the failed city move.
		if (!App.ProxyMgr.PlayerProxy.IsInAllianceSanction () && App.ProxyMgr.PlayerProxy.player.level >= ALLIANCE_GUIDE_LEVEL && String.IsNullOrEmpty (App.ProxyMgr.PlayerProxy.player.allianceId)) {
			
			App.GUIMgr.OpenDialog (GUIDialogId.AllianceGuide);
			return true;
		}
		return false;
	}

	public bool isPlayerHasPurView (AlliancePurview purview)
	{
		// Checks the permission of the player's current title against the table built in DoInit.
		return hasPurView (App.ProxyMgr.PlayerProxy.player.allianceTitle, purview);
	}

	public static bool isTitleHigher (AllianceTitle title1, AllianceTitle title2)
	{
		// A lower enum value means a higher rank. Passing NONE trips the assertion, since it has
		// no place in that order.
		Utils.Assert (title1 != AllianceTitle.ALLIANCE_TITLE_NONE && title2 != AllianceTitle.ALLIANCE_TITLE_NONE, "Input none title");

		return title1 < title2;
	}

	public bool hasPurView (AllianceTitle title, AlliancePurview purview)
	{
		// A title with no row in the table, such as NONE, has no permission at all.
		if (!mAlliancePurview.ContainsKey (title)) {
			return false;
		}
		return (mAlliancePurview [title] [(int)purview]);
	}

	public bool[] getPurviewTitleData (AlliancePurview purview)
	{
		// The array size comes from the table, which has five rows, ordered leader, vice leader,
		// officer, elite, member for display columns.
		var result = new bool[mAlliancePurview.Count];
		result [0] = hasPurView (AllianceTitle.ALLIANCE_TITLE_LEADER, purview);
		result [1] = hasPurView (AllianceTitle.ALLIANCE_TITLE_VICE_LEADER, purview);
		result [2] = hasPurView (AllianceTitle.ALLIANCE_TITLE_OFFICER, purview);
		result [3] = hasPurView (AllianceTitle.ALLIANCE_TITLE_ELITE, purview);
		result [4] = hasPurView (AllianceTitle.ALLIANCE_TITLE_MEMBER, purview);
		return result;
	}

	public static String getPurviewKey (AlliancePurview purview)
	{
		// The key uses the enum member's name, so renaming a purview member changes the
		// localization key.
		return "alliance.rank_desc." + purview.ToString ();
		
	}

	public static String getTitle (AllianceTitle title)
	{
		// Keys use the title's numeric value, so a title with value 2 reads "alliance.rank_2";
		// getTitleIcon follows the same numbering.
		return DI18n.T ("alliance.rank_" + (int)title);
	}

	public static String getTitleIcon (AllianceTitle title)
	{
		return "rank_icon_" + (int)title;
	}

	public int getTitleLimitCount (AllianceTitle title)
	{
		// Reads the seat limits from the config row for the alliance's current level. Titles
		// outside the five listed cases get a limit of 0.
		alliance currrentLevelAllianceData = alliance.GetInstance ((int)allianceInfo.level);
		int res = 0;
		switch (title) {
		case AllianceTitle.ALLIANCE_TITLE_LEADER:				
			res = currrentLevelAllianceData.rank_1_limit;
			break;
		case AllianceTitle.ALLIANCE_TITLE_VICE_LEADER:				
			res = currrentLevelAllianceData.rank_2_limit;
			break;
		case AllianceTitle.ALLIANCE_TITLE_OFFICER:				
			res = currrentLevelAllianceData.rank_3_limit;
			break;
		case AllianceTitle.ALLIANCE_TITLE_ELITE:				
			res = currrentLevelAllianceData.rank_4_limit;
			break;
		case AllianceTitle.ALLIANCE_TITLE_MEMBER:				
			res = currrentLevelAllianceData.rank_5_limit;
			break;
		}
		return res;
	}

	public bool isHaveEnoughMoneyCreateAlliance ()
	{
		// The required amount is parsed from the parameter table on every call; a value that is
		// not a number throws FormatException.
		return App.ProxyMgr.PlayerProxy.player.gold >= ulong.Parse (parameter.GetInstance ("creat_alliance_need_gold").parameter_value);
	}

	public bool isLevelEnoughToCreateAlliance ()
	{

		int levelLimit = int.Parse (parameter.GetInstance ("creat_alliance_need_level").parameter_value);
		return App.ProxyMgr.PlayerProxy.player.level >= levelLimit;
	}

	public bool HasAlliance ()
	{
		return HasAlliance (App.ProxyMgr.PlayerProxy.player.allianceId);
	}

	public static bool HasAlliance (string allianceId)
	{
		return !String.IsNullOrEmpty (allianceId);
	}

	public bool IsSameAlliance (string allianceId)
	{
		// A player with no alliance never matches, even if the argument is also empty.
		return !String.IsNullOrEmpty (App.ProxyMgr.PlayerProxy.player.allianceId) && 
			App.ProxyMgr.PlayerProxy.player.allianceId == allianceId;
	}

	public static string GetAllianceShowNameText (string name, string tag)
	{
		// An empty name yields an empty string whatever the tag. Otherwise the tag is bracketed in
		// front, so name "Foo" with tag "AB" gives "[AB]Foo".
		if (String.IsNullOrEmpty (name)) {
			return String.Empty;
		}
		return "[" + tag + "]" + name;
	}

	#region donation
	/// <summary>
	/// Pairs a contribution config row with an amount. The amount must be a whole multiple of the
	/// row's contribute_quantity: with a quantity of 100, 300 passes the assertion and 250 fails
	/// it.
	/// </summary>
	public class DonateWhat
	{
		public int donateId;
		public GDSKit.alliance_contribute gds;
		public ulong howmany;

		public DonateWhat (int id, ulong howmany)
		{
			gds = GDSKit.alliance_contribute.GetInstance (id);
			var container = (ulong)gds.contribute_content.contribute_quantity;
			Utils.Assert (0 == howmany % container);
			donateId = id;
			this.howmany = howmany;
		}

	}

	/// <summary>
	/// Amounts are summed per resource type into one request. A contribution type other than the
	/// four handled throws before anything is sent.
	/// </summary>
	public void AllianceDonate (List<DonateWhat> what, SocketMgr.SuccessCallback sc=null, SocketMgr.FailCallbak fc = null)
	{
		Utils.Assert (what.Count > 0);
		var rq = RequestVO.Create<RqDonate> ();
		foreach (var w in what) {
			var donateType = (ItemType)w.gds.contribute_content.contribute_type;
			switch (donateType) {
			case ItemType.ITEM_NORMAL:
				rq.item += w.howmany;
				break;
			case ItemType.ITEM_FOOD:
				rq.food += w.howmany;
				break;
			case ItemType.ITEM_SILVER:
				rq.silver += w.howmany;
				break;
			case ItemType.ITEM_WOOD:
				rq.wood += w.howmany;
				break;
			default:
				throw new NotSupportedException ();
			}
		}
		App.SocketMgr.SendProto (common.RequestId.H_POST_ALLIANCE_DONATE, rq.rqData.seqNum, rq, true, sc, fc);
	}
	/// <summary>
	/// 	Estimates the points a donation gains, capped by what is left of the daily limit
	/// </summary>
	/// <returns>The donate gain.</returns>
	/// <param name="what">What.</param>
	/// <param name="dailyExist">Points already donated today</param>
	public ulong EstimateDonateGain (List<DonateWhat> what, ulong dailyExist)
	{
		// dailyExist must not exceed the limit, since ulong subtraction would wrap around.
		// Example: limit 1000 and 400 already donated leave 600. Donating 300 units of a row with
		// quantity 100 and contribute 50 earns 3 × 50 = 150 points, so the method returns min(600,
		// 150) = 150.
		var remains = DailyDonateLimit () - dailyExist;
		ulong allPoints = 0;
		foreach (var donate in what) {
			allPoints += donate.howmany / (ulong)donate.gds.contribute_content.contribute_quantity * (ulong)donate.gds.contribute;
		}
		return Math.Min (remains, allPoints);
	}

	public ulong DailyDonateLimit ()
	{
		// Without an alliance the limit is 0, so EstimateDonateGain also returns at most 0.
		if(!this.HasAlliance ()) {
			return 0;
		}
		return (ulong)GDSKit.alliance.GetInstance ((int)allianceInfo.level).contribute_limit;
	}

	public void GetDonationPoint (Action<object> onData, SocketMgr.SuccessCallback sc=null, SocketMgr.FailCallbak fc = null)
	{
		// The data callback is queued before sending, so OnRpDonatePoint can hand the reply to it
		// in FIFO order. On failure the oldest queued callback is removed, keeping the queue
		// length equal to the number of requests still waiting.
		pretendHttp [DONATION_POINT].Enqueue (onData);
		Action emptyLog = () => {
			if (pretendHttp [DONATION_POINT].Count > 0) {
				pretendHttp [DONATION_POINT].Dequeue ();
			}
			if (fc != null) {
				fc ();
			}
		};
		RqDonatePoints rq = RequestVO.Create<RqDonatePoints> ();
		// sc is only the socket-level success callback; the reply data goes to onData through the
		// queue.
		App.SocketMgr.SendProto (common.RequestId.H_GET_ALLIANCE_PLAYER_DONATE_POINTS, rq.rqData.seqNum, rq, true, sc, () => {
			emptyLog ();
		});
	}

	public void GetDonationRankList (Action<object> onData, DonateListType tp, SocketMgr.SuccessCallback sc=null, SocketMgr.FailCallbak fc = null)
	{
		// Same queue scheme as GetDonationPoint, using the DONATION_LIST queue.
		pretendHttp [DONATION_LIST].Enqueue (onData);
		SocketMgr.FailCallbak emptyLog = () => {
			if (pretendHttp [DONATION_LIST].Count > 0) {
				pretendHttp [DONATION_LIST].Dequeue ();
			}
			if (fc != null) {
				fc ();
			}
		};

		var rq = RequestVO.Create<RqDonateList> ();
		rq.type = tp;
		App.SocketMgr.SendProto (common.RequestId.H_GET_ALLIANCE_DONATE_LIST, rq.rqData.seqNum, rq, true, sc, emptyLog);
	}



	/// <summary>
	/// A reply with no queued callback is dropped. A queued null callback is dequeued but not
	/// invoked.
	/// </summary>
	private void InvokePretendedHttp (string str, object obj)
	{
		var queue = pretendHttp [str];
		if (queue.Count > 0) {
			var handler = queue.Dequeue ();
			if (handler != null) {
				handler (obj);
			}
		}
	}

	void OnRpDonatePoint (object obj)
	{
		InvokePretendedHttp (DONATION_POINT, obj);
	}

	void OnRpDonateList (object obj)
	{
		InvokePretendedHttp (DONATION_LIST, obj);
	}

	#endregion

	#region upgrade
	public void DoUpgrade (SocketMgr.SuccessCallback sc=null)
	{
		// The management struct is empty because AllianceManagement copies no field for the
		// upgrade type.
		var ams = new AllianceManagementStruct ();
		this.AllianceManagement (AllianceManagementType.MANAGEMENT_UPGRADE, ams, sc);
	}
	///<summary>
	///Check can do upgrade
	///</summary>
	///<return>True if upgradable and doable</return>
	public bool CanDoUpgradeIgnoreCost ()
	{
		// The checks run in order: no alliance, an upgrade already running, max level, then the
		// player's upgrade_alliance permission. The fund cost is left to CanDoUpgrade.
		if (!this.HasAlliance ()) {
			return false;
		}
		if (IsUpgrading ()) {
			return false;
		}
		if (IsAlreadyMaxLevel ()) {
			return false;
		}
		if (!isPlayerHasPurView (AlliancePurview.upgrade_alliance)) {
			return false;
		}
		return true;
	}
	public bool CanDoUpgrade ()
	{
		if (!CanDoUpgradeIgnoreCost ()) {
			return false;
		}
		// GetUpgradeNeedGold returns -1 only for no alliance or max level, and both are ruled out
		// above, so the cast always gets a real cost.
		if (this.allianceInfo.gold < (ulong)GetUpgradeNeedGold ()) {
			return false;
		}
		return true;
	}
	///<summary>
	///Get alliance upgrade cost
	///</summary>
	///<return>From gds if upgradable, -1 if max level or no alliance</return>
	public int GetUpgradeNeedGold ()
	{
		// -1 means no alliance or no higher level. Callers must check for it before comparing
		// against funds.
		if (!this.HasAlliance () || IsAlreadyMaxLevel ()) {
			return -1;
		}
		// The row for the current level holds the fund cost of moving to the next level.
		return alliance.GetInstance ((int)allianceInfo.level).need_fund;
	}

	///<summary>
	///Get alliance upgrade time
	///</summary>
	///<return>Second of needed time to accomplish next level upgrade, -1 if max level or no alliance</return>
	public int GetUpgradeNeedSecond ()
	{
		if (!this.HasAlliance () || IsAlreadyMaxLevel ()) {
			return -1;
		}
		return alliance.GetInstance ((int)allianceInfo.level).need_time;
	}

	/// <summary>
	/// Determines whether this instance is already max level.
	/// </summary>
	/// <returns><c>true</c> if this instance is already max level; otherwise, <c>false</c>.</returns>
	public bool IsAlreadyMaxLevel ()
	{
		// The always-true predicate returns every config row, and the maximum level is recomputed
		// on each call. An empty table gives 0, which makes any level count as max.
		var list = alliance.Find ((obj) => {
			return true;
		});
		var maxLevel = 0;
		foreach (var obj in list) {
			maxLevel = System.Math.Max (maxLevel, obj.alliance_level);
		}
		return this.allianceInfo.level >= (uint)maxLevel;
	}

	public bool IsUpgrading ()
	{
		if (!this.HasAlliance ()) {
			return false;
		}
		// Upgrading while the recorded end time has not passed the server clock; the exact moment
		// of equality still counts as upgrading.
		return allianceInfo.upgradeAt >= App.ProxyMgr.ApplicationProxy.CurrentServerTime;
	}

	private void OnAllianceUpgradeComplete (object param)
	{
		// The push can arrive before the GUI manager exists, in which case the toaster is skipped.
		if (null == App.GUIMgr) {
			return;
		}
		App.GUIMgr.ShowTextToaster (DI18n.T ("toaster.alliance_upgrade"));
	}

	#endregion

	/// <summary>
	/// Starts as an empty object rather than null, so level and gold read defaults before the first
	/// info reply.
	/// </summary>
	AllianceInfo _allianceInfo = new AllianceInfo ();
	uint _totalDiaryPage = 0;
	uint _nowDiaryPage = 0;
	/// <summary>
	/// Accumulates entries across every diary page received; none of the shown code removes
	/// entries.
	/// </summary>
	public List<AllianceDiary> diaryDataList = new List<AllianceDiary> ();
	RpAllianceApplicationList _applicationList;

	public List<AllianceRaid> raidDataList = new List<AllianceRaid> ();

	/// <summary>
	/// Seeded in DoInit and updated per title by OnRpTitleCount.
	/// </summary>
	public Dictionary<AllianceTitle,uint> titleCount = new Dictionary<AllianceTitle, uint>();
	public List<AllianceRaidHistory> raidHistroyDataList = new List<AllianceRaidHistory> ();
	RpAllianceHelp _allianceHelp = null;

	/// <summary>
	/// Static, so every instance shares one table, and each DoInit call rebuilds it.
	/// </summary>
	private static Dictionary<AllianceTitle,bool[]> mAlliancePurview;

	public List<AllianceMemberShortcut> memberShortCutList = new List<AllianceMemberShortcut> ();


	/// <summary>
	///  level >=3 will level up to check is not in alliance
	/// </summary>
	public bool isShouldLevelupCheck = false;

	/// <summary>
	/// Only these two keys exist. Looking up any other string in the donation helpers would throw
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, Queue<Action<object>>> pretendHttp = new Dictionary<string, Queue<Action<object>>> {
		{ DONATION_POINT, new Queue<Action<object>>()},
		{ DONATION_LIST, new Queue<Action<object>>() }
	};
}
