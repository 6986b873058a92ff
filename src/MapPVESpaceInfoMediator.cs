/*
 * Runs the PVE tile popup. OnOpen takes the MapTileVO from the second element of the open
 * parameter. It then looks up the enemy team and the drop table under "pvetile" plus the tile's
 * PVE level, raises the march-team nav menu and fills the view. _playerTeam starts as the first
 * available team and then follows team-selection and team-refresh events; the attack entry passes
 * it to the squad dialog. OnBeforeRemove reverses OnOpen's menu and click-close changes, and
 * OnRemove clears the tile highlight.
 */
using System.Collections;
using proto_structs;
public class MapPVESpaceInfoMediator : Mediator<MapPVESpaceInfoView>
{
	private MapTileVO _mapTileVO;
	private MarchTeam _playerTeam;
	private MarchTeam _pvePointTeam;
	private long _distance = -1;

	public override void OnRegister()
	{
		base.OnRegister ();

		AddListener (EventId.MarchTeamSelected, OnMarchTeamSelected);
		AddListener (EventId.CityInfoViewBeforeRemove, OnBeforeRemove);//MapView 的监听
		AddListener (EventId.MarchTeamsReceived, OnMarchTeamReceived);
		// These handlers are installed at registration, before OnOpen, but they read _mapTileVO
		// and _playerTeam only when clicked, so they see the current values.
		View.bookmarkHandler = delegate
		{
			App.GUIMgr.MainChrome.CloseCityInfoView();
			
			App.GUIMgr.OpenDialog(GUIDialogId.BookmarkEdit ,_mapTileVO.coord);	
		};
		
		View.squadInfoHandler = delegate
		{
			App.EventMgr.Post(EventId.OpenNGUIEventListener, false);
			// The chrome is hidden except for the city info menu. ReturnToMenu() here only creates
			// the iterator; its body, which turns the listener back on and resumes the chrome,
			// runs only when that iterator is advanced.
			App.GUIMgr.MainChrome.HideInclude(new System.Collections.Generic.List<System.Type>{ typeof(CityInfoMenu) });
			App.GUIMgr.OpenDialog(GUIDialogId.PVESquadInfo, new object[] { "pve", _playerTeam, _mapTileVO }, null, ReturnToMenu()); 
		};
	}

	public override void OnRemove ()
	{
		if (MapView.Current != null) {
			MapView.Current.HideHighlight (_mapTileVO.coord);
		}
		base.OnRemove ();
	}

	void OnBeforeRemove(object param){
		App.EventMgr.Post (EventId.LowerMarchTeamNavMenu, null);
		App.EventMgr.Post (EventId.CloseAllSubMenus, null);
		// 关闭弹出界面后，重新打开点击关闭的功能区
		App.EventMgr.Post (EventId.EnableClickCloseAction, true);
	}
	
	public override void OnOpen(object param)
	{
		App.EventMgr.Post (EventId.EnableClickCloseAction, false);// 弹出界面后，禁用点击关闭按钮
		_playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam ();
		object[] objs = param as object[];
		_mapTileVO = (MapTileVO)objs[1];
		// Example: pveLevel 3 gives "pvetile3", the key used for the enemy team, the drops and the
		// view's name lookup.
		string pveMapData = "pvetile" + _mapTileVO.pveLevel;
		_pvePointTeam = App.ProxyMgr.MarchTeamProxy.GetPVEEnemyTeam(pveMapData,_mapTileVO.coord.x, _mapTileVO.coord.y, _mapTileVO.pveLevel);
		OpenSquadMenu ();
		GDSKit.pve_configuration pveTileConfig = null;
		// GetPVEDrops fills pveTileConfig through the out parameter, and SetData reads it for
		// bonuses and tile level.
		var drops = App.ProxyMgr.MarchTeamProxy.GetPVEDrops(pveMapData,out pveTileConfig);

		View.SetData (_mapTileVO.coord.ToString(), pveMapData, _pvePointTeam.power, pveTileConfig, drops);
	}


	private void OpenSquadMenu()
	{
		var req = new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest();
		req.needShowTween = true;
		// Falls back to -1 when no team is held.
		req.getDefaultPositionHandler = () => {
			if(_playerTeam != null) {return (int)_playerTeam.position;}
			return -1;};
		// As an iterator, ReturnToConsole picks the first available team again only when the nav
		// menu advances it.
		req.resumeHandler = ReturnToConsole();
		App.EventMgr.Post (EventId.RaiseMarchTeamNavMenu, req);
	}

	void OnMarchTeamSelected(object param)
	{
		Tupple<uint,bool> oRes = param  as Tupple<uint,bool>;
		// Item1 is the team position and Item2 is whether it became selected; a deselect leaves no
		// team.
		if (!oRes.Item2) 
		{
			_playerTeam = null;
		}
		else 
		{
			_playerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(oRes.Item1,null);	
		}
	}

	private IEnumerator ReturnToConsole(){
		_playerTeam = App.ProxyMgr.MarchTeamProxy.GetAvailableTeam();
		yield break;
	}

	public IEnumerator ReturnToMenu()
	{

		App.EventMgr.Post (EventId.OpenNGUIEventListener, true);
		App.GUIMgr.MainChrome.ResumeFromHide();
		yield break;
	}

	void OnMarchTeamReceived(object param)
	{
		// After team data arrives, the held team is fetched again by id so its fields are current.
		// With no team held, nothing is looked up.
		if (_playerTeam == null) {
			return;
		}
		_playerTeam = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById (_playerTeam.marchTeamId);
	}
}
