using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

/// <summary>
/// A player's card: head icon, name, level, camp, alliance, nobility rank and battle record. The
/// player's own card offers rename, change icon and nobility; another player's card offers mail.
/// </summary>
public class PlayerInfoDialog : GUIDialog
{
    public UISprite     sprIcon; // Head icon
    public UILabel      lblName;
    public UILabel      lblLevel;
    public UISprite     sprCamp;
    public UILabel      lblAlliance;
    public UILabel      lblPower;

    public UISprite     sprGloryIcon; // Nobility rank icon
    public UILabel      lblGloryName; // Nobility rank name
    public GameObject   gloryCanUnlockEff; // Red dot on the nobility button

    // Battle record, caption and number in one label each
    public UILabel      lblKillTroop;
    public UILabel      lblLoseTroop;
    public UILabel      lblAttackWin;
    public UILabel      lblAttackLose;
    public UILabel      lblDefenseWin;
    public UILabel      lblDefenseLose;
    public UILabel      lblSpyTimes;
    public UILabel      lblRank;

    public UIButton     btnRename;
    public UIButton     btnChangeIcon;
    public UIButton     btnGlory;
    public UIButton     btnMail;

    public UILabel      lblTitle;
    public UILabel      lblRename;
    public UILabel      lblChangeIcon;
    public UILabel      lblGlory;
    public UILabel      lblMail;

    public void Init(bool isSelf)
    {
        lblTitle.text = DI18n.T("dialog.player_info.title");
        lblRename.text = DI18n.T("button.rename");
        lblChangeIcon.text = DI18n.T("button.change_icon");
        lblGlory.text = DI18n.T("button.nobility");
        lblMail.text = DI18n.T("button.mail");

        // Only the owner can rename, change the icon or manage the nobility rank; mail goes to
        // others.
        Utils.SetActive(btnRename.gameObject, isSelf);
        Utils.SetActive(btnChangeIcon.gameObject, isSelf);
        Utils.SetActive(btnGlory.gameObject, isSelf);
        Utils.SetActive(btnMail.gameObject, !isSelf);
        Utils.SetActive(lblPower.gameObject, isSelf);
        Utils.SetActive(gloryCanUnlockEff, false);

        // The record stays empty until the detail reply arrives.
        lblAlliance.text = string.Empty;
        SetRecord(null);
    }

    // The owner's card, drawn at once from the player proxy
    public void SetSelfData(RpPlayer player)
    {
        lblName.text = player.name;
        lblLevel.text = player.level.ToString();
        sprIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, player.icon);
        sprCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(player.campType);
        lblPower.text = DI18n.T("common.power") + " " + UILabel.FormateNumberText(player.power.ToString(), UILabel.NumShowType.Full);

        SetGlory((int)player.featsLevel);
        Utils.SetActive(gloryCanUnlockEff, (bool)App.ProxyMgr.PlayerProxy.GetGloryDat("NeedNotify"));
    }

    // Any player's card, from the server's detail reply
    public void SetData(RpPlayerDetailInfo info)
    {
        lblName.text = info.playerName;
        lblLevel.text = info.playerLevel.ToString();
        sprIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, info.playerIcon);
        sprCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(info.camp);

        // A player without an alliance shows an empty alliance line.
        lblAlliance.text = string.IsNullOrEmpty(info.allianceId) ? DI18n.T("common.no_alliance") : "[" + info.allianceTag + "]" + info.allianceName;

        SetGlory((int)info.featsLevel);
        SetRecord(info);
    }

    void SetGlory(int rank)
    {
        sprGloryIcon.spriteName = (string)App.ProxyMgr.PlayerProxy.GetGloryDat("RankIconS", rank);
        lblGloryName.text = (string)App.ProxyMgr.PlayerProxy.GetGloryDat("RankName", rank);
    }

    void SetRecord(RpPlayerDetailInfo info)
    {
        SetRecordLine(lblKillTroop, "dialog.player_info.kill_troop", info == null ? null : (object)info.killTroopCount);
        SetRecordLine(lblLoseTroop, "dialog.player_info.lose_troop", info == null ? null : (object)info.loseTroopCount);
        SetRecordLine(lblAttackWin, "dialog.player_info.attack_win", info == null ? null : (object)info.attackWinTimes);
        SetRecordLine(lblAttackLose, "dialog.player_info.attack_lose", info == null ? null : (object)info.attackLoseTimes);
        SetRecordLine(lblDefenseWin, "dialog.player_info.defense_win", info == null ? null : (object)info.defenseWinTimes);
        SetRecordLine(lblDefenseLose, "dialog.player_info.defense_lose", info == null ? null : (object)info.defenseLoseTimes);
        SetRecordLine(lblSpyTimes, "dialog.player_info.spy_times", info == null ? null : (object)info.spyTimes);
        SetRecordLine(lblRank, "dialog.player_info.rank", info == null ? null : (object)info.rank);
    }

    // A missing value shows as "-".
    void SetRecordLine(UILabel label, string key, object value)
    {
        label.text = DI18n.T(key) + ": " + (value == null ? "-" : value.ToString());
    }
}
