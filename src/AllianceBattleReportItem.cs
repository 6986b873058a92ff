/*
 * Fills one alliance raid-history row with a localized sentence told from the viewer's alliance
 * side, a victory or defeat icon, and the time elapsed since the raid.
 */
using UnityEngine;
using proto_structs;
using System.Collections.Generic;

public class AllianceBattleReportItem : MonoBehaviour {

    public UISprite sprWinOrLose;
    public UILabel lblInfoText;
    public UILabel lblTimeText;

	public void SetData(AllianceRaidHistory raidHistory)
    {
        // Decided by pairing the battle result with whether the attacker belongs to the viewer's
        // alliance.
        bool isWin = false;
        Dictionary<string, object> paramsDic = new Dictionary<string, object>();
        // City and any unlisted location type both use the player-castle text; resources use a
        // name key built from resource type and level.
        if (raidHistory.location.locationType == BattleLocationType.LOCATION_CITY)
        {
            paramsDic.Add("battletileName", DI18n.T("common.player_castle"));
        }
        else if (raidHistory.location.locationType == BattleLocationType.LOCATION_RESOURCE)
        {
            paramsDic.Add("battletileName", DI18n.T(MapProxy.GetMapResourceNameKey(raidHistory.location.resourceType, raidHistory.location.resourceLevel)));
        }
        else
        {
            paramsDic.Add("battletileName", DI18n.T("common.player_castle"));
        }
        // The alliance tag is shown in brackets, so tag "ABC" and name "Bob" become "[ABC] Bob";
        // an empty or null tag gives the bare name.
        string attackerName = string.Format("[{0}] {1}",raidHistory.attacker.allianceTag, raidHistory.attacker.playerName);
        if (string.IsNullOrEmpty(raidHistory.attacker.allianceTag))
        {
            attackerName = raidHistory.attacker.playerName;
        }

        string defenderName = string.Format("[{0}] {1}", raidHistory.defender.allianceTag, raidHistory.defender.playerName);
        if (string.IsNullOrEmpty(raidHistory.defender.allianceTag))
        {
            defenderName = raidHistory.defender.playerName;
        }
        // Any result other than RESULT_ATTACKER counts as the attacker losing. When the attacker
        // is not in the viewer's alliance, the row reads as a defense, so an attacker win becomes
        // a defense loss.
        if (raidHistory.result == BattleResult.RESULT_ATTACKER)
        {
            if (raidHistory.attacker.allianceId == App.ProxyMgr.PlayerProxy.player.allianceId)
            {
                paramsDic.Add("self_name", attackerName);
                paramsDic.Add("defenderName", defenderName);
                lblInfoText.text = DI18n.T("report.attack_win", paramsDic);
                isWin = true;
            }
            else
            {
                paramsDic.Add("attackerName", attackerName);
                paramsDic.Add("self_name", defenderName);
                lblInfoText.text = DI18n.T("report.defense_lose", paramsDic);
                isWin = false;
            }
        }
        else
        {
            if (raidHistory.attacker.allianceId == App.ProxyMgr.PlayerProxy.player.allianceId)
            {
                paramsDic.Add("self_name", attackerName);
                paramsDic.Add("defenderName", defenderName);
                lblInfoText.text = DI18n.T("report.attack_lose", paramsDic);
                isWin = false;
            }
            else
            {
                paramsDic.Add("attackerName", attackerName);
                paramsDic.Add("self_name", defenderName);
                lblInfoText.text = DI18n.T("report.defense_win", paramsDic);
                isWin = true;
            }
        }

        if (isWin)
        {
            sprWinOrLose.spriteName = "icon_alliance_report_victory";
        }
        else
        {
            sprWinOrLose.spriteName = "icon_alliance_report_defeat";
        }
        // Elapsed seconds since createdAt, passed to the mail-style time formatter.
        lblTimeText.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(raidHistory.createdAt));
    }
}
