/*
 * Shows a city-war buff tile's panel and the defenders of a war tile. CityWarBuffPointMediator
 * opens on a tile Coord, looks up the player's available team and the tile's PVE team, raises the
 * march team menu and fills CityWarBuffPointView. The view's attack entry calls back into the
 * mediator, which opens the PVE squad dialog; ReturnToMenu restores the interface afterwards.
 * CityWarDefendersInfoMediator requests tile details on open and, when the reply event arrives,
 * the dialog binds a pooled ListView whose rows are filled by CityWarDefenderItem.
 * CityWarSpotInfoMediator follows the same team-menu pattern for capital spots.
 */
using UnityEngine;
using System.Collections;
using proto_structs;
using EventKit;
using System.Collections.Generic;
using System;

/// <summary>
/// Shows one buff tile's name and description; SetData leaves both labels untouched when the tile
/// has no positive buff id or no buff row is found.
/// </summary>
public class CityWarBuffDetail : MonoBehaviour
{
	public UILabel buffNameLb;
	public UILabel buffDescLb;
	public UISprite spBuffIcon;
	public void SetData (GDSKit.citywar_buff_tile cityWartile)
	{
		GDSKit.buff_table buff = null;
		// A buff_id of zero or less skips the lookup, so buff stays null and the method returns
		// early.
		if (cityWartile.buff_id > 0) {
			buff = GDSKit.buff_table.GetInstance (cityWartile.buff_id);
		}
		if (buff == null)
			return;
		// Keys are built from buff_tile_id, e.g. id 3 gives "citywarbufftile.detail3.title" and
		// "citywarbufftile.detail3.desc".
		buffNameLb.text = DI18n.T ("citywarbufftile.detail" + cityWartile.buff_tile_id + ".title");
		// The description takes named parameters: "number" carries the buff's value and "buff_cd"
		// a fixed 1000.
		Dictionary<string,object> dic = new Dictionary<string, object> ();
		dic.Add ("number", buff.buff_value);
		dic.Add ("buff_cd", 1000);
		buffDescLb.text = DI18n.T ("citywarbufftile.detail" + cityWartile.buff_tile_id + ".desc", dic);
	}
}

/// <summary>
/// Holds the inspected coordinate and the two teams handed to the PVE dialog when attacking.
/// </summary>
public class CityWarBuffPointMediator : Mediator<CityWarBuffPointView> {
	/// <summary>
	/// Team the player would send; set on open, replaced on selection, and null when a selection is
	/// cleared.
	/// </summary>
	private MarchTeam _playerTeam;
    private Coord coord;
	/// <summary>
	/// Defending PVE team derived from the tile's buff data.
	/// </summary>
	private MarchTeam _pveTeam;
	public override void OnRegister()
	{
		base.OnRegister();
		AddListener(EventId.MarchTeamSelected, OnMarchTeamSelect);
		AddListener(EventId.CityInfoViewBeforeRemove, BeforeRemove);
		// GetMenuInfos copies attackhandl's value when it builds the entry, so the handler has to
		// be assigned before the menu is built.
		View.attackhandl= OnClickAttack;
	}
	
	public override void OnOpen (object param)
	{
		base.OnOpen (param);
		// param is expected as an object array whose second element is the tile Coord; the first
		// element is not read here.
		object[] paramObjs = (object[])param;
        coord = (Coord)paramObjs[1];
		_playerTeam = App.ProxyMgr.CityWarProxy.GetCityWarAvailableTeamBySpotPosition(coord.x,coord.y);
		// Click-to-close stays off while this panel is open; BeforeRemove turns it back on.
		App.EventMgr.Post(EventId.EnableClickCloseAction, false);
        TileData data = App.ProxyMgr.MapProxy.GetTileData(coord);
		_pveTeam = App.ProxyMgr.CityWarProxy.GetBuffTilePveTeam(data.mapBuffData);
		OpenSquadMenu();
		View.SetData(data.mapBuffData,coord,_playerTeam,_pveTeam);
	}
	
	/// <summary>
	/// Clears the map highlight at the stored coordinate, but only while a map view still exists.
	/// </summary>
	public override void OnRemove ()
	{
		if(MapView.Current != null){
			MapView.Current.HideHighlight(coord);
		}
	}
	
