/*
 * Drives the troop training window for one camp building. It passes view actions to TroopProxy and
 * the job proxy, and refreshes the view when unit lists, job changes or heartbeats arrive. OnOpen
 * reads the building from its parameters and shows that building's troop either at once or after a
 * 0.5 second delay, optionally switching to the stats tab. While a training job for the same troop
 * exists, the train button opens the instant-finish dialog instead of training. The stats tab
 * merges troops at home, in march teams and in training into one per-level list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;
using GDSKit;

public class TroopTrainingMediator : Mediator<TroopTrainingView>
{
	/// <summary>
	/// Camp the window was opened for; its name selects the default troop through
	/// building_relatetroop.
	/// </summary>
	private BuildingInfoDisplayVO _currentBuilding;
    /// <summary>
    /// Troop name currently shown; clearing it lets the next category selection through the
    /// same-troop check.
    /// </summary>
    private string curTroop;

    /// <summary>
    /// When true, OnOpen shows the troop at once instead of after a delay.
    /// </summary>
    private bool isSwitchOpen;
	/// <summary>
	/// "stats" opens the window on the stats tab.
	/// </summary>
	private string openType = string.Empty;


	public override void OnRegister ()
	{
		base.OnRegister ();

        View.onCategorySelectHandler = OnCategorySelect;
        View.onSpeedUpHandler = Speedup;
        View.onToggleChangedHandler = OnToggleChanged;

        // Register Events.
        AddListener (EventId.UnitListReceived, OnUnitListReceived);
        AddListener(EventId.OneJobAdded, UpdateSelectAll);
        AddListener(EventId.OneJobUpdated, UpdateSelectAll);
        AddListener(EventId.OneJobRemoving, UpdateSelectAll);
        AddListener(EventId.OneBuildTrainTransportResearchJobRemoved, UpdateSelectAll);
        AddListener(EventId.HeartBeat, OnHeartBeat);
    }

    public override void OnRemove()
    {
        base.OnRemove ();
        View.OnRemove();
    }

    /// <summary>
    /// Coroutine wrapper so OnInitAll can run through a DelayTask.
    /// </summary>
    IEnumerator OnDelaySelectCatogary()
	{
		this.OnInitAll();
		yield break;
	}

	public void OnInitAll()
	{
		if (openType == "stats")
		{
            UIToggle[] tgls = View.swapButtons.GetComponentsInChildren<UIToggle>();
            foreach (var tgl in tgls)
            {
                if (tgl.name == "tglStats")
                {
                    tgl.value = true;
                    break;
                }
            }
        }
		else
        {
            // Selects the camp's troop, then registers tutorial triggers on the train and
            // instant-finish buttons from the first troop_stats row of that troop, so at least one
            // row must exist.
            View.OnCategorySelected(TroopProxy.TroopNameToType(building_relatetroop.GetInstance(_currentBuilding.name).troop_name));
            var trStat = troop_stats.Find(ts => ts.troop_name == building_relatetroop.GetInstance(_currentBuilding.name).troop_name);
            FTEMask.AddTrigger("TroopTrainingViewTrainButton_" + trStat[0].troop_name + "_" + trStat[0].troop_level, View.btnTrain.gameObject,5);
            FTEMask.AddTrigger("TroopTrainingViewSpeedUpButton_" + trStat[0].troop_name + "_" + trStat[0].troop_level, View.btnInstantFinish,5);
        }
	}


	public override void OnOpen (object param)
	{
        View.InitTroopCategoryLayout();

		// Index 1 holds the building, index 3 an optional open type and index 4 an optional switch
		// flag.
		object[] pms = param as object[];
	    _currentBuilding = pms[1] as BuildingInfoDisplayVO;
		if (pms.Length > 3)
		{
			openType = pms[3] as string;
		}
        if (pms.Length > 4) {
            isSwitchOpen = (bool)pms [4];
        }

        // Long press and click both route to the view's add and subtract steps.
        View.btnAdd.GetComponent<UILongPressButton>().OnLongPress = AddOneTroop;
        View.btnSubstract.GetComponent<UILongPressButton>().OnLongPress = RemoveOneTroop;
        UIEventListener.Get(View.btnAdd.gameObject).onClick = OnAddClick;
        UIEventListener.Get(View.btnSubstract.gameObject).onClick = OnSubClick;

		View.InitTextField();

        View.trainingHdl = OnTraining;
		View.instantTrainingHdl = OnInstantTrain;

		if (openType == "stats")
		{
            UIToggle[] tgls = View.swapButtons.GetComponentsInChildren<UIToggle>();
            foreach (var tgl in tgls)
            {
                if (tgl.name == "tglStats")
                {
                    tgl.value = true;
                    break;
                }
            }
        }
		
        if (isSwitchOpen)
        {
            OnInitAll();
        }
        else {
            View.OnUpdateCategoryButton(TroopProxy.TroopNameToType(building_relatetroop.GetInstance(_currentBuilding.name).troop_name));
            // Highlights the category button now and selects the troop half a second later.
            App.TaskMgr.Exec(new DelayTask(OnDelaySelectCatogary(), 0.5f));
        }
	}

	/// <summary>
	/// On the stats tab, the table is rebuilt and curTroop cleared. Otherwise the last shown troop
	/// is selected, or the camp's troop if none is set.
	/// </summary>
	public void OnToggleChanged()
	{
        if (View.statsSubpage.activeSelf)
        {
            RefreshTroopStats();
            curTroop = null;
        }
        else {
            View.OnCategorySelected(TroopProxy.TroopNameToType(curTroop ?? building_relatetroop.GetInstance(_currentBuilding.name).troop_name));
        }
    }

    /// <summary>
    /// Job changes refresh whichever tab is visible.
    /// </summary>
    void UpdateSelectAll(object obj)
    {
        if (View.statsSubpage.activeSelf)
        {
            RefreshTroopStats();
        }
        else {
            View.UpdateSelectAll(false);
        }
    }



    /// <summary>
    /// Builds one TroopVO per type and level from the home counts and indexes the same objects by
    /// lowercase name and level, so adding team and training quantities through the index also
    /// updates the list. An entry must already exist for each general's unit and each training job.
    /// Zero rows are dropped before sorting. Example: 10 at home, 5 in teams and 3 training give
    /// totalNum 18 and totalNumInArmy 5.
    /// </summary>
    public void RefreshTroopStats()
    {
        UInt64 totalNum = 0;
        UInt64 totalNumInArmy = 0;
        List<TroopVO> troops = new List<TroopVO>();
        Dictionary<string, Dictionary<int, TroopVO>> troopDict = new Dictionary<string, Dictionary<int, TroopVO>>();
        TroopVO troop;

        foreach (var typeTroopPair in App.ProxyMgr.TroopProxy.AvailableTroops)
        {
            foreach (var levelTroopPair in typeTroopPair.Value)
            {
                troop = new TroopVO();
                troop.troopType = typeTroopPair.Key;
                troop.troopName = typeTroopPair.Key.ToString().ToLower();
                troop.troopLevel = levelTroopPair.Key;
                troop.ownCount = levelTroopPair.Value;
                troops.Add(troop);
                totalNum += troop.ownCount;

                #region 一行解决
                if (!troopDict.ContainsKey(troop.troopName))
                {
                    troopDict.Add(troop.troopName, new Dictionary<int, TroopVO>());
                }
                troopDict[troop.troopName].Add(troop.troopLevel, troop);
                #endregion
            }
        }

        #region 统计军队里的兵

        List<MarchTeam> marchTeams = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam();
        foreach (MarchTeam team in marchTeams)
        {
            foreach (proto_structs.General general in team.generalList)
            {
                troopDict[general.unitType][general.unitLevel].inTeamCount += general.unitQty;
                troopDict[general.unitType][general.unitLevel].ownCount += general.unitQty;
                totalNumInArmy += general.unitQty;
                totalNum += general.unitQty;
            }
        }
        #endregion

        foreach (JobVO job in App.ProxyMgr.JobProxy.TrainingJobs)
        {
            JobVO.TrainingJobArgs ja = job.TrainingArgs;
            troopDict[ja.type][ja.level].ownCount += (UInt64)ja.quantity;
            totalNum += (UInt64)ja.quantity;
        }

        troops.RemoveAll((tvo) => tvo.ownCount == 0);
        troops.Sort(TroopVO.CompareTroopByLevel);
        View.SetStatsData(troops, (int)totalNum, (int)App.ProxyMgr.TroopProxy.TroopCapacity, (int)totalNumInArmy);
    }

    /// <summary>
    /// Reselecting the shown troop does nothing. Requirements are checked per level for a quantity
    /// of 1, and zero remaining training room is passed as hasBuildingRequestLack.
    /// </summary>
    void OnCategorySelect(string newTroop)
    {
        if (curTroop == newTroop) {
            return;
        }

        curTroop = newTroop;
        var trStatList = troop_stats.Find(ts => ts.troop_name == curTroop);
        var dic = GetCheckResults(trStatList);
        bool hasBuildingRequestLack = App.ProxyMgr.TroopProxy.MaxTrainingNumber == 0;
        View.SetTroopInfoData(hasBuildingRequestLack, trStatList, dic, App.ProxyMgr.TroopProxy.LevelDic(TroopProxy.TroopNameToType(curTroop)));
    }

    Dictionary<int, RequirementProxy.CheckResult> GetCheckResults(List<troop_stats> troopStats)
    {
        Dictionary<int, RequirementProxy.CheckResult> dict = new Dictionary<int, RequirementProxy.CheckResult>();
        foreach (var ts in troopStats) {
            dict.Add(ts.troop_level, App.ProxyMgr.RequirementProxy.CheckTrainingReq(ts.troop_name, ts.troop_level, 1));
        }

        return dict;
    }

	private void OnUnitListReceived(object param)
	{
        OnToggleChanged();
	}

    void OnTraining(troop_stats troopStat, int count)
    {
        if (App.SoundMgr != null) {
            App.SoundMgr.Play ("se_city_trooptraining");
        }

        // Any training job for this troop name, at any level, blocks new training; the last match
        // found is given to the instant-finish dialog.
        JobVO job = null;
        foreach (var pair in App.ProxyMgr.JobProxy.Jobs) {
            if (pair.Value.Type == JobVO.JobType.Training && pair.Value.TrainingArgs.type == troopStat.troop_name) {
                job = pair.Value;
            }
        }

        if (job != null) {
            App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, 
                new Tupple<string, System.Action>(job.JobID, null), 
                null, null, GUIMgr.GUIDialogWaitOption.Inherited);

            return;
        }

        App.ProxyMgr.TroopProxy.TrainUnit(troopStat.troop_name, troopStat.troop_level, (UInt64)count);
    }

    void OnInstantTrain(troop_stats troopStat, int count)
    {
        // The callback is passed as the success callback of the instant-training request.
        App.ProxyMgr.TroopProxy.InstantTrainUnit (troopStat.troop_name, troopStat.troop_level, (UInt64)count, () => {
            View.UpdateSelectAll(true);
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.train_job_finish"));
            App.SoundMgr.Play("se_other_instant");
        });
    }

    int GetAvailableTroopTrainingCount(troop_stats troopStats)
    {
        return (int) App.ProxyMgr.TroopProxy.GetAvailableTroopTrainingCount (troopStats);
    }
		
	private void AddOneTroop(bool isPressed)
	{
		// Only the pressed state adds one.
		if (isPressed) {
            View.OnAddClick();
		}
	}

	private void RemoveOneTroop(bool isPressed)
	{
		if (isPressed) {
			View.OnSubstractClick();
		}
	}

    void OnAddClick(GameObject go)
    {
        View.OnAddClick();
    }

    void OnSubClick(GameObject go)
    {
        View.OnSubstractClick();
    }

    void OnHeartBeat(object param)
    {
        // Refreshes only while the view reports a current troop in training.
        if (View.IsCurTroopTraining() != null) {
            View.UpdateSelectAll(true);
        }
    }

    /// <summary>
    /// Acts on the first training job matching the shown troop's name and level: free speedups are
    /// requested directly, and others open the instant-finish dialog.
    /// </summary>
    void Speedup()
    {
        foreach (JobVO job in App.ProxyMgr.JobProxy.Jobs.Values) {
            if (job.Type ==  JobVO.JobType.Training &&
                job.TrainingArgs.type == View.curTroopStat.troop_name &&
                job.TrainingArgs.level == View.curTroopStat.troop_level) {
                if (job.FreeSpeedup) {
                    App.ProxyMgr.JobProxy.RequestInstantJob(job.JobID);
                }
                else {
                    App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, 
                        new Tupple<string, System.Action>(job.JobID, null), 
                        null, null, GUIMgr.GUIDialogWaitOption.Inherited);
                }

                return;
            }
        }
    }
}
