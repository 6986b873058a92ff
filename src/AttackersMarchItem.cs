/*
 * Renders one row for a march attacking the player. SetData keeps the march and fills in the
 * attacker's name, head icon, camp icon and an optional alliance banner. UpdateMarchInfoDesc later
 * rebuilds only the status text from that kept march, so a periodic refresh can update countdowns
 * without refilling the row. The two click methods pass the stored march to handlers that are
 * assigned from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AttackersMarchItem : MonoBehaviour 
{
    public UISprite     sprPlayer;
    public UILabel      lblPlayerName;
    public UILabel      lblMarchStatus;
    public GameObject   allianceFlagAnchor;
    public UISprite     sprCamp;

    public AllianceBanner allianceBannerTemplate;

    public Action<proto_structs.MarchInfo> onPositionClickHdl;
    public Action<proto_structs.MarchInfo> onDetailClickHdl;

    /// <summary>
    /// Holds the last march given to SetData. UpdateMarchInfoDesc and both click methods read it,
    /// so SetData must run before any of them.
    /// </summary>
    private proto_structs.MarchInfo _marchInfo;
    private AllianceBanner allianceBanner;

    public void SetData(proto_structs.MarchInfo marchInfo)
    {
        this._marchInfo = marchInfo;

        lblPlayerName.text = marchInfo.playerInfo.rpPlayerInfo.playerName;
        lblMarchStatus.text = GetMarchInfoDesc(_marchInfo);

        // The banner is instantiated once per row under allianceFlagAnchor, at a fixed local
        // offset and quarter scale. It is then reused whenever a pooled row is given another
        // march.
        if (allianceBanner == null)
        {
            GameObject banner = Utils.AddPrefab(allianceBannerTemplate.gameObject, allianceFlagAnchor, Vector3.zero);
            banner.transform.localPosition = new Vector3(22, -33, 0);
            banner.transform.localScale = new Vector3(0.25f, 0.25f, 1);

            allianceBanner = banner.GetComponent<AllianceBanner>();
        }

        string playerIconSpriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, marchInfo.playerInfo.rpPlayerInfo.playerIcon);
        sprPlayer.spriteName = playerIconSpriteName;
        sprCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(marchInfo.playerInfo.rpPlayerInfo.camp);

        // A null or empty alliance flag string hides the banner, so the previous march's flag does
        // not stay visible.
        if (!String.IsNullOrEmpty(marchInfo.playerInfo.rpPlayerInfo.allianceFlag))
        {
            Utils.SetActive(allianceBanner.gameObject, true);
            allianceBanner.SetFlagStr(marchInfo.playerInfo.rpPlayerInfo.allianceFlag);
        }
        else
        {
            Utils.SetActive(allianceBanner.gameObject, false);
        }
    }

    public void UpdateMarchInfoDesc()
    {
        lblMarchStatus.text = GetMarchInfoDesc(_marchInfo);
    }

    private string GetMarchInfoDesc(proto_structs.MarchInfo marchInfo)
    {
        // Marches whose target type is not city, reinforce or resource keep an empty target
        // suffix.
        string targetInfo = string.Empty;
        Coord capitalCoord = App.ProxyMgr.CityProxy.city.Coord();

        if (marchInfo.pvpTargetType == proto_structs.PvpTargetType.PVP_TARGET_TYPE_CITY 
            || marchInfo.pvpTargetType == proto_structs.PvpTargetType.PVP_TARGET_TYPE_REINFORCE) 
        {
            targetInfo = "[FFFFFF]" + marchInfo.pvpTargetInfo.rpPlayerInfo.playerName + DI18n.T("common.player_castle");
        } 
        else if (marchInfo.pvpTargetType == proto_structs.PvpTargetType.PVP_TARGET_TYPE_RESOURCE) 
        {
            // The squad's zero-based position is shown one-based, so a team at position 0 appears
            // as squad 1. The suffix then switches back to the status label's own color for the
            // destination coordinates.
            uint squadPos = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(marchInfo.pvpTargetInfo.marchTeamId).position + 1;
            targetInfo =  "[FFFFFF]" + DI18n.T("dialog.squad_position", new Dictionary<string, object> { {"squad_number", squadPos} }) + " " + lblMarchStatus.color.ToHtmlColor() + String.Format("({0}, {1})", marchInfo.to.x, marchInfo.to.y);
        }
       
        switch (marchInfo.marchStatus)
        {
            case proto_structs.MarchStatus.MARCH_STATUS_BATTLE:
            {
                return DI18n.T("dialog.march.battling") + targetInfo;
            }
                
            case proto_structs.MarchStatus.MARCH_STATUS_WAITING:
            {
                return DI18n.T("dialog.march.waiting") + marchInfo.battleOrder + " " + targetInfo;
            }

            case proto_structs.MarchStatus.MARCH_STATUS_MARCHING:
            {
                // Computes the seconds left until arrival. For example, endAt 1000 and server time
                // 940 give 60, which is formatted as hours, minutes and seconds. Once that time is
                // reached the text becomes a dash.
                int t = (int)(marchInfo.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
                if (t > 0)
                {
                     return DI18n.T("dialog.march.arrive_in") + " " + TimeFormatter.FormatH2M2S2Trim(t) + ": " + (targetInfo);
                }
                else
                {
                      return "-";
                }
            }       
        }

        // Statuses other than battle, waiting and marching fall through to this text.
        return "None";
    }
    
    public void OnPositionClick()
    {
        onPositionClickHdl(_marchInfo);
    }

    public void OnDetailClick()
    {
        onDetailClickHdl(_marchInfo);
    }
}
