/*
 * Opens the research view at a chosen category, sends tab clicks and slot clicks back to the view
 * or to a dialog, and rebuilds the board when research, city, building or research-job data
 * changes. selectedIndex holds the current tab so that refreshes redraw the same category.
 */
using System;
using UnityEngine;

public class ResearchViewMediator : Mediator<ResearchView> {
    private int selectedIndex;

    public override void OnOpen(System.Object param) {
        base.OnOpen(param);

        // param may be an object array whose first item is a category name; if no category
        // matches, selectedIndex keeps its earlier value.
        object[] args = param as object[];
        if (null != args && args.Length > 0) {
            string defaultCat = args[0] as string;
            var categories = App.ProxyMgr.ResearchProxy.Categories;
            for (int i = 0; i < categories.Count; ++i) {
                if (defaultCat == categories[i]) {
                    selectedIndex = i;
                    break;
                }
            }
        }

        View.hdlToggleClicked = new Action<int>(SwitchToggle);
        View.hdlSlotClicked = new Action<ResearchGraphVO>(ShowResearchDialog);
        View.Init(App.ProxyMgr.ResearchProxy.Categories, selectedIndex);
        // ResetPosition reads the slots that Init placed through SetData, so it must come after
        // Init.
        View.ResetPosition();

        AddListener(EventId.ResearchDataReceived, OnResearchDataChanged);
        AddListener(EventId.CityReceived, OnCityDataChanged);
        AddListener(EventId.BuildingListReceived, OnBuildingDataChanged);
        AddListener(EventId.OneJobAdded, OnJobDataAddOrUpdated);
        AddListener(EventId.OneJobUpdated, OnJobDataAddOrUpdated);
        AddListener(EventId.OneJobRemoving, OnJobDataRemoved);
    }

    private void SwitchToggle(int idx) {
        selectedIndex = idx;
        View.SetData(idx);
        View.ResetPosition();
    }

    private void ShowResearchDialog(ResearchGraphVO vo) {
        App.GUIMgr.OpenDialog(GUIDialogId.ResearchInfo, vo);
    }

    /// <summary>
    /// Data refreshes rebuild the board without calling ResetPosition, unlike a tab switch.
    /// </summary>
    private void RefreshViewData() {
        View.SetData(selectedIndex);
    }

    private void OnResearchDataChanged(System.Object param) {
        RefreshViewData();
    }

    private void OnCityDataChanged(System.Object param) {
        RefreshViewData();
    }

    private void OnBuildingDataChanged(System.Object param) {
        RefreshViewData();
    }

    private void OnJobDataAddOrUpdated(System.Object param) {
        // Add and update events carry the job id, while the removing event carries the JobVO
        // itself.
        string jobId = param as string;
        JobVO vo = App.ProxyMgr.JobProxy.GetJobByJobID(jobId);
        if (vo.Type == JobVO.JobType.Research) {
            RefreshViewData();
        }
    }

    private void OnJobDataRemoved(System.Object param) {
        JobVO vo = param as JobVO;
        if (vo.Type == JobVO.JobType.Research) {
            RefreshViewData();
        }
    }
}
