/*
 * Runs the create-alliance form. OnRegister hooks server events, button clicks and name-input
 * submit, and OnOpen resets the form, picks a random starting flag and loads the banner editor as
 * a hidden subview. The Create click checks sanction, name length, tag length and gold in that
 * order, stopping at the first failure and showing its tip through updateValidCheckTips. Only then
 * does it ask AllianceProxy to create. Server-side duplicate errors come back through
 * onValidateFailed and go through the same tip routine. The flag button swaps the form root for
 * the banner subview, and the confirm and cancel events swap it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceCreateMediator : ShowHideMediator<AllianceCreateView> {

	/// <summary>
	/// Set by the AddSubview callback in OnOpen; stays null until the banner subview has loaded,
	/// which is why showFlagPage checks it.
	/// </summary>
	private AllianceBannerMediator _allianceBannerMediator;

	/// <summary>
	/// Name must have at least this many characters: "AB" is rejected and "ABC" passes.
	/// </summary>
	private const int MIN_NAME_LENGTH = 3;
	
	/// <summary>
	/// The tag length must equal this exactly, because the check uses !=. Both "AB" and "ABCD" are
	/// rejected with the same "too short" tip.
	/// </summary>
	private const int TAG_LENGTH_LIMIT = 3;

	/// <summary>
	/// Random flag made in OnOpen; it sets the form's flag and is also the banner subview's
	/// starting flag, so both begin in step.
	/// </summary>
	private string initRandomString = string.Empty;
	/// <summary>
	/// Captured here, before OnOpen can recolor the label orange, so OnShow can restore the
	/// original color once gold is enough.
	/// </summary>
	private Color _needMoneyDefaultColor;
	public AllianceCreateMediator() {

	}

	public override void OnRegister() {
		base.OnRegister();
		_needMoneyDefaultColor = View.lblNeedMoney.color;
		AddListener(EventId.AllianceCreateSuccess, new EventKit.EventHandler(onCreateSuccess));
		AddListener(EventId.AllianceValidateFailed, new EventKit.EventHandler(onValidateFailed));
		AddListener(EventId.AllianceChangeFlagConfirm, new EventKit.EventHandler(onChangeFlagConfirm));
		AddListener(EventId.AllianceChangeFlagCancel, new EventKit.EventHandler(onChangeFlagCancel));

		UIEventListener.Get(View.btnCreate.gameObject).onClick += onClickCreate;
		UIEventListener.Get(View.btnChangeFlag.gameObject).onClick += onClickModifyFlag;
		EventDelegate.Add(View.inpName.onSubmit, OnInputNameChange);
	}

	public void OnInputNameChange() {
		// Runs when the name input is submitted and replaces the typed text with
		// Utils.FormatInputFinalString's result.
		View.inpName.value = Utils.FormatInputFinalString(View.inpName.value);
	}

	public override void OnOpen (object param) {
		// init view
		View.initBanner();
		View.lblNameDesc.text = DI18n.T("alliance.desc_to_input_alliance_name");
		View.lblTagDesc.text = DI18n.T("alliance.desc_to_input_alliance_abb");
		View.lblCreateButton.text = DI18n.T("button.create_alliance");
		View.inpName.defaultText = DI18n.T("alliance.guide_to_input_alliance_name");
		View.inpTag.defaultText = DI18n.T("alliance.guide_to_input_alliance_abb");
		View.lblChangeFlag.text = DI18n.T("button.edit_alliance_flag");

		View.inpName.activeTextColor = new Color(1f, 248f/255f, 202f/255f);
		View.inpTag.activeTextColor = new Color(1f, 248f/255f, 202f/255f);
		View.inpName.caretColor = new Color(1f, 248f/255f, 202f/255f);
		View.inpTag.caretColor = new Color(1f, 248f/255f, 202f/255f);

		// Every validation icon and tip starts hidden, so a reopened form shows none from the
		// previous attempt.
		View.sprValidName.gameObject.SetActive(false);
		View.sprValidTag.gameObject.SetActive(false);
		View.sprInvalidName.gameObject.SetActive(false);
		View.sprInvalidTag.gameObject.SetActive(false);
		View.lblValidNameTips.gameObject.SetActive(false);
		View.lblValidTagTips.gameObject.SetActive(false);

		View.sprValidFlag.gameObject.SetActive(false);
		View.lblValidFlagTips.gameObject.SetActive(false);

		initRandomString = View.objFlag.GetRandomizedFlagStr();
		View.objFlag.SetFlagStr(initRandomString);

		// The banner editor is created now but deactivated in its callback, and it stays hidden
		// until onClickModifyFlag shows it. Its parameters are the starting flag string and the
		// mode string "create".
		App.GUIMgr.AddSubview(View, gameObject, GUIViewId.AllianceBannerView, Vector3.zero,
			(GUIView view) => {
				_allianceBannerMediator = view.gameObject.GetComponent<AllianceBannerMediator>();
				view.gameObject.SetActive (false);
			}, new object[]{initRandomString, "create"});

		// The level warning is visible only when the player's level is too low. Its text is filled
		// either way, with the required level read from config.
		View.lblCreateLevelLimit.gameObject.SetActive(!App.ProxyMgr.AllianceProxy.isLevelEnoughToCreateAlliance());
		View.lblCreateLevelLimit.text = DI18n.T(
			"dialog.create_alliance.need_player_level",
			new Dictionary<string, object>{
			{"player_level", GDSKit.parameter.GetInstance("creat_alliance_need_level").parameter_value}
		});

		// The cost is shown as the raw config string. If gold is short, Create is disabled and the
		// cost turns orange (250,120,0, the same hue as the FA7800 tip prefix).
		View.lblNeedMoney.text = GDSKit.parameter.GetInstance("creat_alliance_need_gold").parameter_value;
		if (!App.ProxyMgr.AllianceProxy.isHaveEnoughMoneyCreateAlliance()) {
			View.btnCreate.isEnabled = false;
			View.lblNeedMoney.color = new Color(250f / 255f, 120f / 255f, 0f / 255f);
		}
		if (!App.ProxyMgr.AllianceProxy.isLevelEnoughToCreateAlliance()) {
				View.btnCreate.isEnabled = false;
		}
	}

	// The form stays loaded behind the other tabs; gold or level may have come since it was built.
	public override void OnShow() {
		base.OnShow();
		// Handles only the case where gold is now enough: the color is restored and the button
		// follows the level check. If gold is still short, the disabled state and orange color are
		// left as they were.
		if (App.ProxyMgr.AllianceProxy.isHaveEnoughMoneyCreateAlliance()) {
			View.lblNeedMoney.color = _needMoneyDefaultColor;
			View.btnCreate.isEnabled = App.ProxyMgr.AllianceProxy.isLevelEnoughToCreateAlliance();
		}
	}
	
	/// <summary>
	/// Each array has three slots: 0 is name, 1 is tag, 2 is flag. A false showFlag hides that
	/// row's icons and tip. For name and tag, a shown row displays either the valid or the invalid
	/// icon plus the tip. For the flag, the icon and tip appear only when the entry is invalid.
	/// </summary>
	private void updateValidCheckTips (bool[] showFlag, bool []valid, string []strTips)
	{
		Utils.Assert (showFlag.Length == 3 && valid.Length == 3 && strTips.Length == 3, string.Empty);
		if (showFlag [0]) {
			View.sprValidName.gameObject.SetActive (valid [0]);
			View.sprInvalidName.gameObject.SetActive (!valid [0]);
			View.lblValidNameTips.gameObject.SetActive (true);
			View.lblValidNameTips.text = strTips [0];
		} else {
			View.sprValidName.gameObject.SetActive (false);
			View.sprInvalidName.gameObject.SetActive (false);
			View.lblValidNameTips.gameObject.SetActive (false);
		}
		
		if (showFlag [1]) {
			View.sprValidTag.gameObject.SetActive (valid [1]);
			View.sprInvalidTag.gameObject.SetActive (!valid [1]);
			View.lblValidTagTips.gameObject.SetActive (true);
			View.lblValidTagTips.text = strTips [1];
		} else {
			View.sprValidTag.gameObject.SetActive (false);
			View.sprInvalidTag.gameObject.SetActive (false);
			View.lblValidTagTips.gameObject.SetActive (false);
		}

		if (showFlag [2]) {
			View.sprValidFlag.gameObject.SetActive (!valid [2]);
			View.lblValidFlagTips.gameObject.SetActive (!valid [2]);
			View.lblValidFlagTips.text = strTips [2];
		} else {
			View.sprValidFlag.gameObject.SetActive (false);
			View.lblValidFlagTips.gameObject.SetActive (false);
		}
	}

	void onCreateSuccess (object obj) {
	}

	void onClickCreate (GameObject go) {

		// Sanctioned players get a dialog instead, and no field is checked.
		if (App.ProxyMgr.PlayerProxy.IsInAllianceSanction()) {
			App.GUIMgr.OpenDialog(GUIDialogId.AllianceSanction);
			return;
		}

		// Only the name row is shown, so an old tag or flag tip from an earlier try is hidden.
		// "[FA7800]" is an NGUI color tag that colors the message orange.
		if (string.IsNullOrEmpty(View.inpName.value) || View.inpName.value.Length < MIN_NAME_LENGTH) {
			bool[] showFlag = { true, false, false};
			bool[] valid = { false, false, false };
			string[] strTips = { string.Format("[FA7800]{0}",DI18n.T("alliance.error.alliance_name_length_too_short")), string.Empty, string.Empty };
			updateValidCheckTips (showFlag, valid, strTips);
			return;
		}

		// This point is reached only when the name passed, so the name row is hidden and only the
		// tag tip shows.
		if (View.inpTag.value.Length != TAG_LENGTH_LIMIT) {
			bool[] showFlag = { false, true, false };
			bool[] valid = { false, false, false };
			string[] strTips = { string.Empty, string.Format("[FA7800]{0}",DI18n.T("alliance.error.alliance_abb_length_too_short")), string.Empty };
			updateValidCheckTips (showFlag, valid, strTips);
			return;
		}

		// Gold is checked again at click time. On failure it redoes what OnOpen does when money is
		// short, with no tip.
		if (!App.ProxyMgr.AllianceProxy.isHaveEnoughMoneyCreateAlliance()) {
			View.btnCreate.isEnabled = false;
			View.lblNeedMoney.color = new Color(250f / 255f, 120f / 255f, 0f / 255f);
			return;
		}
				
		// The flag sent is whatever objFlag holds: the random initial flag, or the one copied back
		// from the banner editor on confirm.
		App.ProxyMgr.AllianceProxy.CreateAlliance(View.inpName.value, View.inpTag.value, View.objFlag.GetFlagStr());
	}

	void onClickModifyFlag (GameObject go) {
		showFlagPage(true);
	}

	/// <summary>
	/// Toggles between the banner editor and the form root; the form is hidden while the editor is
	/// shown.
	/// </summary>
	void showFlagPage (bool flag) {
		if (_allianceBannerMediator != null) {
			_allianceBannerMediator.gameObject.SetActive (flag);
		}
		View.createRoot.gameObject.SetActive (!flag);
	}

	void onChangeFlagConfirm (object obj) {
		// AllianceInfoMediator acts on these same flag events only when the player has an
		// alliance. Here they are taken only when the player has none, so the two screens do not
		// both respond.
		if (!string.IsNullOrEmpty (App.ProxyMgr.PlayerProxy.player.allianceId)) {
			return;
		}
		showFlagPage (false);
		// Copies the edited flag back onto the form's preview, which onClickCreate later sends.
		View.objFlag.SetFlagStr (_allianceBannerMediator.View.banner.GetFlagStr());
	}
	
	void onChangeFlagCancel (object obj) {
		if (!string.IsNullOrEmpty (App.ProxyMgr.PlayerProxy.player.allianceId)) {
			return;
		}
		showFlagPage (false);
	}

	void onValidateFailed (object obj) {
		// Anything other than this reply type is ignored. Rows start hidden and each known error
		// type turns on its own row. Other error types are skipped. If a type repeats, its last
		// message wins.
		var protoParam = obj as proto_structs.RpAllianceValidateFailed;
		if (protoParam != null) {
			bool[] showFlag = { false, false, false };
			bool[] valid = { false, false, false };
			string[] strTips = { string.Empty, string.Empty, string.Empty };
			foreach (var validField in protoParam.errorList) {
				if (validField.type == proto_structs.AllianceValidateType.VALIDATE_ALLIANCE_NAME_DUPLICATED) {
					showFlag[0] = true;
					valid[0] = false;
					strTips[0] = string.Format("[FA7800]{0}",validField.message);
				} else if (validField.type == proto_structs.AllianceValidateType.VALIDATE_ALLIANCE_TAG_DUPLICATED) {
					showFlag[1] = true;
					valid[1] = false;
					strTips[1] = string.Format("[FA7800]{0}",validField.message);
				} else if (validField.type == proto_structs.AllianceValidateType.VALIDATE_ALLIANCE_FLAG_DUPLICATED) {
					showFlag[2] = true;
					valid[2] = false;
					strTips[2] = string.Format("[FA7800]{0}",validField.message);
				}
			}
			updateValidCheckTips (showFlag, valid, strTips);

		}
	}

}
