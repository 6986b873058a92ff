/*
 * Builds the in-city building info panel and the menu entries that go with it. A caller passes the
 * building with SetData, then runs LoadSubBuildingInfoViewCor, which loads the basic info panel
 * and then the preface view as its child, and fires hdlAfterLoadSubViews once both exist.
 * GetMenuInfos turns the building and the assigned click handlers into menu entries, and the two
 * menu getters read from the loaded basic panel. OnDestroy unloads only the prefabs that were
 * actually loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ------------------------------------------------------------------ //
// View
// ------------------------------------------------------------------ //
public class BaseBuildingInfoView : GUIView, ICityInfoView
{
	[HideInInspector]
	public Action hdlInfoClicked;
	[HideInInspector]
	public Action hdlUpgradeClicked;
	[HideInInspector]
	public Action hdlCustomClicked;

    [HideInInspector]
    public BasicBuildingInfoView basicBuildingInfoView;
    [HideInInspector]
    public IBuildingPrefaceView prefaceView;

    public string prefaceViewPrefabName = "BasePrefaceView";

    /// <summary>
    /// 加载Sub BuildingInfoView后
    /// </summary>
    public Action hdlAfterLoadSubViews;
	
	private BuildingInfoDisplayVO building = null;


	/// <summary>
	/// Only stores the reference, so GetMenuInfos and OnUpdateBattleData read whatever state the
	/// object holds when they run.
	/// </summary>
	public void SetData(BuildingInfoDisplayVO building)
	{
		this.building = building;
	}

    /// <summary>
    /// The view is closed only when all three checks pass: the own city is in battle, a building is
    /// set, and its slot is 5.
    /// </summary>
    public void OnUpdateBattleData()
    {
        // 处于战斗中不能打开城内建筑界面
        if (App.ProxyMgr.BattleProxy.IsSelfCityInBattle() && building != null && building.slot == 5)
        {
            App.GUIMgr.MainChrome.CloseCityInfoView();
        }
    }
	
	/// <summary>
	/// 兼容Common Menu
	/// </summary>
	public virtual List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
	{
		// SetData must have been called first, since building is read without a null check. The
		// Info entry is always first.
		var list = new List<CityInfoMenu.CityInfoMenuItemInfo>();
		// Info按钮
        list.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.info",
            "icon_btn_info", hdlInfoClicked));

		// Upgrade 按钮
		if(building.lv > 0)
		{
            list.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.upgrade",
                "icon_btn_update", hdlUpgradeClicked));
		}
		else
		{
            list.Add(new CityInfoMenu.CityInfoMenuItemInfo("button.build",
                "icon_btn_build", hdlUpgradeClicked));
		}
		
        // custom
		if (hdlCustomClicked != null)
        {
            list.Add(new CityInfoMenu.CityInfoMenuItemInfo(building.customMenuName,
                building.customMenuImg, hdlCustomClicked, "CityInfoViewCustomButton"));
		}	
		
		return list;
	}
	
	/// <summary>
	/// Returns a valid value only after LoadSubBuildingInfoViewCor has set basicBuildingInfoView.
	/// </summary>
	public UnityEngine.Object GetMenuItemTemplate()
	{
		return basicBuildingInfoView.menuItemTemplate;
	}

    public GameObject GetMenuGo()
    {
        return basicBuildingInfoView.menuGo;
    }

    private IEnumerator LoadBasicBuildingInfoViewCor()
    {
        // Waits for the prefab to load, then instantiates it under this view and caches its
        // BasicBuildingInfoView component.
        GoLoader viewLoader = new GoLoader("BasicBuildingInfoView");
        yield return viewLoader.Load();
        GameObject view = GameObject.Instantiate(viewLoader.go) as GameObject;
        Utils.AddChildAndReset(gameObject, view, true, true);
        basicBuildingInfoView = view.GetComponent<BasicBuildingInfoView>();
    }

	public IEnumerator LoadSubBuildingInfoViewCor()
    {
        //加载基础信息面板prefab
        yield return LoadBasicBuildingInfoViewCor();

        // The prefab name can be changed per instance through prefaceViewPrefabName before loading
        // starts.
        GoLoader viewLoader = new GoLoader(prefaceViewPrefabName);
        yield return viewLoader.Load();
        GameObject view = GameObject.Instantiate(viewLoader.go) as GameObject;
        Utils.AddChildAndReset(basicBuildingInfoView.gameObject, view, true, true);
        prefaceView = view.GetComponent<IBuildingPrefaceView>();
        
        //通知Mediator
        hdlAfterLoadSubViews();
	}

	/// <summary>
	/// Sent by CityInfoMenu
	/// </summary>
	public void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount)
	{
	}

    void OnDestroy()
    {
        // Each unload matches a load that succeeded, checked through the component field that load
        // set.
        if (prefaceView != null)
        {
            App.ResMgr.Unload(prefaceViewPrefabName, typeof(GameObject));
        }

        if (basicBuildingInfoView != null)
        {
            App.ResMgr.Unload("BasicBuildingInfoView", typeof(GameObject));
        }
    }
}
