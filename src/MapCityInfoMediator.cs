/*
 * Controls the info panel shown when a city tile at coordinate c is selected on the map. OnOpen
 * reads the city and chooses menu actions by relation (own city, same alliance, or other). For any
 * city but the player's own, it raises the march-team menu and starts a path search whose length
 * feeds the march-time label. Team choices arrive as MarchTeamSelected events and update
 * _playerTeam and the label. The button handlers close the panel and issue march, spy, transport
 * or dialog requests for c, and removal undoes the menu and click-close changes made on open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;

public class MapCityInfoMediator : Mediator<MapCityInfoView>
{

    public Coord c;
    /// <summary>
    /// Number of coordinates in the computed path to c; stays -1 until CalcPathDone reports, and
    /// SetMarchTime shows a time only once it is set.
    /// </summary>
    long _distance = -1;
    /// <summary>
    /// Team used for the march time and for attack or reinforce requests; null when no team is
    /// available or the player deselects it.
    /// </summary>
    private MarchTeam _playerTeam = null;

    private string _playerIcon;
    private string _playerName;
    private string _playerId;
    private int _playerCityLevel;

    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.MapDataReceived, OnMapDataRefresh);
        AddListener(EventId.MarchTeamSelected, OnMarchTeamSelected);
        AddListener(EventId.CityInfoViewBeforeRemove, OnBeforeRemove);
        // Each heartbeat refreshes the flag countdown shown by the view.
        AddListener(EventId.HeartBeat, (object param) =>
        {
            View.UpdateCapturedInfo();
        });
        View.hdlOnPlyerIconClicked = OnPlayerIconClicked;
        // The view calls this to ask whether a battle is running at c.
        View.willShowWatchDele = () => App.ProxyMgr.MarchProxy.IsInBattle(c);

    }

    public override void OnRemove()
    {
        // Guarded because no map view may exist when the panel is removed.
        if (MapView.Current)
        {
            MapView.Current.HideHighlight(c);
        }
        base.OnRemove();
    }

    void OnBeforeRemove(object param)
    {
        // Undoes the click-close disable and the team menu raised in OnOpen, and clears the
        // march-time label.
        App.EventMgr.Post(EventId.EnableClickCloseAction, true);
        App.EventMgr.Post(EventId.LowerMarchTeamNavMenu, null);
        App.EventMgr.Post(EventId.CloseAllSubMenus, null);
        View.SetAttackTime(string.Empty);
    }

    void OnMapDataRefresh(object param)
    {
        TileData tileData = App.ProxyMgr.MapProxy.GetTileData(c);
        // After new map data arrives, closes the panel if the selected tile no longer holds a
        // city.
        if (null == tileData || null == tileData.cityData)
        {
            App.GUIMgr.MainChrome.CloseCityInfoView();
        }
    }

    public override void OnOpen(object param)
    {
        // param is an object array with the Coord at index 1 and the MapCity at index 2; when the
        // city is missing, the method returns before the view is filled.
        object[] objs = param as object[];
        c = (Coord)objs[1];
        MapCity mapCity = objs[2] as MapCity;
        if (mapCity == null)
        {
            return;
        }

        // 缓存_playerName，_playerId，_playerIcon，_playerCityLevel，以备播放链接动画时判断该城池是否有变动
        _playerName = mapCity.playerName;
        _playerIcon = mapCity.playerIcon;
        _playerId = mapCity.playerId;
        _playerCityLevel = (int)mapCity.cityLevel;

        Coord mycoord = App.ProxyMgr.CityProxy.city.Coord();
        // The player's own city is recognized by its coordinate, not by player id.
        bool isSelf = mycoord == c;
        var menuInfoList = new List<CityInfoMenu.CityInfoMenuItemInfo>();

        // 如果是玩家自己的城池，只需要单击查看就可以进入，不需要后面的一系列操作
        if (!isSelf)
        {
            // Click-close stays disabled while the team menu is up; OnBeforeRemove re-enables it.
            App.EventMgr.Post(EventId.EnableClickCloseAction, false);
            _playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
            OpenSquadMenu();

            bool needStartCalcPath = false;
            bool inSameAliance = App.ProxyMgr.AllianceProxy.IsSameAlliance(mapCity.allianceId);
            if (inSameAliance)
            {
                needStartCalcPath = true;
                if (App.ProxyMgr.AllianceProxy.IsSameAlliance(mapCity.allianceId))
                {
                    // Alliance members get transport and reinforce actions, and the march-time
                    // path is computed for them too.
                    menuInfoList.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.transport", "icon_btn_transport",
                                onTransportClicked, null, true));
                    menuInfoList.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.reinforcement", "icon_btn_reinforce",
                                onAidClicked, null, true));
                }
            }
            else
            {
                var item = new CityInfoMenu.CityInfoMenuItemInfo("button.scout", "icon_btn_entercity", OnSpyClicked, null, true);
                // A non-empty hint from AbleToSpy disables scouting and is shown instead;
                // otherwise the cost is fetched lazily through getCostHdl.
                var hint = App.ProxyMgr.MarchProxy.AbleToSpy((uint)c.x, (uint)c.y);
                if (!string.IsNullOrEmpty(hint))
                {
                    item.isEnabled = false;
                    item.hint = hint;
                }
                else
                {
                    item.showCost = true;
                    item.getCostHdl = () => App.ProxyMgr.MarchProxy.GetSpyCost((uint)c.x, (uint)c.y);
                }
                menuInfoList.Add(item);

                var enableAttack = true;
                var attackHint = string.Empty;
                needStartCalcPath = true; //没有加入同盟事，也需要显示行军时间
                // Attack is disabled when the chosen team cannot march (CanMarch returns nonzero)
                // or when the city's protection lasts past the current server time. In the
                // protected case no path is computed and a hint is shown.
                if (null != _playerTeam && App.ProxyMgr.MarchTeamProxy.CanMarch(_playerTeam) != 0)
                {
                    enableAttack = false;
                }
                else if (mapCity.defenseUntil > Convert.ToInt64(App.ProxyMgr.ApplicationProxy.CurrentServerTime))
                {
                    enableAttack = false;
                    needStartCalcPath = false;
                    attackHint = DI18n.T("popup.target_city_protected");
                }

                menuInfoList.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.attack", "icon_btn_attack", OnAttackClicked, null, enableAttack, null, attackHint));
            }

            if (needStartCalcPath)
            {
                App.ProxyMgr.MapProxy.StartCalcNewPath(mycoord, c, CalcPathDone);
            }
        }
        else
        {
            menuInfoList.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.enter", "icon_btn_entercity", OnEnterCityClicked, null, true));
        }
        // Bookmark is added for every city, so the menus end up as scout, attack, bookmark for
        // other players; transport, reinforce, bookmark for allies; and enter, bookmark for the
        // own city.
        menuInfoList.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.bookmark", "icon_btn_bookmark", OnBookmarkClicked));

        View.SetInfo(c.ToString(), mapCity.cityLevel, mapCity, isSelf, menuInfoList);
    }

    public void CalcPathDone(List<Coord> coords, string key)
    {
        // Stored before the view and team checks so that a later team selection can still compute
        // the time from it.
        _distance = coords.Count;
        if (View == null)
        {
            return;
        }

        // With no team there is no march time to show.
        if (_playerTeam == null)
        {
            return;
        }

        View.SetAttackTime(App.ProxyMgr.MarchTeamProxy.GetMarchTime(_distance, _playerTeam, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, Utils.IsMyCamp(c)));
    }

    void OnMarchTeamSelected(object param)
    {
        // param carries the team position and whether that team was selected.
        var tuple = param as Tupple<uint, bool>;
        SetMarchTime(tuple.Item1, tuple.Item2);
    }

    void OpenSquadMenu()
    {
        var requestParam = new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest();
        requestParam.needShowTween = true;
        // Gives the team menu the current team's position, or -1 when there is no team.
        requestParam.getDefaultPositionHandler = () =>
        {
            if (null != _playerTeam)
            {
                return (int)_playerTeam.position;
            }
            return -1;
        };
        // Calling the iterator method only creates the enumerator; the team re-fetch in its body
        // runs when whoever holds resumeHandler advances it.
        requestParam.resumeHandler = ReturnToConsole();

        App.EventMgr.Post(EventId.RaiseMarchTeamNavMenu, requestParam);
    }
    void SetMarchTime(uint pos, bool selected)
    {
        // Deselecting clears the team and hides the time; selecting looks the team up by position
        // and shows the time if the path length is already known.
        if (!selected)
        {
            _playerTeam = null;
            OnClearSelectTeam();
        }
        else
        {
            _playerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(pos);
            if (_distance != -1)
            {
                View.SetAttackTime(App.ProxyMgr.MarchTeamProxy.GetMarchTime(_distance, _playerTeam, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, Utils.IsMyCamp(c)));
            }
        }
    }

    void OnClearSelectTeam()
    {
        View.HideAttackTime();
    }

    private IEnumerator ReturnToConsole()
    {
        _playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
        yield break;
    }

    #region button handlers
    void OnAttackClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        // doAttack reads c and _playerTeam when it runs, which may be after the panel has closed
        // and a confirmation has been answered.
        Action doAttack = () =>
        {
            // The attack is requested only if CanMarchWithConfirmation passes for the team at that
            // moment.
            if (App.ProxyMgr.MarchTeamProxy.CanMarchWithConfirmation(_playerTeam))
            {
                App.ProxyMgr.MarchProxy.RequestAttackCityMarch(c, _playerTeam.marchTeamId);
            }
        };
        // Targets in the player's own camp get a warning, chosen by level gap, before the attack.
        if (Utils.IsMyCamp(c))
        {
            string confirmText = string.Empty;
            uint myCityLevel = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Fortress.ToString()).level;
            // dv is the player's Fortress level minus the target's city level; for example, with
            // thresholds l = 5 and h = 10, a Fortress at 20 against a city at 12 gives dv = 8 and
            // the second warning text.
            int dv = (int)(myCityLevel - (int)_playerCityLevel);
            int l = 0, h = 0;
            // Thresholds come from parameter data; a value that cannot be parsed leaves its
            // threshold at 0.
            int.TryParse(GDSKit.parameter.GetInstance("rob_protection_castle_deltalv_5").parameter_value, out l);
            int.TryParse(GDSKit.parameter.GetInstance("rob_protection_castle_deltalv_10").parameter_value, out h);
            if (dv <= l)
            {
                confirmText = DI18n.T("popup.rob_protection.case1");
            }
            else if (dv <= h)
            {
                confirmText = DI18n.T("popup.rob_protection.case2");
            }
            else
            {
                confirmText = DI18n.T("popup.rob_protection.case3");
            }
            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(confirmText, () => { doAttack(); }));
        }
        else
        {
            doAttack();
        }
    }

    void onAidClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        if (App.ProxyMgr.MarchTeamProxy.CanMarchWithConfirmation(_playerTeam))
        {
            App.ProxyMgr.MarchProxy.RequestReinforceMarch(c, _playerTeam.marchTeamId);
        }
    }

    void onTransportClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        // The transport dialog gets the name and icon cached at open time, plus the coordinates.
        var cityInfo = new RpPlayerInfo();
        cityInfo.playerName = _playerName;
        cityInfo.playerIcon = _playerIcon;
        cityInfo.cityX = (uint)c.x;
        cityInfo.cityY = (uint)c.y;
        App.GUIMgr.OpenDialog(GUIDialogId.AllianceTransport, cityInfo);
    }

    void OnBookmarkClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        App.GUIMgr.OpenDialog(GUIDialogId.BookmarkEdit, c);
    }

    void OnWatchBattleClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        var marchs = App.ProxyMgr.MarchProxy.GetTileMarchList(c);
        // No marches on the tile means the battle is over, so a message is shown instead of
        // loading.
        bool isOutOfDate = marchs == null || marchs.Count <= 0;
        if (isOutOfDate)
        {
            App.GUIMgr.OpenConfirmation(DI18n.T("battle-is-expired"));
            return;
        }
        var proxyBattle = App.ProxyMgr.BattleProxy;
        App.GUIMgr.ShowScreenLoading(true);
        proxyBattle.GetBattleRunningAtTile(c.x, c.y, 
            () => { }, 
            (bi) => 
            {
                // Switches scenes only when the fetched battle has info and has not expired.
                if (bi.info != null && !BattleProxy.IsBattleExpired(bi.info))
                    GameUtils.SwitchToRealtimeBattleScene(bi.info);
            });
    }

    void OnEnterCityClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        GameUtils.SwitchToCityScene();
    }

    void OnSpyClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        // Tile data is read again at click time, so the spy request uses the current owner's id.
        var tileData = App.ProxyMgr.MapProxy.GetTileData(c);
        if (tileData.cityData != null)
        {
            App.ProxyMgr.MarchProxy.RequestSpy((uint)c.x, (uint)c.y, tileData.cityData.playerId);
        }
    }

    #endregion

    private void OnPlayerIconClicked()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        // The player's own id opens the alliance member info dialog; any other id opens the
        // general player info dialog.
        App.GUIMgr.OpenDialog((App.ProxyMgr.PlayerProxy.playerId == _playerId) ? (GUIDialogId.AllianceMemberInfo) : (GUIDialogId.PlayerInfo), _playerId);
    }
}
