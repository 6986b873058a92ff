/*
 * Shows the player's alliance: its name, announcements, stats, banner, upgrade state and diary.
 * OnShow blanks the fields and requests fresh alliance info and diary page 1, and the replies
 * redraw the view through events. Announcement inputs and the flag button appear only with the
 * matching permission. Editing the flag loads a banner subview, which the confirm event saves to
 * the server. A heartbeat keeps the upgrade countdown current while the page is visible. The
 * optional hdlRefreshUnReadCount callback is told about register, show and hide with a different
 * type code for each.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AllianceInfoMediator : ShowHideMediator<AllianceInfoView> {
	//This show the page for me to check inside message
	//refrence from officeMediator
	public System.Action<GUIViewId, int> hdlRefreshUnReadCount;

	/// <summary>
	/// Created when the flag page first opens and set back to null when it closes, so each opening
	/// reloads the subview with the current alliance flag.
	/// </summary>
	private AllianceBannerMediator _bannerMediator;
	/// <summary>
	/// Starts true and is kept by OnShow/OnHide. onHeartBeat reads it to skip refreshing while the
	/// page is hidden.
	/// </summary>
	private bool isHide = true;
    public AllianceInfoMediator() {

    }

    public override void OnRegister() {
        base.OnRegister();

		// Fires at registration only if the handler was assigned before OnRegister ran.
		if (hdlRefreshUnReadCount != null) {
			hdlRefreshUnReadCount(View.viewId, (int)ForceRefreshUnReadCountType.AllianceInfoMessage);
		}

        AddListener(EventId.AllianceInfoReceived, new EventKit.EventHandler(onAllianceInfoReceived));
		AddListener(EventId.AllianceDiaryList, new EventKit.EventHandler(onAllianceDiaryInfoReceived));

        AddListener(EventId.AllianceChangeFlagCancel, new EventKit.EventHandler(onCancelModifyFlag));
        AddListener(EventId.AllianceChangeFlagConfirm, new EventKit.EventHandler(onSaveModifyFlag));

		AddListener(EventId.HeartBeat, new EventKit.EventHandler(onHeartBeat));

        UIEventListener.Get(View.inpAnnouncementOut.gameObject).onClick += onEditAnnourcementOutClick;
        UIEventListener.Get(View.inpAnnouncementInner.gameObject).onClick += onEditAnnourcementInnerClick;

        UIEventListener.Get(View.btnModifyFlag.gameObject).onClick += onClickModifyFlag;

        EventDelegate.Add(View.inpAnnouncementOut.onDeSelected, onEditDescCanceled);
        EventDelegate.Add(View.inpAnnouncementInner.onDeSelected, onEditAnnouncementCanceled);

        // Banner and report list are set up once at registration, not on every show.
        View.initBanner();
		View.initReportlist ();
    }

    public override void OnHide () {
        base.OnHide ();
		isHide = true;
		if (hdlRefreshUnReadCount != null) {
			hdlRefreshUnReadCount(View.viewId, (int)ForceRefreshUnReadCountType.AllianceBriefInfo);
		}
    }

    public override void OnShow() {
        base.OnShow ();
		isHide = false;
		refreshUpgradeStatus();
		if (hdlRefreshUnReadCount != null) {
			hdlRefreshUnReadCount(View.viewId, (int)ForceRefreshUnReadCountType.AllianceDetailInfo);
		}
		// The proxy's diary list is emptied before page 1 is requested, so updateDiary cannot draw
		// entries left from an earlier showing.
		App.ProxyMgr.AllianceProxy.diaryDataList.Clear ();
		// Blanks every field until the info reply triggers updateViewInfo.
		InitViewInfo ();
		App.ProxyMgr.AllianceProxy.GetAllianceInfo ();
		App.ProxyMgr.AllianceProxy.GetAllianceDiaryList (1);

    }

    void onEditDescCanceled()
    {
        // updateViewInfo writes the stored desc back into the input, so text typed but not saved
        // is discarded when the field loses focus.
        App.ProxyMgr.AllianceProxy.cancelInputFlag = true;
        View.sprAnnouncementOutBackground.gameObject.SetActive(false);
        updateViewInfo();
    }

    void onEditAnnouncementCanceled()
    {
        App.ProxyMgr.AllianceProxy.cancelInputFlag = true;
        View.sprAnnouncementInnerBackground.gameObject.SetActive(false);
        updateViewInfo();
    }

    void onAllianceInfoReceived(object obj) {
        updateViewInfo();
        //BUG #40272 : alliance name on precious map does not update when player changes alliance name
        //iPhone 4/iOS7:alliance name on last page doesn't update when player changes alliance
        if (App.SceneMgr.IsInMapScene) {
            MapView.Current.OnMapDataUpdateEvent(App.ProxyMgr.CityProxy.city.Coord());
        }
    }

	void onAllianceDiaryInfoReceived(object obj) {
		updateDiary ();
	}

    void onEditAnnourcementOutClick(GameObject go) {
        // The edit background follows the input's selection state at click time.
        View.sprAnnouncementOutBackground.gameObject.SetActive(View.inpAnnouncementOut.isSelected);
    }

    void onEditAnnourcementInnerClick(GameObject go) {
        View.sprAnnouncementInnerBackground.gameObject.SetActive(View.inpAnnouncementInner.isSelected);
    }

    void onClickModifyFlag(GameObject go) {
        showFlagPage (true);
    }

    void onCancelModifyFlag(object obj) {
        //bug #21091 server not ready , cannot save data
        if (string.IsNullOrEmpty(App.ProxyMgr.PlayerProxy.player.allianceId)) {
            return;
        }
        showFlagPage(false);
    }

    void onSaveModifyFlag(object obj) {
        //bug #21091 server not ready , cannot save data
        if (string.IsNullOrEmpty(App.ProxyMgr.PlayerProxy.player.allianceId)) {
            return;
        }
        // Nothing is sent unless the banner subview has loaded. The page closes only inside the
        // callback given to AllianceManagement, so it stays open until that call answers.
        if (_bannerMediator) {
            var statruct = new AllianceManagementStruct();
            statruct.flag = _bannerMediator.View.banner.GetFlagStr();
            App.ProxyMgr.AllianceProxy.AllianceManagement(
                proto_structs.AllianceManagementType.MANAGEMENT_CHANGE_FLAG,
                statruct,
                () => {
                    showFlagPage(false);
                });
        }
    }

	void onHeartBeat (object obj) {
		// The heartbeat is ignored while hidden; while visible it keeps the upgrade countdown
		// ticking.
		if (!isHide) {
			refreshUpgradeStatus ();
		}
	}

    void showFlagPage(bool flag) {
        // Opening with no subview loads it with the alliance's current flag and mode "info", then
        // activates it in the callback. Closing removes the subview and drops the reference. The
        // info root is toggled opposite to the flag page in both cases.
        if (flag && (_bannerMediator == null)) {
            var alInfo = App.ProxyMgr.AllianceProxy.allianceInfo;
            App.GUIMgr.AddSubview(View, gameObject, GUIViewId.AllianceBannerView,
                Vector3.zero, (GUIView view) => {
                    _bannerMediator = view.gameObject.GetComponent<AllianceBannerMediator>();
                    view.gameObject.SetActive (flag);

                }, new object[] {alInfo.flag, "info"});
        } else if (!flag && (_bannerMediator != null)) {
            App.GUIMgr.RmvSubview(View, GUIViewId.AllianceBannerView);
            _bannerMediator = null;
        }
        View.infoViewRoot.gameObject.SetActive (!flag);
    }

    void InitViewInfo() {
		View.lblName.text = string.Empty;
		View.lblAnnouncementOut.text = string.Empty;
		View.lblAnnouncementInner.text = string.Empty;
		View.lblLevel.text = string.Empty;
		View.lblMemebers.text = string.Empty;
		View.lblGold.text = string.Empty;
		View.lblPower.text = string.Empty;
		View.lblCaptured.text = string.Empty;

		// Editable inputs, the flag button and the read-only labels all stay hidden until
		// updateViewInfo picks which to show by permission.
		View.inpAnnouncementOut.gameObject.SetActive(false);
		View.inpAnnouncementInner.gameObject.SetActive(false);
		View.btnModifyFlag.gameObject.SetActive(false);

		View.inpAnnouncementOut.value = string.Empty;
		View.inpAnnouncementInner.value = string.Empty;

		View.lblAnnouncementOut.gameObject.SetActive(false);
		View.lblAnnouncementInner.gameObject.SetActive(false);
	}

    void updateViewInfo() {
        View.lblAnnounceTitle.text = DI18n.T("alliance.inside_announcement");
        View.lblStatsTitle.text = DI18n.T("alliance.stats");
        View.lblReportTitle.text = DI18n.T("alliance.event");
        View.lblLevelTitle.text = DI18n.T("alliance.level");
        View.lblMembersTitle.text = DI18n.T("alliance.member");
        View.lblGoldTitle.text = DI18n.T("alliance.fund");
        View.lblPowerTitle.text = DI18n.T("alliance.power");
        View.lblCapturedTitle.text = DI18n.T("alliance.flag_count");
        var alInfo =App.ProxyMgr.AllianceProxy.allianceInfo;
		// Per-level config row; only its quantity_limit, the member cap, is used below.
		var allianceConfig = GDSKit.alliance.GetInstance ((int)alInfo.level);
		// Tag in brackets, two spaces, then the name: tag "ABC" and name "Foo" give "[ABC]  Foo".
		View.lblName.text = "[" + alInfo.tag + "]" + "  " + alInfo.name;
		View.lblAnnouncementOut.text = alInfo.desc;		
		View.lblAnnouncementInner.text = alInfo.announcement;
		View.inpAnnouncementInner.defaultText = DI18n.T("alliance.initial_inside_announcement");
		View.inpAnnouncementOut.defaultText = DI18n.T("alliance.initial_outside_announcement");
		View.lblLevel.text = alInfo.level.ToString();
		string memberString = string.Empty;
		View.lblMemebers.color = Color.white;
		// Below the cap the count and "/cap" get separate colors; at or above it the whole text is
		// orange. For example, 12 of 30 gives "[c4b596]12[-][f0c067]/30[-]", while 30 of 30 gives
		// "[fa7800]30/30[-]".
		if ((long)alInfo.memberCount < allianceConfig.quantity_limit) {
			string memberCountString = "[c4b596]" + alInfo.memberCount.ToString() + "[-]";
			string maxMembersString = "[f0c067]" + "/" + allianceConfig.quantity_limit.ToString() + "[-]";
			memberString = string.Format("{0}{1}", memberCountString, maxMembersString);
		} else {
			string memberCountString = string.Format ("{0}/{1}", alInfo.memberCount, allianceConfig.quantity_limit);
			memberCountString = "[fa7800]" + memberCountString + "[-]";
			memberString = memberCountString;
		}

        View.lblMemebers.text = memberString;
        View.lblGold.text = alInfo.gold.ToString();
        View.lblPower.text = alInfo.power.ToString();
		View.lblCaptured.text = alInfo.placedFlag.ToString ();

		View.SetBanner (alInfo.flag);

        View.sprAnnouncementOutBackground.gameObject.SetActive(View.inpAnnouncementOut.isSelected);
		// Each announcement shows as an editable input with permission or as a plain label without
		// it, never both; see the matching lines below.
		View.inpAnnouncementOut.gameObject.SetActive(App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.edit_outside_announcement));
        View.sprAnnouncementInnerBackground.gameObject.SetActive(View.inpAnnouncementInner.isSelected);
        View.inpAnnouncementInner.gameObject.SetActive(App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.edit_inside_announcement));
        View.btnModifyFlag.gameObject.SetActive(App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.change_flag));
		View.inpAnnouncementOut.value = alInfo.desc;
		View.inpAnnouncementInner.value = alInfo.announcement;

		View.lblAnnouncementOut.gameObject.SetActive(!App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.edit_outside_announcement));
		View.lblAnnouncementInner.gameObject.SetActive(!App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.edit_inside_announcement));

		// Runs last so the level label it may hide or rewrite is not overwritten by the plain
		// level set above.
		refreshUpgradeStatus();
    }

	void updateDiary () {
		View.SetReportsData (App.ProxyMgr.AllianceProxy.diaryDataList);
	}

	void refreshUpgradeStatus () {
		var proxy = App.ProxyMgr.AllianceProxy;
		// Returns without changes until the first alliance info reply has filled allianceInfo.
		if (proxy.allianceInfo == null) {
			return;
		}
		if (proxy.IsUpgrading()) {
			// While upgrading, the level and upgrade button are hidden, and the target level
			// (current + 1) and a countdown are shown instead.
			Utils.SetActiveBatch (false, View.btnUpgrade.gameObject
			          , View.lblLevel.gameObject, View.lblLevelTitle.gameObject);
			Utils.SetActiveBatch (true, View.lblUpgradingTitle.gameObject
			          , View.lblUpgradingTime.gameObject);
			View.lblUpgradingTitle.text = DI18n.T("dialog.alliance_upgrade.ing",
				new Dictionary<string, object> {
				{ "alliance_level", "[F0C067]" + (proxy.allianceInfo.level+1) + "[-]" }});
			var serverTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
			// Seconds left = upgradeAt minus server time; for example, 1000 − 940 gives 60, which
			// is formatted and stripped of trailing spaces.
			View.lblUpgradingTime.text = TimeFormatter.FormatH2M2S2Trim ((int)(proxy.allianceInfo.upgradeAt - serverTime), 2).TrimEnd(new char[]{' '});
		} else {
			Utils.SetActiveBatch (true, View.lblLevel.gameObject, View.lblLevelTitle.gameObject);
			Utils.SetActiveBatch (false, View.lblUpgradingTitle.gameObject
			          , View.lblUpgradingTime.gameObject);
			View.lblLevel.text = proxy.allianceInfo.level.ToString();
			View.lblLevelTitle.text = DI18n.T ("alliance.level");
			// The button shows whenever CanDoUpgradeIgnoreCost allows it, without regard to cost.
			Utils.SetActive (View.btnUpgrade.gameObject, proxy.CanDoUpgradeIgnoreCost ());
		}
	}
}