	/// <summary>
	/// Runs on CityInfoViewBeforeRemove: lowers the march team menu, closes sub-menus and restores
	/// the click-to-close action disabled in OnOpen.
	/// </summary>
	private void BeforeRemove(object param) {
		App.EventMgr.Post(EventId.LowerMarchTeamNavMenu);
		App.EventMgr.Post(EventId.CloseAllSubMenus);
		App.EventMgr.Post(EventId.EnableClickCloseAction, true);
	}
	
	/// <summary>
	/// param is a Tupple of team position and selected flag; a false flag clears the team, so the
	/// attack dialog then receives null.
	/// </summary>
	private void OnMarchTeamSelect(object param) {
		var result = param as Tupple<uint, bool>;
		if(!result.Item2) {
			_playerTeam = null;
			return ;
		}
		_playerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos (result.Item1, null);
	}
	
	//弹出战斗面板
	private void OnClickAttack() {
		MapTileVO tileVO = App.ProxyMgr.MapProxy.GetTile(coord);
		// Turns off the NGUI event listener and hides the chrome except CityInfoMenu;
		// ReturnToMenu, passed as the dialog's return coroutine, undoes both.
		App.EventMgr.Post(EventId.OpenNGUIEventListener, false);		
		App.GUIMgr.MainChrome.HideInclude(new List<Type>(){typeof(CityInfoMenu)});
		// The dialog receives a "citywarbuff" tag followed by player team, PVE team and tile VO,
		// in that order.
		App.GUIMgr.OpenDialog(GUIDialogId.PVESquadInfo, new object[]{"citywarbuff",_playerTeam,_pveTeam,tileVO}, null, ReturnToMenu(),GUIMgr.GUIDialogWaitOption.Inherited);
		
	}
	
	private void OpenSquadMenu ()
	{
		ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest tmp = new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest ();
		tmp.needShowTween= true;
		// The default position is read when the menu asks for it, so it reflects the current
		// _playerTeam; -1 means no team.
		tmp.getDefaultPositionHandler = () => _playerTeam==null?-1:(int)_playerTeam.position;
		// Calling ReturnToConsole() only creates the iterator; its body runs when the menu steps
		// it, re-querying the available team for this coordinate.
		tmp.resumeHandler = ReturnToConsole();
		App.EventMgr.Post (EventId.RaiseMarchTeamNavMenu, tmp);
	}
	
	IEnumerator ReturnToConsole ()
	{
		_playerTeam = App.ProxyMgr.CityWarProxy.GetCityWarAvailableTeamBySpotPosition(coord.x,coord.y);
		yield break;
	}
	
	public IEnumerator ReturnToMenu() {
		App.EventMgr.Post(EventId.OpenNGUIEventListener, true);
		App.GUIMgr.MainChrome.ResumeFromHide();
		yield break;
	}
}

/// <summary>
/// Info view used by the city info menu; offers a single attack entry and fills its labels from the
/// buff tile and the PVE team.
/// </summary>
public class CityWarBuffPointView : GUIView,ICityInfoView
{
	public CityInfoMenuItem menuItemTemp;
	public GameObject menuGo;
	public TooltipBtn toolBtn;
	public UILabel spaceNameLb;
	public UISprite spaceIcon;
	public UILabel powerNameLb;
	public UILabel powerLb;
	public UILabel scoreNameLb;
	public UILabel scoreLb;
	public UILabel descLb;
	public GameObject scrollpanel;
	public GameObject buffItemTemp;

	public Action attackhandl;
	public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos() {
		List<CityInfoMenu.CityInfoMenuItemInfo> ret = new List<CityInfoMenu.CityInfoMenuItemInfo>();
		ret.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.attack", "icon_btn_attack", attackhandl, "MapPVESpaceInfoViewAttackButton",true));
		return ret;
	}
	
	public UnityEngine.Object GetMenuItemTemplate() {
		return menuItemTemp;
	}
	
	public GameObject GetMenuGo() {
		return menuGo;
	}
	
	public IEnumerator LoadSubBuildingInfoViewCor() {
		yield break;
	}
	
