/*
 * Controls the popup for a resource tile. OnOpen reads the coordinate and MapResource from the
 * open parameter and takes the level requirement from the resource_tile table. It chooses an
 * eShowStatus and a menu from the owner relation and battle state. Where the player can gather or
 * attack, it starts a path search whose result sets the march time. Update refreshes the gather
 * readout, and map or march updates close the popup when the status changes. _playerTeam follows
 * team-selection events and feeds march time and gather speed; the menu actions gather, attack,
 * scout or recall.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;

public class MapResourceInfoMediator : Mediator<MapResourceInfoView>
{
	/// <summary>
	/// Set in OnOpen; every later lookup goes through this coordinate.
	/// </summary>
	public Coord c;
	private MarchTeam _playerTeam;
	/// <summary>
	/// Status at open time, which UpdateState compares against to detect a change.
	/// </summary>
	private eShowStatus _curStatus;
	private MapResource _mapResource;
	/// <summary>
	/// Player level required by the tile's resource_tile row; 0 until OnOpen.
	/// </summary>
	private int _needPlayerLevel = 0;
	/// <summary>
	/// Path length from CalcPathDone. -1 means no result yet, which stops OnSelectTeam from setting
	/// a march time.
	/// </summary>
	private long _distance = -1;

	public override void OnRegister()
	{
		base.OnRegister ();

		AddListener(EventId.MapDataReceived, OnMapDataRefresh);
		AddListener(EventId.TileMarchesUpdated,OnTileMarchesUpdated);
		AddListener (EventId.MarchTeamSelected, OnMarchTeamSelected);
		AddListener (EventId.CityInfoViewBeforeRemove, OnBeforeRemove);//MapView 的监听
		AddListener(EventId.SpyCostGot,OnCostGot);

		View.hdlOnPlayerClicked = OnPlayerClicked;
	}

	public override void OnOpen(object param)
	{
		object [] objs = param as object[];
		// objs[0] is not read; objs[1] must be the Coord and objs[2] the MapResource.
		c = (Coord)objs [1];
		_mapResource = objs [2] as MapResource;
		
		string resourceKey = MapProxy.getMapResourceKey(_mapResource.resourceType);
		int resourceLevel = (int)_mapResource.resourceLevel;
		GDSKit.resource_tile resourceData = App.GDSMgr.Getresource_tile (resourceKey, resourceLevel);
		_needPlayerLevel = resourceData.need_playerlv;
		
		Coord cur = App.ProxyMgr.CityProxy.city.Coord ();
		bool inBattle = App.ProxyMgr.MarchProxy.IsInBattle (c);
		App.EventMgr.Post (EventId.EnableClickCloseAction, false);
		
		_playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
		if (_mapResource.owner != null) 
		{
			RelationType rltType = TempRelationFunc.GetRelation (_mapResource.owner.playerId, _mapResource.owner.allianceId, _mapResource.owner.playerCamp);
			View.SetInfo (c.ToString(),_mapResource,true, rltType, inBattle, GetMenuInfos (true, rltType, inBattle));
			// For the player's own tile, only the status is set; the squad menu and path search
			// are skipped.
			if (rltType == RelationType.my) {
				_curStatus = inBattle ? eShowStatus.eSS_OwnMyInBattle : eShowStatus.eSS_OwnMy;
			} else {
				_curStatus = inBattle ? eShowStatus.eSS_OwnOtherInBattle : eShowStatus.eSS_OwnOther;
				OpenSquadMenu();
				// Alliance tiles get the squad menu but no path search, and their gather entry is
				// always disabled.
				if(rltType!= RelationType.guild)
				{
					StartCalcPath ();
				}
			}
			// 资源点有拥有者时，不提示采集速度
			View.HideGatherSpeed();
		} 
		else 
		{
			// Unowned tile: gather speed is shown with the current team's bonus.
			_curStatus = eShowStatus.eSS_NoPlayer;
			View.SetInfo (c.ToString(),_mapResource,false, RelationType.otherCamp, inBattle, GetMenuInfos (false, RelationType.otherCamp, inBattle));
			SetGatherSpeed(_mapResource, _playerTeam);
			OpenSquadMenu();
			StartCalcPath ();
		}
	}

	private void StartCalcPath()
	{
		var level = App.ProxyMgr.PlayerProxy.player.level;
		// Same level gate as the menu entries. Example: level 8 against a requirement of 10
		// computes no path, so no march time appears.
		if (level >= _needPlayerLevel)
		{
			App.ProxyMgr.MapProxy.StartCalcNewPath (App.ProxyMgr.CityProxy.city.Coord(), c, CalcPathDone);
		}
	}

	void Update(){
		TileData tileData = App.ProxyMgr.MapProxy.GetTileData (c);
		if (tileData == null) {
			return;
		}

		// Returns early for a missing tile, a missing resource or an unowned tile, so unowned
		// tiles keep what OnOpen set.
		if (tileData.resourceData == null) {
			return;
		}
		
		MapResource resourceData = tileData.resourceData;
		if (resourceData.owner == null) {
			return;
		}
		uint total = 0;
		uint collected = 0;
		uint speed = 0;
		int remain = 0;
		tileData.GetResourceGatherInfo (out total, out collected, out speed, out remain);

		View.SetRemainValue (total);
		// Collected amount, speed and remaining time are shown only for the player's own gatherer;
		// others see only the total.
		if (TempRelationFunc.GetRelation (resourceData.owner.playerId, resourceData.owner.allianceId, resourceData.owner.playerCamp) == RelationType.my) {
			View.SetCurValue (collected, speed);
			
			View.SetRemainTime ( TimeFormatter.FormatH2M2S2Trim(remain));
		}
	}

	void OnCostGot(object para)
	{
		// SetCost is given this mediator, which GetMenuInfos stores as the scout item's menuPara.
		// The cast requires the event to carry an int.
		App.GUIMgr.MainChrome.cityInfoMenu.SetCost(this,(int)para);
	}
	
	/// <summary>
	/// Shared by the gather and attack entries. The popup closes first, and the mining march is
	/// sent with the selected team only if CanMarchWithConfirmation agrees.
	/// </summary>
	void OnAttack()
	{
		{
			App.GUIMgr.MainChrome.CloseCityInfoView ();
			
			Action doMiniing = ()=>{
				
				if(App.ProxyMgr.MarchTeamProxy.CanMarchWithConfirmation(_playerTeam))
				{
					App.ProxyMgr.MarchProxy.RequestMiningMarch (c, _playerTeam.marchTeamId);
				}
			};
			
			// 同阵营的资源点(包含NPC的资源点）采集时，判断城堡等级差值，确认是否提示打劫保护
			if (_mapResource.owner != null && 
			    _mapResource.owner.playerId != App.ProxyMgr.PlayerProxy.playerId && 
			    App.ProxyMgr.PlayerProxy.player.campType == _mapResource.owner.playerCamp) 
			{
				string info = string.Empty;
				uint playerCityLv = App.ProxyMgr.CityProxy.GetBuilding (
											BuildingType.Fortress.ToString()).level;
				// Example: fortress 15 against owner city 12 gives 3. The thresholds are tested in
				// order and the first one not exceeded picks the message.
				int delCity = (int)(playerCityLv -  _mapResource.owner.cityLevel);
				
				int protType1 = 0;
				int protType2 = 0;
				// TryParse writes 0 on failure, so a missing or non-numeric parameter makes that
				// threshold 0.
				int.TryParse (GDSKit.parameter.GetInstance("rob_protection_castle_deltalv_5").parameter_value, out protType1);
				int.TryParse (GDSKit.parameter.GetInstance("rob_protection_castle_deltalv_10").parameter_value, out protType2);
				
				if(delCity <= protType1)
				{
					info = DI18n.T("popup.rob_protection.case1");
				}
				else if(delCity <= protType2)
				{
					info = DI18n.T("popup.rob_protection.case2");
				}
				else
				{
					info = DI18n.T("popup.rob_protection.case3");
				}
				
				// Mining runs only after the confirm dialog is accepted.
				App.GUIMgr.OpenDialog (GUIDialogId.DoubleConfirm, new Tupple<string, Action>(info, delegate {
					doMiniing();
				}));
			} 
			else 
			{
				doMiniing();
			}
		}
	}
	
    

	/// <summary>
	/// Reached only from the scout entry, which is built for camp and otherCamp owners.
	/// </summary>
	void OnScout()
	{
		{
			App.GUIMgr.MainChrome.CloseCityInfoView();
			TileData tileData = App.ProxyMgr.MapProxy.GetTileData(c);
			if (tileData.resourceData != null) {
				App.ProxyMgr.MarchProxy.RequestSpy((uint)c.x, (uint)c.y, tileData.resourceData.owner.playerId);
			}
		}
	}

	/// <summary>
	/// Recalls the march team recorded on the tile's owner. A missing tile, resource or owner just
	/// stops after the popup has closed.
	/// </summary>
	void OnCallBack()
	{
		{
			App.GUIMgr.MainChrome.CloseCityInfoView();
			
			TileData tileData = App.ProxyMgr.MapProxy.GetTileData (c);
			if (tileData == null) {
				return;
			}
			if (tileData.resourceData == null) {
				return;
			}
			if (tileData.resourceData.owner == null) {
				return;
			}
			
			App.ProxyMgr.MarchTeamProxy.RecallMarchTeam (tileData.resourceData.owner.marchTeamId);
		}
	}

	/// <summary>
	/// Unowned tiles get gather; the player's own tile gets recall, disabled during battle;
	/// alliance tiles get a gather entry that is always disabled. Same-camp and other-camp tiles
	/// get scout plus attack. The level gate disables gather and attack with a hint naming the
	/// level, but leaves recall and scout alone.
	/// </summary>
	private List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos(bool hasPlayer, RelationType rltType, bool isBattle)
	{
		List<CityInfoMenu.CityInfoMenuItemInfo> res = new List<CityInfoMenu.CityInfoMenuItemInfo> ();
		res.Clear();
		string hint = string.Empty;
		bool isEnabled = App.ProxyMgr.PlayerProxy.player.level >= _needPlayerLevel;
		
		if(!isEnabled)
		{
			var param = new Dictionary<string, object> ();
			param.Add ("player_level", _needPlayerLevel);
			hint = DI18n.T("dialog.resource_tile.level_limit", param);
		}
		
		if (!hasPlayer) 
		{
			res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.gather", "icon_btn_collect", OnAttack, null, isEnabled, null, hint));
		} 
		else 
		{
			switch(rltType)
			{
			case RelationType.my :
				res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.return", "icon_btn_recall", OnCallBack, null, !isBattle));
				break;
			case RelationType.guild :
				string info = DI18n.T ("dialog.gather.alliance_member_is_gathering");
				res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.gather", "icon_btn_collect", OnAttack, null, false, null, info));
				break;
			case RelationType.camp:
			case RelationType.otherCamp:
				CityInfoMenu.CityInfoMenuItemInfo menuInfo = new CityInfoMenu.CityInfoMenuItemInfo ("button.scout", "icon_btn_entercity", OnScout);
				menuInfo.menuPara = this;
				// A non-empty result is the reason spying is refused and becomes the hint.
				// Otherwise the cost is shown and fetched through getCostHdl.
				string otherCampResult = App.ProxyMgr.MarchProxy.AbleToSpy ((uint)c.x, (uint)c.y);
				if (!string.IsNullOrEmpty(otherCampResult)) {
					menuInfo.isEnabled = false;
					menuInfo.hint = otherCampResult;
				} else {
					menuInfo.showCost = true;
					menuInfo.getCostHdl = delegate() {
						return App.ProxyMgr.MarchProxy.GetSpyCost((uint)c.x, (uint)c.y);
					};
				}
				res.Add(menuInfo);
				res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.attack", "icon_btn_attack", OnAttack, null, isEnabled, null, hint));
				break;
			}
		}
		return res;
	}

	public override void OnRemove ()
	{
		base.OnRemove ();
		if (MapView.Current != null) {
			MapView.Current.HideHighlight (c);
		}
	}

	private void OnTileMarchesUpdated(object param)
	{
		UpdateState ();
	}

	private void UpdateState()
	{
		// A missing tile or resource closes the popup at once.
		TileData aTileData = App.ProxyMgr.MapProxy.GetTileData (c);
		if (aTileData == null || aTileData.resourceData == null) {
			App.GUIMgr.MainChrome.CloseCityInfoView();
			return;
		}
		bool inBattle = App.ProxyMgr.MarchProxy.IsInBattle (c);
		eShowStatus newStatus;
		if (aTileData.resourceData.owner != null) {
			if (TempRelationFunc.GetRelation (aTileData.resourceData.owner.playerId, aTileData.resourceData.owner.allianceId, aTileData.resourceData.owner.playerCamp) == RelationType.my) {
				newStatus = inBattle ? eShowStatus.eSS_OwnMyInBattle : eShowStatus.eSS_OwnMy;
			} else {
				newStatus = inBattle ? eShowStatus.eSS_OwnOtherInBattle : eShowStatus.eSS_OwnOther;
			}
		} else {
			newStatus = eShowStatus.eSS_NoPlayer;
		}
		
		// Any change, such as a battle starting or the owner changing, closes the popup because
		// its menu was built for the old status.
		if (_curStatus != newStatus) {
			App.GUIMgr.MainChrome.CloseCityInfoView();
		}
		_curStatus = newStatus;
	}

	private void OnMapDataRefresh(object param)
	{
		UpdateState ();
	}
	
	private void OpenSquadMenu()
	{
		var req = new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest();
		req.needShowTween = true;
		req.getDefaultPositionHandler = () => {
			if(_playerTeam != null) {return (int)_playerTeam.position;}
			return -1;};
		req.resumeHandler = Return2Console();
		App.EventMgr.Post (EventId.RaiseMarchTeamNavMenu, req);
	}
	
	public void CalcPathDone(List<Coord> coords, string key)
	{
		// Stored before the View and team checks so a later team selection can still use it.
		// Example: a path of 12 coords gives 12.
		_distance = coords.Count;
		if(View == null){return;}
		if(_playerTeam == null){return;}
		View.SetMarchTime (App.ProxyMgr.MarchTeamProxy.GetMarchTime(
			_distance, 
			_playerTeam, 
			MarchType.MINING_MARCH, 
			MarchSubType.RES_GATHER_MARCH, 
			Utils.IsMyCamp(c)));
	}
	
	private IEnumerator Return2Console(){
		_playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
		yield break;
	}
	
	private void OnMarchTeamSelected(object param)
	{
		Tupple<uint,bool> oRes = param  as Tupple<uint,bool>;
		OnSelectTeam (oRes.Item1, oRes.Item2);
	}
	
	void OnBeforeRemove(object param){
		// 关闭弹出界面后，重新打开点击关闭的功能区
		App.EventMgr.Post (EventId.EnableClickCloseAction, true);
		App.EventMgr.Post (EventId.LowerMarchTeamNavMenu, null);
		App.EventMgr.Post (EventId.CloseAllSubMenus, null);
		// Clears the march time text as the popup goes away.
		View.SetMarchTime (string.Empty);
	}

	/// <summary>
	/// Deselecting hides march time and recomputes gather speed with no bonus. Selecting fetches
	/// the team, recomputes gather speed and, once a path length is known, the march time.
	/// </summary>
	private void OnSelectTeam(uint pos, bool selected) {
		if (!selected) {
			_playerTeam = null;
			OnClearSelectTeam ();
		} else {
			_playerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(pos, null);
			SetGatherSpeedInfo();
			if (_distance != -1)
			{
				View.SetMarchTime(App.ProxyMgr.MarchTeamProxy.GetMarchTime(
					_distance, 
					_playerTeam, 
					MarchType.MINING_MARCH, 
					MarchSubType.RES_GATHER_MARCH, 
					Utils.IsMyCamp(c)));
			}
		}
	}

	private void OnClearSelectTeam() {
		View.HideMarchTime();
		SetGatherSpeedInfo();
	}

	private void SetGatherSpeedInfo() {
		// Gather speed applies only to unowned tiles; owned tiles hide it at open.
		if(_curStatus != eShowStatus.eSS_NoPlayer) {
			return;
		}
		var tileData = App.ProxyMgr.MapProxy.GetTileData(c);
		if (tileData == null) {
			return;
		}
		if (tileData.resourceData == null) {
			return;
		}
		SetGatherSpeed(tileData.resourceData, _playerTeam);
	}

	private void SetGatherSpeed(MapResource _resourceData, MarchTeam team) {
		var resConfig = App.GDSMgr.Getresource_tile(MapProxy.getMapResourceKey(_resourceData.resourceType), (int)_resourceData.resourceLevel);
		if (resConfig == null) {
			return;
		}
		var speedEff = team != null ? team.gatherSpeedEffect : 0;
		// Example: collect_speed 10 with gatherSpeedEffect 0.25 gives Ceiling(12.5) = 13, shown as
		// base 10 plus bonus 3. With no team the bonus is 0.
		var gatherSpeedAftBonus = (int)Math.Ceiling(resConfig.collect_speed * (1 + speedEff));
		View.SetGatherSpeed(resConfig.collect_speed, gatherSpeedAftBonus - resConfig.collect_speed);
	}

	private void OnPlayerClicked(string playerId)
	{
		// The player's own id opens PlayerInfo and any other id opens PlayerOperate; the popup
		// closes in both cases.
		if(App.ProxyMgr.PlayerProxy.playerId == playerId)
		{
			App.GUIMgr.MainChrome.CloseCityInfoView();
			App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, App.ProxyMgr.PlayerProxy.player.id);
		}
		else
		{
			App.GUIMgr.MainChrome.CloseCityInfoView();
			App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
		}

	}

	/// <summary>
	/// Coarse tile state. A change between opening and an update closes the popup.
	/// </summary>
	private enum eShowStatus
	{
		eSS_NoPlayer,
		eSS_OwnMy,
		eSS_OwnOther,
		eSS_OwnMyInBattle,
		eSS_OwnOtherInBattle
	};
}
