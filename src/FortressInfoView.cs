/*
 * Fills a map-tile info panel for a border fortress. It shows the holding camp, occupation
 * progress, countdowns to the round's end or start, the fortress buff, and the actions in the
 * shared city info menu. InitData sets the tile and the occupation length first. SetFortressInfo
 * then lays out one of four states: round running or not, fortress held or neutral. It keeps the
 * fortress so that OnHeartBeat can refresh the timers and UpdateSelf can redraw. Each
 * SetFortressInfo call also rebuilds the menu items through RefreshMenuItem, and
 * GetMarchFortressCount counts the player's active marches to this tile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

public class FortressInfoView : GUIView, ICityInfoView
{
    public TooltipBtn tipBtn;
    public CityInfoMenuItem menuItemTemp;
    public GameObject menuGo;
    public UISprite sprCamp;
    public UISprite sprIcon;
    public GameObject sprFrame;
    public GameObject occInfoObj;
    public GameObject notOccInfoObj;
    public UISprite sprProgressFront;
    public UIProgressBar progressBar;
    public UILabel lbOccCurrTime;
    public UILabel lbOccTotalTime;
    public UILabel lbOccCampInfo;
    public UILabel lbOccCampInfoTip;
    public UILabel lbOccRemindTime;
    public UILabel lbNotOccCampInfo;
    public UILabel lbNotOccCampInfoTip;
    public UILabel lbNotOccRemindTime;
    public UILabel lbBuffTitle;
    public UISprite sprBuffIcon;
    public UILabel lbBuffName;
    public UILabel lbBuffDesc;
    public UILabel lbMarchTime;
    public GameObject marchTimeLbBg;
    public GUIAnchor marchBgAnchor;
    public Color myCampProgressColor;
    public Color otherCampProgressColor;
    public Color myCampTexColor;
    public Color otherCampTexColor;
    public Color timePrefixColor;
    public Color timeStrColor;
    public Color notOccTexColor;
    public Color campNameColor;
    public Color normalBuffDescColor;
    public Color finishBuffDescColor;
    /// <summary>
    /// Last fortress passed to SetFortressInfo; null until then, which makes OnHeartBeat and
    /// UpdateSelf do nothing.
    /// </summary>
    private FrontierFortress fortressInfo;
    private MapTileVO vo;
    private bool isOccupied;
    /// <summary>
    /// Full occupation length in seconds, used as the progress bar's denominator. 1200 applies
    /// unless InitData finds the configured parameter.
    /// </summary>
    private ulong maxOccTime = 1200;
    /// <summary>
    /// Tile id taken from the stronghold data in InitData; it forms the name lookup key.
    /// </summary>
    private string fortressId = string.Empty;
    /// <summary>
    /// Negative means the level limit has not been read yet; LevelLimit fills it on first use.
    /// </summary>
    private int levelLimit = -1;
    /// <summary>
    /// Colored fortress name, built once by GetFortressName and reused on later calls.
    /// </summary>
    private string _fortressName = string.Empty;

    public System.Action defenseHandle;
    public System.Action spectatorHandle;
    public System.Action attackHandle;

    /// <summary>
    /// Resets the panel to the unoccupied look with the plain icon, before any fortress state
    /// arrives.
    /// </summary>
    public void InitData(MapTileVO vo)
    {
        this.vo = vo;
        fortressId = this.vo.GetStrongholdGDS().tile_id;
        occInfoObj.SetActive(false);
        notOccInfoObj.SetActive(true);
        sprIcon.gameObject.SetActive(true);
        sprFrame.SetActive(true);
        sprCamp.gameObject.SetActive(false);
        tipBtn.msg = DI18n.T("hints.border_fortress.tile");
        if (GDSKit.parameter.HasInstance("fortress_occupied_time"))
        {
            // The parameter is in minutes and is stored in seconds: a value of 20 gives 1200.
            maxOccTime =
                Convert.ToUInt64(GDSKit.parameter.GetInstance("fortress_occupied_time").parameter_value)*60;
        }
        lbOccTotalTime.text = TimeFormatter.FormatH2M2S2Trim((int)maxOccTime);
    }

    /// <summary>
    /// Gives the station and spectator items for the first build of the menu. RefreshMenuItem later
    /// replaces them with state-dependent items.
    /// </summary>
    public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
    {
        List<CityInfoMenu.CityInfoMenuItemInfo> menuInfos = new List<CityInfoMenu.CityInfoMenuItemInfo>();
        menuInfos.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.station", "icon_btn_defense",
            defenseHandle));
        menuInfos.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.spectator", "icon_btn_spectator",
            spectatorHandle));
        return menuInfos;
    }

    public UnityEngine.Object GetMenuItemTemplate()
    {
        return this.menuItemTemp;
    }

    public GameObject GetMenuGo()
    {
        return this.menuGo;
    }

    /// <summary>
    /// Completes at once because this view has no sub-building info to load.
    /// </summary>
    public IEnumerator LoadSubBuildingInfoViewCor()
    {
        yield break;
    }

    /// <summary>
    /// Anchors the march time label to the city menu, below the items. With itemHeight 80, 3 items
    /// and an interval of 10, menuHeight is 80 * 2 + 10 * 1 = 170, giving y = 12 - 170 = -158.
    /// </summary>
    public void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount)
    {
        if (lbMarchTime == null)
        {
            return;
        }
        var anchor = lbMarchTime.GetComponent<GUIAnchor>();
        anchor.ParentAnchor = cityMenuAnchor;
        float itemHeight = menuItemTemp.GetComponent<GUIAnchor>().Height;
        float menuHeight = itemHeight * (menuCount - 1) +
                           App.GUIMgr.MainChrome.cityInfoMenu.menuInterval * (menuCount - 2);
        var pos = new Vector2(118, 12 - menuHeight);
        anchor.Position = pos;
    }
    private void SetProgressValue(float value)
    {
        progressBar.value = value;
    }
    /// <summary>
    /// The title is always set. When no rule exists for fortressTitle, the buff name, description
    /// and icon are left as they were.
    /// </summary>
    private void SetBuffItem(string fortressTitle)
    {
        lbBuffTitle.text = DI18n.T("border_fortress.tile.buff.title");
        GDSKit.border_fortress_rule fortreeInfo = GDSKit.border_fortress_rule.GetInstance(fortressTitle);
        if (fortreeInfo == null)
        {
            return;
        }
        // The buff value is multiplied by 100 for display, so 0.05 shows as 5.
        var val = GDSKit.buff_table.GetInstance(fortreeInfo.buff_id).buff_value * 100;
        var dict = new Dictionary<string, object>();
        dict.Add("buff_value", val);
        lbBuffDesc.text = DI18n.T("border_fortress." + fortressTitle + ".buff.desc", dict);
        lbBuffName.text = DI18n.T("border_fortress." + fortressTitle + ".buff.name");
        sprBuffIcon.spriteName = fortreeInfo.buff_icon;
    }

    /// <summary>
    /// Shows the buff and an unoccupied state with no countdown, for use before live fortress data
    /// is known.
    /// </summary>
    public void SetFortressBaseInfo(string fortressTile)
    {
        SetBuffItem(fortressTile);
        occInfoObj.SetActive(false);
        notOccInfoObj.SetActive(true);
        lbNotOccCampInfo.text = DI18n.T("border_fortress.tile.unoccupied");
        lbNotOccRemindTime.text = String.Empty;
    }
    /// <summary>
    /// Four layouts follow: round running and held, round running and neutral, round not running
    /// and held, and round not running and neutral. Color prefixes from Utils.Color2NGUIPrefix are
    /// put in front of the localized strings to tint them.
    /// </summary>
    public void SetFortressInfo(FrontierFortress fortress)
    {
        if (fortress == null)
        {
            return;
        }
        fortressInfo = fortress;
        CampType playerCamp = App.ProxyMgr.PlayerProxy.player.campType;
        // During a round, a held fortress uses the occupied panel with a progress bar.
        if (fortress.roundBegin)
        {
            lbBuffDesc.color = normalBuffDescColor;
            if (fortress.takenBy != CampType.CAMP_TYPE_NEUTRAL)
            {
                string currTexPrefix = string.Empty;
                sprIcon.gameObject.SetActive(false);
                sprCamp.gameObject.SetActive(true);
                sprCamp.spriteName = GetCampSprName(fortress.takenBy);
                // Progress bar and text colors tell the player's own camp apart from other camps.
                if (playerCamp == fortress.takenBy)
                {
                    sprProgressFront.color = myCampProgressColor;
                    currTexPrefix = Utils.Color2NGUIPrefix(myCampTexColor);
                }
                else
                {
                    sprProgressFront.color = otherCampProgressColor;
                    currTexPrefix = Utils.Color2NGUIPrefix(otherCampTexColor);
                }
                occInfoObj.SetActive(true);
                notOccInfoObj.SetActive(false);
                // Time left in the round, in seconds. Mathf.Abs keeps it positive even after
                // roundTime has passed.
                int endTime = Mathf.Abs((int)(fortress.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
                string endInTimeStr = TimeFormatter.FormatH2M2S2Trim(endTime);
                endInTimeStr = Utils.Color2NGUIPrefix(timeStrColor) + endInTimeStr;
                // Seconds since the fortress was taken; divided by maxOccTime for the bar, so 600
                // of 1200 gives 0.5.
                int startTime = Mathf.Abs((int)(App.ProxyMgr.ApplicationProxy.CurrentServerTime - fortress.ffTakenAt));
                progressBar.value = (float)startTime/maxOccTime;
                lbOccCurrTime.text = Utils.Color2NGUIPrefix(timeStrColor) + TimeFormatter.FormatH2M2S2Trim(startTime);
                string endInTexStr = DI18n.T("border_fortress.tile.end_in");
                endInTexStr = Utils.Color2NGUIPrefix(timePrefixColor) + endInTexStr;
                lbOccRemindTime.text = endInTexStr + endInTimeStr;
                var dict = new Dictionary<string, object>();
                // The camp name key ends in the camp's numeric value, as does the camp sprite name
                // in GetCampSprName.
                dict.Add("campName", DI18n.T("common.camp" + ((int)fortress.takenBy).ToString()));
                string occupiedStr = currTexPrefix + DI18n.T("border_fortress.tile.occupied", dict);
                lbOccCampInfo.text = GetFortressName(fortressId);
                lbOccCampInfoTip.text = occupiedStr;
            }
            else
            {
                sprIcon.gameObject.SetActive(true);
                sprCamp.gameObject.SetActive(false);
                occInfoObj.SetActive(false);
                notOccInfoObj.SetActive(true);
                lbNotOccCampInfo.text = GetFortressName(fortressId);
                lbNotOccCampInfoTip.text = Utils.Color2NGUIPrefix(notOccTexColor) + DI18n.T("border_fortress.tile.unoccupied");
                string endInTexStr = DI18n.T("border_fortress.tile.end_in");
                endInTexStr = Utils.Color2NGUIPrefix(timePrefixColor) + endInTexStr;
                int endTime = Mathf.Abs((int)(fortress.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
                string endInTimeStr = TimeFormatter.FormatH2M2S2Trim(endTime); 
                endInTimeStr = Utils.Color2NGUIPrefix(timeStrColor) + endInTimeStr;
                lbNotOccRemindTime.text = endInTexStr + endInTimeStr;
            }
        }
        else
        {
            occInfoObj.SetActive(false);
            notOccInfoObj.SetActive(true);
            if (fortress.takenBy != CampType.CAMP_TYPE_NEUTRAL)
            {
                var dict = new Dictionary<string, object>();
                dict.Add("campName", DI18n.T("common.camp" + ((int)fortress.takenBy).ToString()));
                string currTexPrefix = string.Empty;
                if (playerCamp == fortress.takenBy)
                {
                    currTexPrefix = Utils.Color2NGUIPrefix(myCampTexColor);
                }
                else
                {
                    currTexPrefix = Utils.Color2NGUIPrefix(otherCampTexColor);
                }
                string occTitleStr = GetFortressName(fortressId);
                lbNotOccCampInfo.text = occTitleStr;
                lbNotOccCampInfoTip.text = currTexPrefix + DI18n.T("border_fortress.tile.occupied", dict);
                sprCamp.gameObject.SetActive(true);
                sprCamp.spriteName = GetCampSprName(fortress.takenBy);
                sprIcon.gameObject.SetActive(false);
                lbBuffDesc.color = finishBuffDescColor;

            }
            else
            {
                lbNotOccCampInfo.text = GetFortressName(fortressId);
                lbNotOccCampInfoTip.text = Utils.Color2NGUIPrefix(notOccTexColor) + DI18n.T("border_fortress.tile.unoccupied");
                sprCamp.gameObject.SetActive(false);
                sprIcon.gameObject.SetActive(true);
                lbBuffDesc.color = normalBuffDescColor;
            }
            // Between rounds, roundTime is read as the start time, so this counts down to the next
            // round.
            int startTime = Mathf.Abs((int)(fortress.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
            string startInTimeStr = TimeFormatter.FormatH2M2S2Trim(startTime); 
            startInTimeStr = Utils.Color2NGUIPrefix(timeStrColor) + startInTimeStr;
            string startInTexStr = Utils.Color2NGUIPrefix(timePrefixColor)
                                + DI18n.T("border_fortress.tile.start_in");
            lbNotOccRemindTime.text = startInTexStr + startInTimeStr;
        }
        if (fortress != null)
        {
            RefreshMenuItem(fortress);
        }
    }

    
    void OnClickTip(GameObject go)
    {
        App.GUIMgr.OpenConfirmation(DI18n.T("hints.border_fortress.tile"), null);
    }

    /// <summary>
    /// Per-tick refresh that recomputes only the countdowns and the occupation progress from the
    /// stored fortress. It does not re-read sprites, the buff or the menu, which wait for the next
    /// SetFortressInfo or UpdateSelf call.
    /// </summary>
    public void OnHeartBeat(object param)
    {
        if (fortressInfo != null)
        {
            if (fortressInfo.roundBegin)
            {
                if (fortressInfo.takenBy != CampType.CAMP_TYPE_NEUTRAL)
                {
                    int endTime = Mathf.Abs((int)(fortressInfo.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
                    string endInTimeStr = TimeFormatter.FormatH2M2S2Trim(endTime);
                    endInTimeStr = Utils.Color2NGUIPrefix(timeStrColor) + endInTimeStr;

                    int startTime = Mathf.Abs((int)(App.ProxyMgr.ApplicationProxy.CurrentServerTime -
                                                      fortressInfo.ffTakenAt));
                    progressBar.value = (float) startTime/(maxOccTime);
                    lbOccCurrTime.text = TimeFormatter.FormatH2M2S2Trim(startTime);
                    string endInTexStr = DI18n.T("border_fortress.tile.end_in");
                    endInTexStr = Utils.Color2NGUIPrefix(timePrefixColor) + endInTexStr;
                    lbOccRemindTime.text = endInTexStr + endInTimeStr;
                }
                else
                {
                    occInfoObj.SetActive(false);
                    notOccInfoObj.SetActive(true);
                    string endInTexStr = DI18n.T("border_fortress.tile.end_in");
                    endInTexStr = Utils.Color2NGUIPrefix(timePrefixColor) + endInTexStr;
                    int endTime = Mathf.Abs((int) (fortressInfo.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
                    string endInTimeStr = TimeFormatter.FormatH2M2S2Trim(endTime);
                    endInTimeStr = Utils.Color2NGUIPrefix(timeStrColor) + endInTimeStr;
                    lbNotOccRemindTime.text = endInTexStr + endInTimeStr;
                }
            }
            else
            {
                int startTime = Mathf.Abs((int)(fortressInfo.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
                string startInTimeStr = TimeFormatter.FormatH2M2S2Trim(startTime); 
                startInTimeStr = Utils.Color2NGUIPrefix(timeStrColor) + startInTimeStr;
                string startInTexStr = DI18n.T("border_fortress.tile.start_in");
                startInTexStr = Utils.Color2NGUIPrefix(timePrefixColor) + startInTexStr;
                lbNotOccRemindTime.text = startInTexStr + startInTimeStr;
            }
        }
    }

    /// <summary>
    /// Builds the two menu items from the fortress state and pushes them to the shared city info
    /// menu as a task.
    /// </summary>
    private void RefreshMenuItem(FrontierFortress fortress)
    {
        List<CityInfoMenu.CityInfoMenuItemInfo> menuInfos = new List<CityInfoMenu.CityInfoMenuItemInfo>();
        bool levelIsEnough = App.ProxyMgr.PlayerProxy.player.level >= LevelLimit;
        bool roundIsBegin = fortress.roundBegin;

        MapTileVO tempMapVo = App.ProxyMgr.MapProxy.GetTile(fortress.ffPos.x, fortress.ffPos.y);
        bool isMyCampFortress = false;
        if (tempMapVo != null && tempMapVo.type == MapTileType.Stronghold)
        {
            // Tile ownership is read from the map tile at the fortress position, not from the tile
            // given to InitData.
            isMyCampFortress = BorderFortressProxy.IsMyCampFortress(tempMapVo.GetStrongholdGDS().tile_id);
        }
        string menuText = "button.station";
        string icon = "icon_btn_defense";
        CampType playerCamp = App.ProxyMgr.PlayerProxy.player.campType;
        System.Action handle = defenseHandle;
        // The first item becomes attack only when another non-neutral camp holds the fortress. If
        // the player's camp holds it or it is neutral, the item stays station.
        if (fortress.takenBy != CampType.CAMP_TYPE_NEUTRAL && fortress.takenBy != playerCamp)
        {
            menuText = "button.attack";
            icon = "icon_btn_attack";
            handle = attackHandle;
        }

        //设置第一个btn文本
        string btnText = " ";
        if (!isMyCampFortress)
        {
            btnText = DI18n.T("border_fortress.tile.camp_lim");
        }
        else if (!levelIsEnough)
        {
            var levelDict = new Dictionary<string, object>();
            levelDict.Add("fortress_level_limit", LevelLimit.ToString());
            btnText = DI18n.T("border_fortress.warfare.level_lim", levelDict);
        }
        if (roundIsBegin && levelIsEnough && isMyCampFortress)
        {
            int marchCount = GetMarchFortressCount();
            if (marchCount > 0)
            {
                var squadDict = new Dictionary<string, object>();
                squadDict.Add("my_squads_num", marchCount);
                btnText = DI18n.T("border_fortress.tile.my_squads",squadDict);
            }
        }
        // The fifth argument is true only when the round is running, the player meets the level
        // limit and the fortress belongs to the player's camp.
        var menu1 = new CityInfoMenu.CityInfoMenuItemInfo(menuText, icon,
            handle, null, levelIsEnough && roundIsBegin && isMyCampFortress, null, btnText);
        // The spectator item's flag depends only on whether a round is running.
        var menu2 = new CityInfoMenu.CityInfoMenuItemInfo("button.spectator", "icon_btn_spectator",
            spectatorHandle, null, roundIsBegin, null, string.Empty);
        menuInfos.Add(menu1);
        menuInfos.Add(menu2);
        App.TaskMgr.Exec(App.GUIMgr.MainChrome.cityInfoMenu.UpdateAllMenuItems(menuInfos));
    }

    /// <summary>
    /// Counts the player's march teams that are not idle, have a march, and have this tile as
    /// source or destination. It returns 0 when InitData has not set a tile.
    /// </summary>
    private int GetMarchFortressCount()
    {
        List<MarchTeam> teams = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam(null);
        int marchCount = 0;
        for (int i = 0; i < teams.Count; i++)
        {
            MarchTeam team = teams[i];
            MarchVO march = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(team.marchTeamId);
            if (march != null)
            {
                // Cheap stronghold check on either end of the march before the exact coordinate
                // match against this tile.
                if (IsFortressCoord(march.src) || IsFortressCoord(march.dst))
                {
                    if (team.status != MarchTeamStatus.TEAM_IDLE)
                    {
                        if (vo != null)
                        {
                            if (march.src.Equals(vo.coord) || march.dst.Equals(vo.coord))
                            {
                                marchCount += 1;
                            }
                        }
                    }
                }
            }
        }
        return marchCount;
    }
    /// <summary>
    /// Read from the parameter table on first access, and 1 when the parameter is absent. The
    /// result is cached in levelLimit.
    /// </summary>
    private int LevelLimit
    {
        get
        {
            if (levelLimit < 0)
            {
                if (GDSKit.parameter.HasInstance("fortress_level_limit"))
                {
                    levelLimit = Convert.ToInt32(GDSKit.parameter.GetInstance("fortress_level_limit").parameter_value);
                }
                else
                {
                    levelLimit = 1;
                }
            }
            return levelLimit;
        }
    }

    private string GetCampSprName(CampType camp)
    { 
        return "login_camp" + ((int)camp).ToString();
    }
    private bool IsFortressCoord(Coord c)
    {
        MapTileVO tempMapVo = App.ProxyMgr.MapProxy.GetTile(c);
        if (tempMapVo != null && tempMapVo.type == MapTileType.Stronghold)
        {
            return true;
        }
        return false;
    }

    #region ICityInfoView implementation

    /// <summary>
    /// Redraws from the last fortress state; this does nothing before SetFortressInfo has been
    /// called.
    /// </summary>
    public void UpdateSelf()
    {
        if (fortressInfo != null)
        {
            SetFortressInfo(fortressInfo);
        }
    }

    #endregion
    /// <summary>
    /// A null or empty time hides the label and its background, though the label text is still set.
    /// </summary>
    public void SetMarchTime(string time)
    {
        lbMarchTime.gameObject.SetActive(!string.IsNullOrEmpty(time));
        marchTimeLbBg.SetActive(!string.IsNullOrEmpty(time));
        lbMarchTime.text = DI18n.T("common.march_time") + time;
        if (!string.IsNullOrEmpty(time))
        {
            // The background is 40 pixels wider than the label, so a 160-wide label gives 200. The
            // anchor is then marked dirty and its layout updated at once.
            marchBgAnchor.width = lbMarchTime.width + 40;
            marchBgAnchor.SetDirty();
            marchBgAnchor.UpdateToAnchor();
            marchBgAnchor.ForceUpdateLayouts(false);
        }

    }
    /// <summary>
    /// Returns an empty string for an empty tile id. Otherwise the first result is cached in
    /// _fortressName and returned on later calls.
    /// </summary>
    private string GetFortressName(string fortressTile)
    {
        if (string.IsNullOrEmpty(fortressTile))
        {
            return string.Empty;
        }
        if (string.IsNullOrEmpty(_fortressName))
        {
            _fortressName = DI18n.T("border_fortress." + fortressTile + ".name");
            _fortressName = Utils.Color2NGUIPrefix(campNameColor) + _fortressName;
        }
        return _fortressName;
    }
}