	public void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount) {		
		
	}
	
	/// <summary>
	/// A null buf or null pveTeam produces empty name, power or score labels instead of lookups.
	/// </summary>
	public void SetData (MapBuff buf,Coord c,MarchTeam playerteam,MarchTeam pveTeam) {
		if(buf!=null){
			spaceNameLb.text = DI18n.T("citywarbufftile." + buf.buffId + ".name");
		}else{
			spaceNameLb.text = string.Empty;
		}
		powerNameLb.text = DI18n.T("common.power") + ":";
		if(pveTeam!=null){
			powerLb.text = UILabel.FormateNumberText(pveTeam.power.ToString(), UILabel.NumShowType.Full);
		}else{
			powerLb.text = string.Empty;
		}
		descLb.text = DI18n.T ("citywarbufftile.detail.buff");
		// Each call instantiates a new detail row under scrollpanel; rows from earlier calls are
		// not removed here.
		GameObject instance = GameObject.Instantiate (buffItemTemp) as GameObject;
		instance.SetActive (true);
		Utils.AddChildAndReset(scrollpanel, instance, true, true);
		CityWarBuffDetail item = instance.GetComponent<CityWarBuffDetail>();
		// The tile row is looked up by buf.buffId, the same id used for the name key; when
		// missing, the detail row stays unfilled and the score is blank.
		GDSKit.citywar_buff_tile ctile = buf == null ? null : GDSKit.citywar_buff_tile.GetInstance(buf.buffId);
		if (ctile != null) {
			item.SetData (ctile);
		}
		// The score shown is the tile's first-kill score.
		scoreLb.text = ctile==null?string.Empty:ctile.score_first_kill.ToString ();
	}
}

/// <summary>
/// One row of the defenders list, showing a reinforce team's generals and each general's troops.
/// </summary>
public class CityWarDefenderItem : MonoBehaviour {
    public UISprite sprPlayerImage;
    public UILabel lblPlayerName;
    public UILabel lblAllianceName;
    public UILabel lblTeamPower;
    public UILabel lblPlayerLevel;
    
    public GameObject[] objGeneralRoot;
    public UISprite[] sprGeneralIcon;
    public UILabel[] lblGeneralLevel;
    public UISprite[] sprGeneralQuality;

    public GameObject[] objUnitRoot;
    public LoadTexture[] sprUnitIcon;
    public UISprite[] lblUnitLevel;
    public UILabel[] lblUnitCount;

    public void SetData(SpyReinforceTeam teamData) {
        // clear Default
        foreach(UISprite icon in sprGeneralIcon) {
            icon.gameObject.SetActive(false);
        }
        foreach(UILabel lv in lblGeneralLevel) {
            lv.gameObject.SetActive(false);
        }
        
        foreach(LoadTexture icon in sprUnitIcon) {
            icon.gameObject.SetActive(false);
        }
        foreach(UILabel cnt in lblUnitCount) {
            cnt.gameObject.SetActive(false);
        }

        // Slot i holds the i-th general together with that general's troop.
        int i = 0;
        foreach(General gnr in teamData.team.generalList) {
            sprGeneralIcon[i].gameObject.SetActive(true);
            lblGeneralLevel[i].gameObject.SetActive(true);
            sprUnitIcon[i].gameObject.SetActive(true);
            lblUnitCount[i].gameObject.SetActive(true);
            
            // Sprite names are lowercase: the general icon gets the prefix "gnr_icon_", and a
            // troop named "Archer" at level 2 becomes "archer_2".
            sprGeneralIcon[i].spriteName = "gnr_icon_" + GDSKit.general_stats.GetInstance(gnr.name).general_icon.ToLower();
            lblGeneralLevel[i].text = "" + gnr.level;
            
            GDSKit.troop_stats troop = GDSKit.troop_stats.GetInstance(gnr.unitType, gnr.unitLevel);
            string icon_name = troop.troop_name.ToLower() + "_" + troop.troop_level;
            sprUnitIcon[i].spriteName = icon_name;
            lblUnitCount[i].text = "" + gnr.unitQty;
            ++i;
        }
    }
}

public class CityWarDefenderRankItem : MonoBehaviour {
    public UILabel lblRank;
    public UILabel lblPlayerName;
    public UILabel lblTeamPower;
}

/// <summary>
/// Lists the teams defending a tile, with rows recycled through a pool.
/// </summary>
public class CityWarDefendersInfoDialog : GUIDialog {
    public UILabel lblTitle;
    public UILabel lblBuffTitle;

    public UIToggle tglBasic;
    public UILabel lblBasic;
    public UIToggle tglDetail;
    public UILabel lblDetail;

    public ListView listPowerRank;
    public ListView listTeamDetailInfo;
    public GameObject itemTemplate;
    
