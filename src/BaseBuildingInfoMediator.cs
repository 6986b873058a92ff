/*
 * Backs a building info panel. On open it takes a BuildingInfoDisplayVO from the parameter array
 * and hands it to the view. Once the view reports its subviews loaded, it fills the basic texts
 * and wires the info, upgrade, custom and centre buttons. Every button action goes through
 * App.GUIMgr.TriggerSingleClick, and several close the city info view after opening a dialog or
 * menu. Custom and centre actions may name a public parameterless method, which is looked up on
 * the runtime type by reflection, so the public methods below are the callable building actions.
 * Battle data updates are forwarded to the view while the mediator is registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class BaseBuildingInfoMediator<T> : Mediator<T> where T : BaseBuildingInfoView {
    /// <summary>
    /// Display data from the last OnOpen; the custom UI click passes this field to OpenEventMenu,
    /// not the method argument.
    /// </summary>
    private BuildingInfoDisplayVO vo;
    public BaseBuildingInfoMediator (){
        //optional to add constructor
    }

    public override void OnRegister () {
        base.OnRegister ();
        AddListener(EventId.BattleDataUpdated, OnBattleDataUpdated);
    }

    void OnBattleDataUpdated(object param) {
        View.OnUpdateBattleData();
    }

	public override void OnOpen(object param){
        // The parameter must be an object array whose index 1 holds the display VO; index 0 is not
        // read here.
        object[] paramArray = param as object[];

        //这个值只在city里用到 拿数据的比较蛋疼 必须传过来 所以就弄了个arr来传
        vo = paramArray[1] as BuildingInfoDisplayVO;

		View.SetData(vo);
        // Text and button wiring wait for the view's subviews, and the callback reads the vo field
        // at the moment it runs.
        View.hdlAfterLoadSubViews = ()=>{
            AfterLoadSubview(vo);
        };
	}

    public virtual void AfterLoadSubview(BuildingInfoDisplayVO building) {
        // A null centerBtnName gives null button text instead of a translation; the level becomes
        // a string by concatenation.
        string nextText = building.centerBtnName !=null ?  DI18n.T(building.centerBtnName) : null;
        View.basicBuildingInfoView.SetTexts(building.name, building.lv+string.Empty, nextText);

        View.hdlInfoClicked = ()=>{
            App.GUIMgr.TriggerSingleClick(GUIMgr.SingleClickTriggerType.BuildingMenuClicked, ()=>{
                // Item2 = true makes BuildingDetailMediator use its Info layout; the upgrade
                // button below passes false.
                App.GUIMgr.OpenDialog(GUIDialogId.BuildingDetail, new Tupple<uint, bool>() {
                    Item1 = building.slot,
                    Item2 = true }, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
                App.GUIMgr.MainChrome.CloseCityInfoView();
            });
        };

        View.hdlUpgradeClicked = ()=>{
            App.GUIMgr.TriggerSingleClick(GUIMgr.SingleClickTriggerType.BuildingMenuClicked, ()=>{
                // Level 25 is the same cap BuildingDetailMediator uses; at or above it only a
                // limit message is shown and the city info view stays open.
                if (building.lv >= 25) {
                    App.GUIMgr.OpenConfirmation(DI18n.T("popup.building_level_limit"), null);
                } else {
                    App.GUIMgr.OpenDialog(GUIDialogId.BuildingDetail, new Tupple<uint, bool>() {
                        Item1 = building.slot,
                        Item2 = false }, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
                    App.GUIMgr.MainChrome.CloseCityInfoView();
                }
            });
        };


        // custom UI or Dialog
        if (building.customMenuUIID!=default(GUIViewId)) {
            // Each of the three custom blocks assigns hdlCustomClicked, so when several are
            // configured the last matching one wins: a handler string beats a dialog id, which
            // beats a UI id.
            View.hdlCustomClicked = ()=>{
                App.GUIMgr.TriggerSingleClick (GUIMgr.SingleClickTriggerType.BuildingMenuClicked, () => {
                    App.GUIMgr.MainChrome.OpenEventMenu (new object[] {
                        building.customMenuUIID, vo
                    });
                    App.GUIMgr.MainChrome.CloseCityInfoView ();
                });
            };
        }

        if (building.customMenuDID!=default(GUIDialogId)) {
            View.hdlCustomClicked = ()=>{
                App.GUIMgr.TriggerSingleClick (GUIMgr.SingleClickTriggerType.BuildingMenuClicked, () => {
                    App.GUIMgr.OpenDialog (building.customMenuDID, null, 
                        null, 
                        null, GUIMgr.GUIDialogWaitOption.Inherited);
                    App.GUIMgr.MainChrome.CloseCityInfoView ();
                });
            };
        } 


        // custom function  
        if(!string.IsNullOrEmpty(building.handler)) {
            View.hdlCustomClicked = ()=>{
                App.GUIMgr.TriggerSingleClick(GUIMgr.SingleClickTriggerType.BuildingMenuClicked, ()=>{
                    // The handler string is split on '.' and its second segment is the method
                    // name, e.g. "Any.OpenResearchView" calls OpenResearchView; GetMethod(string)
                    // finds only public methods and Invoke passes no arguments, so a string
                    // without a dot or an unknown name throws.
                    string methodName = building.handler.Split('.')[1];
                    MethodInfo method = this.GetType().GetMethod(methodName);
                    method.Invoke(this, null);
                });
            };
        } 


        if (!string.IsNullOrEmpty(building.centerBtnHandler)){
            View.basicBuildingInfoView.hdlCenterBtnClicked = ()=>{
                App.GUIMgr.TriggerSingleClick(GUIMgr.SingleClickTriggerType.BuildingMenuClicked, ()=>{
                    // Same reflection lookup as the custom handler, for the centre button.
                    string methodName = building.centerBtnHandler.Split('.')[1];
                    MethodInfo method = this.GetType().GetMethod(methodName);
                    method.Invoke(this, null);
                });
            };
        }
        

    }

    public void OpenSquardCenter() {
        // MainChrome.Hide() and Show() are both evaluated as arguments before OpenDialog runs; the
        // dialog receives their return values.
        App.GUIMgr.OpenDialog(GUIDialogId.SquadCenter, 0u, 
            App.GUIMgr.MainChrome.Hide(), 
            App.GUIMgr.MainChrome.Show(), GUIMgr.GUIDialogWaitOption.Inherited);
    }

    public void OpenGeneralManageView() {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.GeneralView, null, false});
    }

	/// <summary>
	/// The info view closes in both branches; without an alliance the player is guided to join one
	/// instead of seeing the members menu.
	/// </summary>
	public void OpenAllianceMembersView() {
        App.GUIMgr.MainChrome.CloseCityInfoView();

        if (App.ProxyMgr.AllianceProxy.HasAlliance()) {
             App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.AllianceView, null, false, AllianceFuncMenuId.Members});    
        } else {
            App.ProxyMgr.PlayerProxy.GuideToJoinAlliance();
        }
    }

	public void OpenResearchView() {
        App.GUIMgr.MainChrome.CloseCityInfoView();
        App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.ResearchView});
    }

    public void ReconstructionOutCity() {
        // Does nothing outside the outer city scene.
        if (App.SceneMgr.IsInOuterCityScene) {
            // 先检查一下队列 看看是否占用了
            List<JobVO> jobs = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.SatelliteCityBuilding);

            // Stays true only when no satellite-city building job maps to the outer city on
            // screen; e.g. current index 2 with jobs in cities 1 and 2 sets it false, and the
            // player gets the cannot-rebuild message instead of the item dialog.
            bool isSameCity = true;

            int currOuterCityIndex = OuterCityView.Current.outerCityIndex;

            for(int i = 0; i < jobs.Count; i++){
                JobVO job = jobs[i];
                uint slotId = job.GetSlotId();
                int cityIndex = App.ProxyMgr.OuterCityProxy.SlotIDToCityIndex(slotId);
                if (cityIndex == currOuterCityIndex) {
                    isSameCity = false;
                }
            }

            if (isSameCity) {
                App.GUIMgr.OpenDialog(GUIDialogId.ItemConsumeDialog, currOuterCityIndex, 
                    null, null, GUIMgr.GUIDialogWaitOption.Inherited);
            } else {
                App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, 
                    DI18n.T("popup.cannot_rebuild_buidling_secondarycity"),
                    null, 
                    null, GUIMgr.GUIDialogWaitOption.Inherited);   
            }

        }
    }



}
