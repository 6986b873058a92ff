/*
 * Fills the player panel of a spy or alarm view: the type title and sprite, name, level, icon,
 * camp icon, power, wall level and alliance. Each SetData overload covers one source: a report on
 * who spied, a spy report for a defender or reinforcement, or an incoming march. Each overload
 * stores the player id it shows in mPlayerId. OnPlayerIconClicked reports it through
 * hdlOnPlayerIconClicked. When no alliance is shown, the alliance labels are shrunk to zero height
 * and the layout is forced to update.
 */
using proto_structs;
using System;
using UnityEngine;

public class SpyPlayerInfo : MonoBehaviour
{
	public GameObject allianceFlagAnchor;

	public UISprite sprType;

	public LoadTexture texIcon;
	public UILabel lblType;
	public UILabel lblPlayerLv;
	public UILabel lblPlayerName;

	public UILabel lblAllianceNick;
	public UILabel lblAllianceName;
	public UILabel lblFixPower;
	public UILabel lblPower;
	public UILabel lblWallLevel;

	public GameObject allianceInfo;
	public Color propNameColor;
	public Color propValueColor;

	public GameObject allianceFlagTemplate;

	public GameObject playerIco;
	public GameObject unknownPlayerIco;

	public UISprite sprCamp;

	public Action<string> hdlOnPlayerIconClicked;

	/// <summary>
	/// An empty id makes OnPlayerIconClicked do nothing.
	/// </summary>
	private string mPlayerId = string.Empty;

	/// <summary>
	/// Maps each spy type to a localization key for the panel title.
	/// </summary>
	private string GetPlayerTypeTitle(MarchProxy.SpyType spyType)
	{
		string name = null;
		switch (spyType)
		{
		case MarchProxy.SpyType.Attacker:
			name = "warning.detail.attacker";
			break;
		case MarchProxy.SpyType.Defender:
			name = "report.spy.defend_squad";
			break;
		case MarchProxy.SpyType.Coattack:
			name = "warning.detail.gather_squad";
			break;
		case MarchProxy.SpyType.Reinforce:
			name = "dialog.report.reinforce_player";
			break;
		default:
			name = string.Empty;
			break;
		}
		return DI18n.T(name);
	}

	/// <summary>
	/// lblFixPower is optional on the prefab and is only set when assigned.
	/// </summary>
	public void Init()
	{
		if (lblFixPower != null)
		{
			lblFixPower.text = DI18n.T("common.team_power");
			lblFixPower.GetComponent<GUIAnchor>().ForceUpdateLayouts(true);
		}
	}

	public void SetData(proto_structs.SpyedReportContent content)
	{
		lblType.text = DI18n.T("report.spy.spier");
		mPlayerId = content.spy_player_info.playerId;
		texIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Middle, content.spy_player_info.playerIcon);
		lblPlayerName.text = content.spy_player_info.playerName;
		lblPlayerLv.text = content.spy_player_info.playerLevel.ToString();
		SetCampIcon (content.spy_player_info.camp);

