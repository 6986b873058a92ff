/*
 * View for the panel of a selected city. SetInfo, called by the mediator on each open, fills the
 * labels from a MapCity and keeps the menu list, which GetMenuInfos returns. UpdateCapturedInfo
 * shows a countdown for a placed alliance flag and is repeated on each heartbeat. SetAttackTime
 * and AfterOpening place the march-time label below the action menu, and the ICityInfoView methods
 * expose the menu template and its container.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto_structs;

public class MapCityInfoView : GUIView, ICityInfoView
{
    public delegate bool WillShowWatchBattle();

    /// <summary>
    /// Set by the mediator to report whether a battle is running at the city.
    /// </summary>
    [HideInInspector]
    public WillShowWatchBattle willShowWatchDele = null;

    public UILabel lblCoord;
    public CityInfoMenuItem menuItemTemplate;
    public GameObject menuGo;
    public UILabel lblPlayerName;
    public UISprite sprPlayerIcon;
    public UISprite sprCamp;
    public UILabel lblCityName;
    public UILabel lblPower;
    public UILabel lblVip;
    public UILabel lblAlliance;
    public UILabel lblLvl;
    public UILabel lblCityLv;
    public UILabel attackTime;
    public GameObject attackTimeBg;
    public GUIAnchor attackTimeBgAnchor;

    public GameObject tooltipRoot;
    public TooltipBtn btnTooltip;
    public UILabel lblCapturedInfo1;
    public UILabel lblCapturedInfo2;
    public UILabel lblCapturedInfo3;

    private bool _isSelfCity = false;

    private List<CityInfoMenu.CityInfoMenuItemInfo> _menuInfos;
    
    private MapCity _mapCityInfo;
    public bool IsSelfCity { get { return _isSelfCity; } }

    public System.Action hdlOnPlyerIconClicked;


    public void SetInfo(string coord, uint lv, MapCity mapCity, bool isSelf, List<CityInfoMenu.CityInfoMenuItemInfo> menus)
    {
        // The march-time label starts hidden each time info is set; the mediator shows it once a
        // path and a team are known.
        HideAttackTime();
        _isSelfCity = isSelf;
        _menuInfos = menus;
        _mapCityInfo = mapCity;
        lblCoord.text = coord;
        lblPlayerName.text = mapCity.playerName;
        sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, mapCity.playerIcon);
        sprCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(mapCity.camp);
        var cityName = new Dictionary<string, object>();
        cityName.Add("playerName", mapCity.playerName);
        lblCityName.text = DI18n.T("common.players-city-name", cityName);
        lblPower.text = DI18n.T("common.power") + ": " + mapCity.playerPower.ToString();
        lblVip.text = "VIP 1";
        lblAlliance.text = "[" + mapCity.allianceTag + "]" + mapCity.allianceName;
        lblLvl.text = mapCity.playerLevel.ToString();
        lblCityLv.text = lv.ToString();
        // Anchors are marked dirty after the texts change, so their layouts are recomputed for the
        // new label contents.
        lblCoord.GetComponent<GUIAnchor>().SetDirty();
        lblPlayerName.GetComponent<GUIAnchor>().SetDirty();
        lblCityName.GetComponent<GUIAnchor>().SetDirty();
        lblPower.GetComponent<GUIAnchor>().SetDirty();
        lblAlliance.GetComponent<GUIAnchor>().SetDirty();
        lblCityLv.GetComponent<GUIAnchor>().SetDirty();
        UpdateCapturedInfo();
    }

    public void UpdateCapturedInfo()
    {
        // Requires SetInfo to have stored _mapCityInfo; the tooltip is shown only while an
        // alliance flag is placed on the city.
        tooltipRoot.gameObject.SetActive(_mapCityInfo.placedFlagAlliance != null);
        if (_mapCityInfo.placedFlagAlliance != null)
        {

            btnTooltip.msg = DI18n.T("hints.flag_placed");

            var gang = new Dictionary<string, object>();
            // The bracketed hex codes are NGUI color tags wrapped around the alliance tag and name
            // inside the localized text.
            gang.Add("alliance_short_name", "[eabb64]" + "[" + _mapCityInfo.placedFlagAlliance.allianceTag + "]");
            gang.Add("attacker_alliance", _mapCityInfo.placedFlagAlliance.allianceName + "[db6900]");
            // Time left until placedUntil, clamped to 0 once it has passed; for example,
            // placedUntil 1000 at server time 940 gives 60.
            long noProtectTime = (long)_mapCityInfo.placedFlagAlliance.placedUntil - (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            if (noProtectTime < 0)
            {
                noProtectTime = 0;
            }

			lblCapturedInfo1.text = "[db6900]" + DI18n.T("commom.flag.info", gang);	            
			lblCapturedInfo2.text = DI18n.T("common.flag.cd") + ": ";
			lblCapturedInfo3.text = TimeFormatter.FormatH2M2S2Trim((int)noProtectTime, 2);	            

            tooltipRoot.gameObject.GetComponent<GUIAnchor>().ForceUpdateLayouts(true);
        }
    }

    public void SetAttackTime(string time)
    {
        // An empty or null time hides the label and its background, though the text is still set
        // with the localized prefix.
        attackTime.gameObject.SetActive(!string.IsNullOrEmpty(time));
        attackTimeBg.SetActive(!string.IsNullOrEmpty(time));
        attackTime.text = DI18n.T("common.march_time") + time;
        if (!string.IsNullOrEmpty(time))
        {
            // The background is sized to the label width plus 40, so a 120-wide label gives a
            // 160-wide background; the anchor is then refreshed.
            attackTimeBgAnchor.width = attackTime.width + 40;
            attackTimeBgAnchor.SetDirty();
            attackTimeBgAnchor.UpdateToAnchor();
            attackTimeBgAnchor.ForceUpdateLayouts(false);
        }
    }

    public void HideAttackTime()
    {
        attackTime.gameObject.SetActive(false);
    }

    public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
    {
        return _menuInfos;
    }

    public void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount)
    {
        // The march-time label is positioned only for other players' cities, anchored to the city
        // menu.
        if (!_isSelfCity)
        {
            GUIAnchor anchor = attackTime.GetComponent<GUIAnchor>();
            anchor.ParentAnchor = cityMenuAnchor;
            float menuItemHight = menuItemTemplate.GetComponent<GUIAnchor>().Height;
            // dy is the menu's total height: with item height 50, interval 10 and 3 items, dy =
            // 150 + 20 = 170, so the label sits at y = 12 - 170 = -158.
            float dy = menuItemHight * menuCount + App.GUIMgr.MainChrome.cityInfoMenu.menuInterval * (menuCount - 1);
            Vector2 pos = new Vector2(118, 12 - dy);
            anchor.Position = pos;
        }
    }

    #region ICityInfoView接口
    public Object GetMenuItemTemplate()
    {
        return menuItemTemplate;
    }

    public GameObject GetMenuGo()
    {
        return menuGo;
    }

    /// <summary>
    /// Map cities have no sub-building info to load, so the coroutine ends at once.
    /// </summary>
    public IEnumerator LoadSubBuildingInfoViewCor()
    {
        yield break;
    }

    #endregion

    public void OnPlayerIconClicked()
    {
        if (hdlOnPlyerIconClicked != null)
        {
            hdlOnPlyerIconClicked();
        }
    }
}
