/*
 * Shows one ongoing alliance PvP raid as two player cards. The viewer's alliance member is on the
 * left and the opponent on the right, with a red or blue backdrop for attack or defense and the
 * march status. SetData stores the raid in itemRaidInfo, which the four click handlers read later,
 * so SetData must run before any click. Each handler repeats the same alliance comparison to find
 * whom its card shows. Position clicks close the event menu and move the map to that player; head
 * clicks open a player dialog.
 */
using UnityEngine;
using proto_structs;

public class AllianceBattleReportPvpItem : MonoBehaviour
{
    public UISprite texRightHeadIcon;
    public UILabel lblRightLevel;
    public UILabel lblRightPlayerName;
    public UILabel lblRightPosition;
    public UIButton btnRightPosition;
    
    public UISprite texLeftHeadIcon;
    public UILabel lblLeftLevel;
    public UILabel lblLeftPlayerName;
    public UILabel lblLeftPosition;
    public UIButton btnLeftPosition;

    public UILabel reportType;
    public UILabel marchingTime;

    public UISprite sprRedBack;
    public UISprite sprBlueBack;

    public UISprite sprLeftCamp;
    public UISprite sprRightCamp;

    public AllianceRaid itemRaidInfo { get; private set; }

    public void onClickLeftPosition(GameObject go)
    {
        App.GUIMgr.MainChrome.CloseEventMenu();
        RaidPlayerInfo playerInfo = null;
        // The left card is the attacker when the attacker shares the viewer's alliance, otherwise
        // the defender, matching the layout SetData chose.
        if (itemRaidInfo.attacker.allianceId == App.ProxyMgr.PlayerProxy.player.allianceId)
        {
            playerInfo = itemRaidInfo.attacker;
        }
        else
        {
            playerInfo = itemRaidInfo.defender;
        }
        // The stored coordinates are truncated to int for the map jump.
        Coord jumpCoord = new Coord((int)playerInfo.x, (int)playerInfo.y);
        App.ProxyMgr.MapProxy.MoveTo(jumpCoord);
    }

    public void onClickRightPosition(GameObject go)
    {
        App.GUIMgr.MainChrome.CloseEventMenu();
        RaidPlayerInfo playerInfo = null;
        if (itemRaidInfo.attacker.allianceId == App.ProxyMgr.PlayerProxy.player.allianceId)
        {
            playerInfo = itemRaidInfo.defender;
        }
        else
        {
            playerInfo = itemRaidInfo.attacker;
        }
        Coord jumpCoord = new Coord((int)playerInfo.x, (int)playerInfo.y);
        App.ProxyMgr.MapProxy.MoveTo(jumpCoord);
    }

    public void onClickLeftPlayer(GameObject go)
    {
        RaidPlayerInfo playerInfo = null;
        if (itemRaidInfo.attacker.allianceId == App.ProxyMgr.PlayerProxy.player.allianceId)
        {
            playerInfo = itemRaidInfo.attacker;
        }
        else
        {
            playerInfo = itemRaidInfo.defender;
        }
        // The viewer's own card opens the personal info dialog; any other player opens the operate
        // dialog with that player's id.
        if (playerInfo.playerId == App.ProxyMgr.PlayerProxy.playerId)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, App.ProxyMgr.PlayerProxy.playerId);
        }
        else
        {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerInfo.playerId);
        }
    }

    public void onClickRightPlayer(GameObject go)
    {
        // Mirror of onClickLeftPlayer with the sides swapped.
        RaidPlayerInfo playerInfo = null;
        if (itemRaidInfo.attacker.allianceId == App.ProxyMgr.PlayerProxy.player.allianceId)
        {
            playerInfo = itemRaidInfo.defender;
        }
        else
        {
            playerInfo = itemRaidInfo.attacker;
        }

        if (playerInfo.playerId == App.ProxyMgr.PlayerProxy.playerId)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, App.ProxyMgr.PlayerProxy.playerId);
        }
        else
        {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerInfo.playerId);
        }
    }

    public void SetData(AllianceRaid raidInfo)
    {
        itemRaidInfo = raidInfo;
        RaidPlayerInfo playerInfo = null;
        RaidPlayerInfo otherPlayerInfo = null;
        // Whether the attacker is in the viewer's alliance decides between attack (red backdrop)
        // and defense (blue). Any raid where the attacker is outside that alliance takes the
        // defense branch.
        if(raidInfo.attacker.allianceId ==  App.ProxyMgr.PlayerProxy.player.allianceId)
        {
            playerInfo = raidInfo.attacker;
            otherPlayerInfo = raidInfo.defender;
            reportType.text = DI18n.T("alliance.pvp_attack");
            sprRedBack.gameObject.SetActive(true);
            sprBlueBack.gameObject.SetActive(false);
        }
        else
        {
            playerInfo = raidInfo.defender;
            otherPlayerInfo = raidInfo.attacker;
            reportType.text = DI18n.T("alliance.pvp_defense");
            sprRedBack.gameObject.SetActive(false);
            sprBlueBack.gameObject.SetActive(true);
        }
        texLeftHeadIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, playerInfo.playerIcon);
        lblLeftLevel.text = playerInfo.playerLevel.ToString();
        // An empty tag shows the bare name; otherwise the name is shown as "[tag] name".
        if (string.IsNullOrEmpty(playerInfo.allianceTag))
        {
            lblLeftPlayerName.text = playerInfo.playerName;
        }
        else
        {
            lblLeftPlayerName.text = string.Format("[{0}] {1}", playerInfo.allianceTag, playerInfo.playerName);
        }
        lblLeftPosition.text = string.Format("X:{0}, Y:{1}", playerInfo.x, playerInfo.y);
        sprLeftCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(playerInfo.camp);
        sprRightCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(otherPlayerInfo.camp);

        texRightHeadIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, otherPlayerInfo.playerIcon);
        lblRightLevel.text = otherPlayerInfo.playerLevel.ToString();
        if (string.IsNullOrEmpty(otherPlayerInfo.allianceTag))
        {
            lblRightPlayerName.text = otherPlayerInfo.playerName;
        }
        else
        {
            lblRightPlayerName.text = string.Format("[{0}] {1}", otherPlayerInfo.allianceTag, otherPlayerInfo.playerName);
        }
        lblRightPosition.text = string.Format("X:{0}, Y:{1}", otherPlayerInfo.x, otherPlayerInfo.y);

        // The unsigned difference is shown only when raidAt is not earlier than server time. For
        // example, raidAt 1000 and time 940 give 60 seconds for the arrival countdown, while a
        // raidAt already passed shows the battling text.
        ulong timeleft = raidInfo.raidAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        if (raidInfo.raidAt < App.ProxyMgr.ApplicationProxy.CurrentServerTime)
        {
            marchingTime.text = DI18n.T("dialog.march.battling");
        }
        else {
            marchingTime.text = string.Format("{0} {1}", DI18n.T("dialog.march.arrive_in"), TimeFormatter.FormatH2M2S2Trim((int)timeleft));
        }
    }
}
