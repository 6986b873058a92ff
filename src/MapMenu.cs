/*
 * Bottom chrome menu that slides up from below by its anchor height and offers scene switching,
 * replay exit, bookmarks and resource collection. SetState picks one of four button layouts from
 * the scene id and, for battle scenes, from the run type in the scene argument.
 * _switchSceneEnabled blocks repeated switches: a switch clears it and MapMenuMediator sets it
 * again on SceneLoaded. OnCollectAll warns about full resources, skips the request when all three
 * are full, and after collecting posts an event for each resource that grew.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class MapMenu : ChromeIconsMenu
{
    #region nested classes
    /// <summary>
    /// Per-resource snapshot for OnCollectAll: pre is the amount before collecting, cur the amount
    /// after, plus the capacity and the collectable count.
    /// </summary>
    public class ResStatus
    {
        public int collectable;
        public ulong pre;
        public ulong cur;
        public ulong capacity;
    }
    #endregion

    public GameObject btnSwitchSceneMap;
    public GameObject btnSwitchSceneCity;
    public GameObject btnExitReplay;
    public UIToggle tglBookmark;
    public GameObject btnResource;

    public UILabel lblSwitchSceneCity;
    public UILabel lblSwitchSceneMap;
    public UILabel lblExitReplay;
    public UILabel lblBookmark;
    public UILabel lblCollect;

	/// <summary>
	/// False while a scene switch is in flight; OnBtnSwitchSceneClicked and Switch2Map check it.
	/// </summary>
	private bool _switchSceneEnabled = true;

    public override void InitMenu (Chrome chrome)
    {
        base.InitMenu(chrome);

        SetState (new Tupple<SceneId,object>(App.SceneMgr.CurrentSceneId, null));

        GUIAnchor anchor = GetComponent<GUIAnchor>();

        // Opens by sliding from anchor.Height below to its layout position, and closes the reverse
        // way.
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(0, -anchor.Height), default(Vector2), openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), default(Vector2), new Vector2(0, -anchor.Height), closeDuration);
        
        lblSwitchSceneCity.text = DI18n.T("button.citymap");
        lblSwitchSceneMap.text = DI18n.T("button.worldmap");
        lblExitReplay.text = DI18n.T("button.stop");
        lblBookmark.text = DI18n.T("button.bookmark");
        lblCollect.text = DI18n.T("button.collect");

        // Marks the label anchors dirty after the text changes so their layout is recomputed for
        // the new text.
        lblSwitchSceneCity.GetComponent<GUIAnchor>().SetDirty();
        lblSwitchSceneMap.GetComponent<GUIAnchor>().SetDirty();
        lblExitReplay.GetComponent<GUIAnchor>().SetDirty();
        lblBookmark.GetComponent<GUIAnchor>().SetDirty();
        lblCollect.GetComponent<GUIAnchor>().SetDirty();
        
	    // Registers the two switch buttons as FTE trigger targets under these names.
	    FTEMask.AddTrigger("MapButton", btnSwitchSceneMap);      
	    FTEMask.AddTrigger("CityButton", btnSwitchSceneCity);
    }
    
    public void DisableSwitchSceneButton()
	{
		_switchSceneEnabled = false;
	}
	
	public void EnableSwitchSceneButton()
	{
		_switchSceneEnabled = true;
	}

	public void SetState (Tupple<SceneId, object> arg)
	{
		// City, map and outer-city scenes choose a layout directly. The three battle scenes choose
		// by run type: REALTIME keeps the map button, and PLAYBACK shows only exit-replay. Other
		// run types and other scenes leave the buttons unchanged.
		if (arg.Item1 == SceneId.scn_map)
		{
			SwitchToMapStyle ();
		}
		else if (arg.Item1 == SceneId.scn_city)
		{
			SwitchToCityStyle ();
		}
		else if (arg.Item1 == SceneId.scn_pvp_city)
		{
			BattleView.RunEngineType retp = (arg.Item2 as ScenePvP_CITY.PVPCityArg).retp;

			switch (retp)
			{
				case BattleView.RunEngineType.REALTIME:
					SwitchToBattleRealtimeStyle ();
					break;
				case BattleView.RunEngineType.PLAYBACK:
					SwitchToBattlePlaybackStyle ();
					break;
				default:
					break;
			}
		}
		else if (arg.Item1 == SceneId.scn_pve_wild) 
		{
			BattleView.RunEngineType rentype = (arg.Item2 as ScenePvE.PVEWildArg).retp;
			switch (rentype)
			{
			case BattleView.RunEngineType.REALTIME:
				SwitchToBattleRealtimeStyle();
				break;
			case BattleView.RunEngineType.PLAYBACK:
				SwitchToBattlePlaybackStyle();
				break;
			default:
				break;
			}

		}
		else if (arg.Item1 == SceneId.scn_pvp_wild)
		{
			BattleView.RunEngineType rentype = (arg.Item2 as ScenePvP_Wild.PVPWildArg).retp;
			
			switch (rentype)
			{
			case BattleView.RunEngineType.REALTIME:
				SwitchToBattleRealtimeStyle();
				break;
			case BattleView.RunEngineType.PLAYBACK:
				SwitchToBattlePlaybackStyle();
				break;
			default:
				break;
			}
		}
		else if (arg.Item1 == SceneId.scn_outer_city)
		{
            // same as map
            SwitchToMapStyle();
		}
	}
	
	void SwitchToCityStyle ()
	{
        btnExitReplay.SetActive(false);
        btnSwitchSceneMap.SetActive(true);
        btnSwitchSceneCity.SetActive(false);
        tglBookmark.gameObject.SetActive(false);
        btnResource.SetActive(true);
	}
	
	void SwitchToMapStyle ()
	{
        btnExitReplay.SetActive(false);
        btnSwitchSceneMap.SetActive(false);
        btnSwitchSceneCity.SetActive(true);
        tglBookmark.gameObject.SetActive(true);
        btnResource.SetActive(false);
	}
	
	void SwitchToBattleRealtimeStyle ()
	{
		btnExitReplay.SetActive(false);
		btnSwitchSceneMap.SetActive(true);
		btnSwitchSceneCity.SetActive(false);
        tglBookmark.gameObject.SetActive(false);
        btnResource.SetActive(false);
	}
	
	void SwitchToBattlePlaybackStyle ()
	{
        btnExitReplay.SetActive(true);
        btnSwitchSceneMap.SetActive(false);
        btnSwitchSceneCity.SetActive(false);
        tglBookmark.gameObject.SetActive(false);
        btnResource.SetActive(false);
	}
	
	public void OnBtnExitReplayClicked ()
	{
		// Only valid in a battle scene with a live BattleView; the asserts check both before
		// playback stops.
		Utils.Assert (App.SceneMgr.IsInBattleScene, string.Empty);
		Utils.AssertNotNull (BattleView.Current);
		BattleView.Current.ForceStopWatching ();
	}
	
	public void OnBtnSwitchSceneClicked ()
	{
		// NOTE: May need to use time quantum when switch from city to map
		// When a user clicks the button of switching scene too quick, 
		// the scene may be switched to inveritable state

		//首次点击当前地图时，有可能不能即刻切换回城池场景，需要屏蔽此处的切换操作，等待切换成功后重置按钮
	
		if (!_switchSceneEnabled)
            return;
		// Cleared before switching so further clicks return early until MapMenuMediator re-enables
		// it on SceneLoaded.
		DisableSwitchSceneButton ();

		if (App.SceneMgr.IsInCityScene || App.SceneMgr.IsInBattleScene)
        {

			// In a realtime battle with running data, the map opens focused on the battle's tile,
			// with the unsigned x and y cast to int for the Coord. Otherwise the map opens with no
			// argument.
			if (null != BattleView.Current && (BattleView.RunEngineType.REALTIME == BattleView.Current.RunType) && null != BattleView.Current.RunningBattleData)
            {
				SceneMap.EnterArg v = new SceneMap.EnterArg();
				v.action = SceneMap.EnterArg.Action.FocusOnTile;
				uint x = BattleView.Current.RunningBattleData.x;
				uint y = BattleView.Current.RunningBattleData.y;
				v.coord = new Coord ((int)x, (int)y);
				
				GameUtils.SwitchToMapScene(v);
            }
            else
                GameUtils.SwitchToMapScene();
				


        }
        else if (App.SceneMgr.IsInMapScene)
        {
            GameUtils.SwitchToCityScene();
        }
        else if (App.SceneMgr.IsInOuterCityScene)
        {
            GameUtils.SwitchToCityScene();
        }
	}
	
	public void Switch2Map ()
	{
		// Does nothing if switching is blocked or the map is already showing; unlike the button,
		// it calls SceneMgr directly with no focus argument.
		if (!_switchSceneEnabled || App.SceneMgr.IsInMapScene)
			return;
		DisableSwitchSceneButton ();

		App.SceneMgr.SwitchToScene (SceneId.scn_map, null);
	}

	public void OnToggleBookmarkValueChanged ()
	{
		if (tglBookmark.value)
			App.GUIMgr.MainChrome.OpenBookmarkView (GUIViewId.BookmarkView);
		else
			App.GUIMgr.MainChrome.CloseBookmarkView ();
	}

    public void OnCollectAll()
    {
        CityProxy cp = App.ProxyMgr.CityProxy;
        int woodCollectable = cp.GetResCollectableOfType(CityProxy.ResType.WOOD);
        int silverCollectable = cp.GetResCollectableOfType(CityProxy.ResType.SILVER);
        int foodCollectable = cp.GetResCollectableOfType(CityProxy.ResType.FOOD);
        
        
        
        List<CityProxy.ResType> types = new List<CityProxy.ResType>();
        types.Add(CityProxy.ResType.FOOD);
        types.Add(CityProxy.ResType.SILVER);
        types.Add(CityProxy.ResType.WOOD);
        
        Dictionary<CityProxy.ResType, ResStatus> resDict = new Dictionary<CityProxy.ResType, ResStatus>();
        
        // fill full res list
        var fullCapacityList = new List<CityProxy.ResType>();
        foreach (CityProxy.ResType t in types)
        {
            ResStatus status = new ResStatus();
            status.capacity = cp.GetResourceCapacity(t);
            status.pre = cp.GetResource(t);
            status.collectable = cp.GetResCollectableOfType(t);
            
            resDict.Add(t, status);
            // A resource at or above capacity counts as full. For example, food at 500 of 500 is
            // listed, while silver at 200 of 1000 is not.
            if (status.pre >= status.capacity)
            {
                fullCapacityList.Add(t);
            }
        }
        
        if (fullCapacityList.Count > 0)
        {
            var resNameList = new List<string>();
            foreach (CityProxy.ResType t in fullCapacityList)
            {
                // Names come from keys built from the enum name, such as common.FOOD, and are
                // joined with commas into the toaster text.
                resNameList.Add(DI18n.T("common." + t.ToString()));
            }
            
            var p = new Dictionary<string, object>();
            p.Add("resourceTypeList", string.Join(",", resNameList.ToArray()));
            App.GUIMgr.ShowTextToaster(DI18n.T("popup.resources-at-full-capacity", p));
        }
        
        // With all three resources full, no collect request is sent. With one or two full, the
        // toaster shows and collection still goes ahead.
        if (fullCapacityList.Count >= types.Count)
        {
            return;
        }
        
        // Outer-city scenes collect for that view's city index; everywhere else, index 0 is used.
        var cityIndex = App.SceneMgr.IsInOuterCityScene ? OuterCityView.Current.outerCityIndex : 0;

        App.ProxyMgr.CityProxy.CollectAll(cityIndex, () =>
                                          {
            // Runs once the proxy reports collection done: re-reads each amount into cur, then
            // posts CollectResources with the type for every resource that went up. For example,
            // silver going from 200 to 350 posts SILVER, while unchanged food posts nothing.
            foreach (CityProxy.ResType type in types)
            {
                resDict[type].cur = cp.GetResource(type);
            }

            foreach (CityProxy.ResType type in types)
            {
                ResStatus status = resDict[type];
                if (status.cur > status.pre)
                {
                    App.EventMgr.Post(EventId.CollectResources, type);
                }
            }
        });
    }
}