    private RpTileDetailsInfo tileDetailsInfo;
    /// <summary>
    /// Rows handed back by the list wait here inactive; a new copy of itemTemplate is made only
    /// when the pool is empty.
    /// </summary>
    Queue<GameObject> mPool = new Queue<GameObject>();
    public void SetData(RpTileDetailsInfo data) {
        tileDetailsInfo = data;
        listTeamDetailInfo.getItemHandler = new ListView.GetItem((index) => {
            GameObject item = null;
            if (mPool.Count>0) { // find in pool
                item = mPool.Dequeue();       
            }else { // no free item left, create new one 
                item = GameObject.Instantiate(itemTemplate) as GameObject;
            }
            item.SetActive(true);
            return item;
        });
        
        listTeamDetailInfo.returnItemHandler = new ListView.ReturnItem((item, index) => {
            item.SetActive(false);
            mPool.Enqueue(item);
        });
        
        // The count reads reinforceTeams from the latest data each time, since the lambda reads
        // the field rather than a copy.
        listTeamDetailInfo.getItemCountHandler = () => {
            return tileDetailsInfo.reinforceTeams.Count;
        };
        
        // Every row uses the same height, taken from the template's GUIAnchor whatever the index.
        listTeamDetailInfo.getItemHeightHandler = (index) => {
            var widget = itemTemplate.GetComponent<CityWarDefenderItem>();
            
            var anchor = widget.GetComponent<GUIAnchor>();
            return anchor.Height;
        }; 
        
        listTeamDetailInfo.updateItemDataHandler = (item, index) => {
            var widget = item.GetComponent<CityWarDefenderItem>();
            widget.SetData(tileDetailsInfo.reinforceTeams[index]);
        };
        
        listTeamDetailInfo.ReloadData();
        listTeamDetailInfo.ResetPosition();
    }
}

/// <summary>
/// Requests tile details when opened and fills the dialog when the CityWarTileDetailInfo event
/// delivers them.
/// </summary>
public class CityWarDefendersInfoMediator : Mediator<CityWarDefendersInfoDialog> {
    public override void OnRegister() {
        base.OnRegister();
        AddListener(EventId.CityWarTileDetailInfo, (param) => {
            var tileDetailsInfo = param as RpTileDetailsInfo;
            View.SetData(tileDetailsInfo);
        });
    }
    
    public override void OnOpen(object param) {
        base.OnOpen(param);        
        // Here param is the Coord itself rather than an array; its coordinates are cast to uint
        // for the request.
        var coord = (Coord)param;
        App.ProxyMgr.CityWarProxy.RequestTileDetailInfo((uint)coord.x, (uint)coord.y);
    }
}

/// <summary>
/// param carries the Coord at index 1 and the MapCityWarCapital at index 2.
/// </summary>
public class CityWarSpotInfoMediator : Mediator<CityWarSpotInfoView>
{
	private MarchTeam _playerTeam;
	private Coord c;
	public override void OnRegister()
	{
		base.OnRegister();
		// Only a positive selection replaces the team; a deselection keeps the previous one.
		AddListener(EventId.MarchTeamSelected, (param) => {
			var result = param as Tupple<uint,bool>;
			if(result.Item2) {
				_playerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(result.Item1);
				View.SetMarchTeamInfo (_playerTeam);
			}
		});
	}
	
	public override void OnOpen (object param)
	{
		base.OnOpen (param);
		View.initBanner();
		object[] paramObjs = param as object[];
		c= (Coord)paramObjs[1];
		View.SetPosition((uint)c.x,(uint)c.y);
		View.SetTileData((MapCityWarCapital)paramObjs[2]);
		_playerTeam = App.ProxyMgr.CityWarProxy.GetCityWarAvailableTeamBySpotPosition(c.x,c.y);
		// Team info is shown only when an available team exists for this spot.
		if(_playerTeam != null) {
			View.SetMarchTeamInfo (_playerTeam);
		}
		ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest tmp = new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest ();
		tmp.needShowTween= true;
		tmp.getDefaultPositionHandler = () => _playerTeam==null?-1:(int)_playerTeam.position;
		tmp.resumeHandler = ReturnToConsole();
		App.EventMgr.Post (EventId.RaiseMarchTeamNavMenu, tmp);
	}
	
	IEnumerator ReturnToConsole ()
	{
		_playerTeam = App.ProxyMgr.CityWarProxy.GetCityWarAvailableTeamBySpotPosition(c.x,c.y);
		yield break;
	}
}
