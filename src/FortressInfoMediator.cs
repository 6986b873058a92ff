/*
 * Runs the fortress info view opened from a map tile. It wires the attack, defense and spectate
 * actions, and on heartbeats it re-requests war info, throttled to once per maxReqTime seconds of
 * real time. It also tracks the chosen march team and shows that team's march time from a path
 * computed between the city and the fortress. playerTeam is shared by every handler: it is set
 * from the available team on open, replaced on selection, refreshed when teams arrive, and cleared
 * after a march is sent or the team is deselected. Click-to-close is disabled on open and
 * re-enabled before removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;

public class FortressInfoMediator : Mediator<FortressInfoView>
{
	private MapTileVO _mapVo;
	private string fortressId;
    private MarchTeam playerTeam;

    public override void OnRegister()
	{
		base.OnRegister();
        AddListener(EventId.HeartBeat, OnHeartBeat);
        AddListener(EventId.FortressWarInfoRecv, OnRecvFortressInfo);
        AddListener(EventId.MarchTeamSelected, OnMarchTeamSelect);
        AddListener(EventId.CityInfoViewBeforeRemove, OnBeforeRemove);
        AddListener(EventId.MyMarchUpdated, OnMarchUpdate);
        AddListener(EventId.MarchTeamsReceived, OnMarchTeamRecv);
    }

	public override void OnOpen(object param)
	{
        App.EventMgr.Post(EventId.EnableClickCloseAction, false);
		// The parameter must be an object array with the MapTileVO at index 1; otherwise a cast
		// fails here.
		object[] objArr = (object[])param;
		_mapVo = (MapTileVO)objArr[1];
		fortressId = _mapVo.GetStrongholdGDS().tile_id;
        View.attackHandle = OnAttack;
        View.defenseHandle = OnDefense;
        View.spectatorHandle = OnSpectator;
        View.InitData(_mapVo);
		View.SetFortressBaseInfo(fortressId);

        // deltaTime starts at the threshold, so the first ReqFortressInfo call sends a request at
        // once.
        startTime = RealTime.time;
        deltaTime = maxReqTime;

        ReqFortressInfo();
        playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
        if (playerTeam != null)
        {
            StartCalacPath();
        }

        OnSuardMenu();
    }

	public override void OnRemove()
	{
		base.OnRemove();
    }

    private void OnAttack()
    {
        SendFFortressMarch();

    }
    private void OnDefense()
    {
        SendFFortressMarch();
    }

    void SendFFortressMarch()
    {
        if (App.ProxyMgr.MarchTeamProxy.CanMarchWithConfirmation(playerTeam))
        {
            App.GUIMgr.MainChrome.CloseCityInfoView();
            App.ProxyMgr.MarchProxy.RequestFFortressMarch(fortressId, playerTeam.marchTeamId);
            // Clearing the team makes any later path result return early in CalcPathDone.
            playerTeam = null;
            App.EventMgr.Post(EventId.LowerMarchTeamNavMenu, null);
        }
    }

    void OnSpectator()
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        App.GUIMgr.OpenDialog(GUIDialogId.FortressBattleDialog, fortressId);
    }

    void OnHeartBeat(object param)
    {
        View.OnHeartBeat(param);
        ReqFortressInfo();
    }

    private void OnRecvFortressInfo(object param)
    {
        RpFrontierFortressWarfareInfo rpInfo = (RpFrontierFortressWarfareInfo)param;
        if (rpInfo != null && rpInfo.frontierFortress.Count > 0)
        {
            FrontierFortress fortress = rpInfo.frontierFortress[0];
            // The response is applied only when its first fortress sits on this tile's coordinate.
            if (new Coord(fortress.ffPos.x, fortress.ffPos.y).Equals(_mapVo.coord))
            {
                View.SetFortressInfo(fortress);
            }
        }
    }

    float startTime = 0;
    float deltaTime = 0;
    float maxReqTime = 5;

    void ReqFortressInfo()
    {
        // Accumulator throttle. With maxReqTime 5, the first call sends and leaves deltaTime at 0.
        // Later calls add the real time since the previous call and send again once the total
        // reaches 5, keeping the remainder.
        if (deltaTime >= maxReqTime)
        {
            if (!string.IsNullOrEmpty(fortressId) && _mapVo != null)
            {
                uint block = MapBlockData.TileCoord2BlockId(_mapVo.coord.x, _mapVo.coord.y);
                App.ProxyMgr.BorderFortressProxy.ReqWarInfo(new List<uint> { block }, false, null, null);
            }
            deltaTime -= maxReqTime;
        }

        deltaTime += RealTime.time - startTime;
        startTime = RealTime.time;
    }

    private void OnBeforeRemove(object param)
    {
        App.EventMgr.Post(EventId.LowerMarchTeamNavMenu, null);
        App.EventMgr.Post(EventId.CloseAllSubMenus, null);
        App.EventMgr.Post(EventId.EnableClickCloseAction, true);
    }

    void OnMarchUpdate(object param)
    {
        View.UpdateSelf();
    }

    void OnMarchTeamRecv(object param)
    {
        if (playerTeam != null)
        {
            // The team object is replaced with the one from the new team list, which becomes null
            // if the team no longer exists.
            playerTeam = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(playerTeam.marchTeamId);
        }

        // Only an idle team gets its path and march time recomputed.
        if (playerTeam != null && playerTeam.status == MarchTeamStatus.TEAM_IDLE)
        {
            StartCalacPath();
        }
    }

    void OnSuardMenu()
    {
        var raiseMarchTeamNavMenuRequest =
            new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest();
        raiseMarchTeamNavMenuRequest.needShowTween = true;
        raiseMarchTeamNavMenuRequest.getDefaultPositionHandler = () =>
        {
            // The nav menu's default position is the current team's position, or -1 when no team
            // is held.
            if (this.playerTeam != null)
                return (int)this.playerTeam.position;
            return -1;
        };
        // Calling an iterator method only creates the enumerator; the body that reloads playerTeam
        // runs only once the receiver enumerates it.
        raiseMarchTeamNavMenuRequest.resumeHandler = ReturnToConsole();
        App.EventMgr.Post(EventId.RaiseMarchTeamNavMenu, raiseMarchTeamNavMenuRequest);
    }

    void OnMarchTeamSelect(object param)
    {
        Tupple<uint, bool> val = param as Tupple<uint, bool>;
        // Item2 false means the team was deselected, so the team and the shown march time are
        // cleared.
        if (!val.Item2)
        {
            playerTeam = null;
            OnDisSelectMarchTeam();
            return;
        }
        playerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(val.Item1);
        if (playerTeam != null)
            StartCalacPath();
    }

    private void OnDisSelectMarchTeam()
    {
        View.SetMarchTime(string.Empty);
    }

    IEnumerator ReturnToConsole()
    {
        playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
        yield break;
    }

    void StartCalacPath()
    {
        // The path is computed only when the player meets the level limit; otherwise no march time
        // is shown.
        if (CheckLevel())
        {
            App.ProxyMgr.MapProxy.StartCalcNewPath(
            App.ProxyMgr.CityProxy.city.Coord(),
            _mapVo.coord,
            CalcPathDone);
        }
    }

    void CalcPathDone(List<Coord> coords, string key)
    {
        // The path result arrives through a callback, so the team or the view may be gone by then.
        if (playerTeam == null)
        {
            return;
        }

        if (View == null)
        {
            return;
        }

        if (playerTeam.status != MarchTeamStatus.TEAM_IDLE)
        {
            View.SetMarchTime(string.Empty);
            return;
        }

        //计算行军时间
        View.SetMarchTime(App.ProxyMgr.MarchTeamProxy.GetMarchTime(
            coords.Count,
            playerTeam,
            MarchType.FRONTIER_FORTRESS_MARCH,
            MarchSubType.PVP_MARCH,
            true));
    }

    bool CheckLevel()
    {
        // When the parameter is not defined there is no level limit. Its value is converted with
        // Convert.ToInt32, which throws on a non-numeric string.
        if (GDSKit.parameter.HasInstance("fortress_level_limit"))
        {
            int limitLevel = Convert.ToInt32(
                GDSKit.parameter.GetInstance("fortress_level_limit").parameter_value);
            return App.ProxyMgr.PlayerProxy.player.level >= limitLevel;
        }
        return true;
    }
}