		// The alliance block is shown only when the spier has an alliance name.
		if (!string.IsNullOrEmpty(content.spy_player_info.allianceName))
		{
			lblAllianceName.text = content.spy_player_info.allianceName;
			lblAllianceNick.text = content.spy_player_info.allianceTag;
			AddAllianceFlag(content.spy_player_info.allianceFlag);
			allianceInfo.SetActive(true);
		}
		else
		{
			allianceInfo.SetActive(false);
		}
	}

	/// <summary>
	/// The camp icon is shown only when one exists for the camp and that camp differs from the
	/// local player's camp.
	/// </summary>
	private void SetCampIcon(proto_structs.CampType camp)
	{
		string ico = PlayerInfoProxy.GetCampSmallIcon (camp);
		if (ico != string.Empty) {
			if(App.ProxyMgr.PlayerProxy.player.campType != camp)
			{
				sprCamp.gameObject.SetActive(true);
				sprCamp.spriteName = ico;
			}else
			{
				sprCamp.gameObject.SetActive(false);
			}
		} else {
			sprCamp.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// index is only read for Reinforce and picks the entry in reinforceTeams.
	/// </summary>
	public void SetData(MarchProxy.SpyType spyType, proto_structs.SpyReportContent content, MarchProxy.SpyLevelInfo spyInfo, int index = 0)
	{
		// These color prefixes are placed in front of the title and the value of the wall-level
		// text.
		string titleColor = Utils.ToHtmlColor (propNameColor);
		string valueColor = Utils.ToHtmlColor (propValueColor);

		lblType.text = GetPlayerTypeTitle(spyType);

		// player info
		proto_structs.RpPlayerInfo playerInfo = null;
		if (spyType == MarchProxy.SpyType.Defender)
		{
			sprType.spriteName = "spy_defender";
			playerInfo = content.player_info;
		}
		else if (spyType == MarchProxy.SpyType.Reinforce)
		{
			sprType.spriteName = "spy_reinforce";
			playerInfo = content.reinforceTeams[index].player_info;
		}
		// With no player info, the name shows "?????" and mPlayerId, icon and level keep whatever
		// a previous call set.
		if (playerInfo != null)
		{
			mPlayerId = playerInfo.playerId;
			lblPlayerName.text = playerInfo.playerName;
			texIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Middle, playerInfo.playerIcon);
			lblPlayerLv.text = playerInfo.playerLevel.ToString();
		}
		else
		{
			lblPlayerName.text = "?????";
		}

		if (playerInfo != null)
		{
			SetCampIcon( playerInfo.camp );
		}

		// detail info
		if (spyType == MarchProxy.SpyType.Defender)
		{
			lblPower.text = spyInfo.showPower ? UILabel.FormateNumberText(content.def_power.ToString(), UILabel.NumShowType.Full) : "?????";
			playerIco.SetActive(true);
			unknownPlayerIco.SetActive(false);
			// The wall level row is shown only when the report's typ is 0; its value is hidden
			// behind "?????" unless showPower is set.
			if (content.typ == 0)
			{
				lblWallLevel.text = titleColor + (DI18n.T("report.spy.wall_level")) + " " + valueColor + (spyInfo.showPower ? content.wall_lvl.ToString() : "?????");
				lblWallLevel.gameObject.SetActive(true);
			}
			else
			{
				lblWallLevel.gameObject.SetActive(false);
			}
		}
		else if (spyType == MarchProxy.SpyType.Reinforce)
		{
			lblPower.text = spyInfo.showReinforcePower ? UILabel.FormateNumberText(content.reinforceTeams[index].power.ToString(), UILabel.NumShowType.Full) : "?????";
			// For reinforcements, the real or the unknown player icon follows showReinforcePlayer.
			playerIco.SetActive(spyInfo.showReinforcePlayer);
			unknownPlayerIco.SetActive(!spyInfo.showReinforcePlayer);
			lblWallLevel.gameObject.SetActive(false);
		}

		// alliance
		GUIAnchor nickAnchor = lblAllianceNick.GetComponent<GUIAnchor>();
		GUIAnchor nameAnchor = lblAllianceName.GetComponent<GUIAnchor>();
		var anchor = this.GetComponent<GUIAnchor>();
		// Turning off useWidgetSize and setting Height to 0 collapses both alliance labels so the
		// layout closes the gap.
		if (playerInfo == null || string.IsNullOrEmpty(playerInfo.allianceName))
		{
			nickAnchor.useWidgetSize = false;
			nameAnchor.useWidgetSize = false;
			nickAnchor.Height = 0;
			nameAnchor.Height = 0;

			allianceInfo.SetActive(false);
		}
		else
		{
			allianceInfo.SetActive(true);
			lblAllianceNick.text = "[" + playerInfo.allianceTag + "]";
			lblAllianceName.text = playerInfo.allianceName;
			AddAllianceFlag(playerInfo.allianceFlag);
			nickAnchor.useWidgetSize = true;
			nameAnchor.useWidgetSize = true;
		}

		// The whole panel is re-laid out after the alliance block changes size.
		anchor.SetDirty();
		anchor.ForceUpdateLayouts(true);
	}

	public void SetData(MarchProxy.SpyType alarmType, proto_structs.MarchInfo marchInfo, proto_structs.MarchDetailInfo detailInfo, MarchProxy.AttackersAlarmLevelInfo alarmInfo)
	{
		sprType.spriteName = "spy_attacker";
		string titleColor = Utils.ToHtmlColor(propNameColor);
		string valueColor = Utils.ToHtmlColor(propValueColor);

		// player type
		lblType.text = GetPlayerTypeTitle(alarmType);

		// player info
		unknownPlayerIco.SetActive(!alarmInfo.showPlayer);
		playerIco.SetActive(alarmInfo.showPlayer);
		// When the player is hidden the id is empty, so clicking the icon does nothing.
		mPlayerId = alarmInfo.showPlayer ? marchInfo.playerInfo.rpPlayerInfo.playerId : string.Empty;
		lblPlayerName.text = alarmInfo.showPlayer ? marchInfo.playerInfo.rpPlayerInfo.playerName : "?????";
		texIcon.spriteName = alarmInfo.showPlayer ? App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Middle, marchInfo.playerInfo.rpPlayerInfo.playerIcon) : string.Empty;
		// The level is filled from the march data even when showPlayer is false.
		lblPlayerLv.text = marchInfo.playerInfo.rpPlayerInfo.playerLevel.ToString();
		lblPower.text = alarmInfo.showPower ? UILabel.FormateNumberText(detailInfo.power.ToString(), UILabel.NumShowType.Full) : "?????";
		lblWallLevel.gameObject.SetActive(false);

		// alliance
		GUIAnchor nickAnchor = lblAllianceNick.GetComponent<GUIAnchor>();
		GUIAnchor nameAnchor = lblAllianceName.GetComponent<GUIAnchor>();
		GUIAnchor powerAnchor = lblPower.GetComponent<GUIAnchor>();
		// The alliance block is hidden when there is no alliance name and also whenever the player
		// is hidden.
		if (string.IsNullOrEmpty(marchInfo.playerInfo.rpPlayerInfo.allianceName) || !alarmInfo.showPlayer)
		{
			nickAnchor.useWidgetSize = false;
			nameAnchor.useWidgetSize = false;
			nickAnchor.Height = 0;
			nameAnchor.Height = 0;

			// Only the nickname anchor is marked dirty and re-laid out in this overload, not the
			// whole panel.
			nickAnchor.SetDirty();
			nickAnchor.ForceUpdateLayouts(true);
			allianceInfo.SetActive(false);
		}
		else
		{
			allianceInfo.SetActive(true);
			lblAllianceNick.text = "[" + marchInfo.playerInfo.rpPlayerInfo.allianceTag + "]";
			lblAllianceName.text = marchInfo.playerInfo.rpPlayerInfo.allianceName;
			AddAllianceFlag(marchInfo.playerInfo.rpPlayerInfo.allianceFlag);
			nickAnchor.useWidgetSize = true;
			nameAnchor.useWidgetSize = true;
			nickAnchor.SetDirty();
			nickAnchor.ForceUpdateLayouts(true);
		}
	}

	private void AddAllianceFlag(string flag)
	{
		// Each call clears the anchor first, then adds a new flag under it.
		for (int i = allianceFlagAnchor.transform.childCount - 1; i >= 0; i--)
		{
			GameObject old = allianceFlagAnchor.transform.GetChild(i).gameObject;
			// Deactivating hides the old flag at once, since Unity's Destroy takes effect only at
			// the end of the frame.
			old.SetActive(false);
			GameObject.Destroy(old);
		}
		var go = GameObject.Instantiate(allianceFlagTemplate) as GameObject;
		go.GetComponent<AllianceBanner>().SetFlagStr(flag);
		Utils.AddChildAndReset(allianceFlagAnchor, go);
		// The banner is shrunk to a quarter of its size and placed at a fixed offset inside the
		// anchor.
		go.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
		go.transform.localPosition = new Vector3(22, -33.5f, 1);
	}

	public void OnPlayerIconClicked()
	{
		if (hdlOnPlayerIconClicked != null && !string.IsNullOrEmpty(mPlayerId))
		{
			hdlOnPlayerIconClicked(mPlayerId);
		}
	}
}
