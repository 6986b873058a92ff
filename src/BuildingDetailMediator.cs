/*
 * Runs the building detail dialog for one city slot. OnOpen reads the slot id and an info-only
 * flag, wires the view's buttons and builds a ViewModel through RefreshData. That model picks one
 * of four layouts (Info, Build, Upgrade, CancelOrSpeedUp) from the building level and the job
 * list. Job add/update events and every heartbeat go through UpdateView, which rebuilds the model
 * when the level or layout changes and otherwise only refreshes the countdown of an active job.
 * Button handlers start upgrades, instant builds and speed-ups through the proxies and refresh on
 * success; building, curVM and the two busy flags are shared across these paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingDetailMediator : Mediator<BuildingDetailView>
{

    /// <summary>
    /// Set by RefreshData, which OnOpen calls before returning; every handler reads this copy.
    /// </summary>
    private proto_structs.Building building;
    private uint slotId;
    /// <summary>
    /// When true the dialog shows the Info layout regardless of level or jobs.
    /// </summary>
    private bool showInfo;
    /// <summary>
    /// Used for every layout but Info, which takes smallSize; applied only on full rebuilds.
    /// </summary>
    private Vector2 largeSize = new Vector2(1310, 782);
    private Vector2 smallSize = new Vector2(1310, 670);
    /// <summary>
    /// True only during OnOpen's first RefreshData, so an unmet requirement is displayed there
    /// instead of closing the dialog at once.
    /// </summary>
    private bool isInitializing;
    /// <summary>
    /// Blocks repeated instant-upgrade clicks until a success, failure or cancel callback clears
    /// it.
    /// </summary>
    private bool isRequesting;
    /// <summary>
    /// Model last handed to the view; light refreshes change it in place.
    /// </summary>
    private BuildingDetailView.ViewModel curVM;

    public BuildingDetailMediator ()
    {
        // optional to add constructor
    }

    public override void OnRegister ()
    {
        base.OnRegister ();
        // Job events carry a job id and only building jobs cause an update, while the heartbeat
        // updates unconditionally to tick the countdown.
        AddListener(EventId.OneJobAdded, UpdateBuildingJob);
        AddListener(EventId.OneJobUpdated, UpdateBuildingJob);
        AddListener(EventId.HeartBeat, OnHeartBeat);
    }

    private void UpdateBuildingJob(object param) {
        string jobId = param as string;
        if (App.ProxyMgr.JobProxy.Jobs.ContainsKey(jobId)) {
            JobVO job = App.ProxyMgr.JobProxy.Jobs[jobId];
            if (JobProxy.IsBuildingJob(job.Type)) {
                UpdateView();
            }
        }
    }

    private void OnHeartBeat(object param) {
        UpdateView();
    }

    public override void OnOpen (object param)
    {
        base.OnOpen (param);
        isInitializing = true;
        // The parameter must be a Tupple<uint, bool> of slot and showInfo, as sent by the building
        // info panel; any other type makes the cast throw.
        Tupple<uint, bool> wrap = (Tupple<uint, bool>)param;
        slotId = wrap.Item1;
        showInfo = wrap.Item2;
        // Handlers are attached before the first RefreshData so they are in place when SetData
        // runs.
        View.hdlBtnBuildClicked = OnBtnBuildClicked;
        View.hdlInstantClicked = OnBtnInstanceClicked;
        View.hdlSpeedUpClicked = OnBtnSpeedUpClicked;
        View.hdlFreeSpeedUpClicked = OnBtnFreeSpeedUpClicked;
        View.hdlMoreInfoClicked = OnBtnMoreInfoClicked;
        RefreshData(true);
        isInitializing = false;
    }

    private void OnBtnBuildClicked() {
        JobVO upgrading = null;
        // Looks for a job of this slot's job type on a different slot; when one exists the player
        // is sent to InstantFinish for it instead of starting another. A job on this very slot
        // does not count.
        JobVO.JobType jobType = OuterCityProxy.GetSlotJobType(building.slot);
        foreach (KeyValuePair<string, JobVO> e in App.ProxyMgr.JobProxy.Jobs){
            JobVO job = e.Value;
            if (job.Type == jobType){
                uint slotId = job.GetSlotId();
                if(slotId != building.slot){
                    upgrading = job;
                    break;
                }
            }
        }

        if (upgrading == null) {
            // On success the model is rebuilt, which switches to CancelOrSpeedUp once the new job
            // appears in the job list.
            DoUpgradeBuilding(false, delegate {
                RefreshData(true);
            });
        } else {
            uint slotId = upgrading.GetSlotId();
            if(slotId != building.slot){
                App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, new Tupple<string, Action>(upgrading.JobID, null), null, null);
            }
        }
    }

    private void DoUpgradeBuilding(bool isInstant, 
        SocketMgr.SuccessCallback successCallback = null, 
        SocketMgr.FailCallbak failCallback = null, 
        Action cancelCallback = null) {

        // The fortress warning applies when this upgrade would reach the configured protection
        // level while the city is protected: with a parameter of 6, a level 5 fortress under
        // protection gets DoubleConfirm instead of a direct upgrade.
        bool isBeginnerProtectionFortressLevel = false;
        if (building.name == BuildingType.Fortress.ToString().ToLower()) {
            // uint.Parse throws if the parameter value is not an unsigned number.
            uint foritressLevel = uint.Parse(GDSKit.parameter.GetInstance("new_player_protection_fortress_level").parameter_value);
            isBeginnerProtectionFortressLevel = (building.level == foritressLevel - 1 && App.ProxyMgr.CityProxy.IsUnderProtection(true));
        }

        // Captures isInstant and the callbacks so the same action can run now or later from the
        // confirmation dialog.
        Action upgradeBuildingAction = () => {
            if (isInstant) {
                App.ProxyMgr.CityProxy.InstanceUpgradeBuilding(building.slot, successCallback, failCallback);
            } else {
                App.ProxyMgr.CityProxy.UpgradeBuilding(building.slot, successCallback, failCallback);
            }
        };

        // A no-op default, so the DoubleConfirm tuple never carries a null cancel action.
        if(cancelCallback == null) cancelCallback = ()=>{};
        if (isBeginnerProtectionFortressLevel) {
            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm,new Tupple<string, Action, Action>(DI18n.T("popup.beginner_protection.fortress_level_limit"), 
                upgradeBuildingAction,
                cancelCallback
                ), null, null);
        } else {
            upgradeBuildingAction();
        } 
    }

    private void OnBtnInstanceClicked() {
        // Ignores clicks while an instant upgrade is in flight.
        if (isRequesting) {return;}

        // Requirements are checked for the next level; when the result is not exchangeable the
        // click does nothing.
        RequirementProxy.CheckResult checkRet = App.ProxyMgr.RequirementProxy.CheckBuildingReq(building.name, (int)building.level + 1);
        if (!checkRet.IsExchangeable) {
            return;
        } else {
            // Set before the request and cleared on success, failure and cancel; the cancel path
            // matters because the fortress confirmation can be dismissed without any request being
            // sent.
            isRequesting = true;
            DoUpgradeBuilding(true, delegate {
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.upgrade_job_finish"));
                App.SoundMgr.Play("se_other_instant");
                RefreshData(true);
                isRequesting = false;
            }, delegate {
                isRequesting = false;
            }, delegate {
                isRequesting = false;
            });
        }
    }

    private void OnBtnSpeedUpClicked() {
        JobVO job = GetAssociatedJob();
        if (job != null) {
            // InstantFinish gets the job id and a callback that rebuilds the model.
            App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, new Tupple<string, Action>(job.JobID, ()=>{
                RefreshData(true);
            }), null, null);
        }
    }

    private void OnBtnFreeSpeedUpClicked() {
        JobVO job = GetAssociatedJob();
        if (job != null) {
            // The model is rebuilt only on success; the failure callback is null.
            App.ProxyMgr.JobProxy.RequestInstantJob(job.JobID, delegate {
                if(this != null){
                    RefreshData(true);
                }
            }, null);
        }
    }

    private void OnBtnMoreInfoClicked() {
        App.GUIMgr.OpenDialog(GUIDialogId.BuildingLevelInfo, building.slot, null, null);
    }

    private void UpdateView() {
        // Events can still arrive after the view's object is gone; nothing is updated then.
        if(null == gameObject) {
            return;
        }
        // A full rebuild happens when there is no model yet, when the stored level differs (a
        // build finishing from 3 to 4), or when the layout no longer matches (a job starting turns
        // Upgrade into CancelOrSpeedUp). Otherwise only CancelOrSpeedUp is refreshed; other
        // unchanged layouts are left alone.
        if(curVM == null) {
            RefreshData(true);
        }else if (curVM.buildingLevel != building.level) {
            RefreshData(true);
        } else if (GetViewModelType() != curVM.type) {
            RefreshData(true);
        } else if (curVM.type == BuildingDetailView.Type.CancelOrSpeedUp) {
            // Light refresh first; the countdown is then written straight to the label after
            // SetData, showing the job's remaining time, or nothing once the job is gone.
            RefreshData(false);
            if (null != App.ProxyMgr && null != App.ProxyMgr.JobProxy) {
                JobVO job = App.ProxyMgr.JobProxy.GetJobBySlotId(curVM.building.slot);
                if (job != null) {
                    View.lblTime.text = TimeFormatter.FormatH2M2S2Trim(job.TimeRemain);
                } else {
                    View.lblTime.text = string.Empty;
                }
            }
        }
    }

    private BuildingDetailView.Type GetViewModelType() {
        Utils.AssertNotNull(building);
        // Order decides the layout. Info mode or the level 25 cap wins even while a job runs. An
        // own job comes next, so a level 0 slot under construction gets CancelOrSpeedUp rather
        // than Build. Level 0 gives Build and anything else Upgrade.
        if (showInfo || building.level >= 25) {
            return BuildingDetailView.Type.Info;
        } else if (IsSelfUpgrading()) {
            return BuildingDetailView.Type.CancelOrSpeedUp;
        } else if (building.level == 0) {
            return BuildingDetailView.Type.Build;
        } else {
            return BuildingDetailView.Type.Upgrade;
        }
    }

    /// <summary>
    /// True when any job of this slot's job type targets this slot; same search as
    /// GetAssociatedJob.
    /// </summary>
    private bool IsSelfUpgrading() {
        JobVO.JobType jobType = OuterCityProxy.GetSlotJobType(building.slot);
        foreach (KeyValuePair<string, JobVO> e in App.ProxyMgr.JobProxy.Jobs){
            if (jobType == e.Value.Type) {
                uint slotId = e.Value.GetSlotId();
                if(slotId == building.slot){
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first job of the slot's job type on this slot in the enumeration order of Jobs,
    /// or null.
    /// </summary>
    private JobVO GetAssociatedJob() {
        JobVO.JobType jobType = OuterCityProxy.GetSlotJobType(building.slot);
        foreach (KeyValuePair<string, JobVO> e in App.ProxyMgr.JobProxy.Jobs){
            if (jobType == e.Value.Type) {
                uint slotId = e.Value.GetSlotId();
                if(slotId == building.slot){
                    return e.Value;
                }
            }
        }
        return null;
    }

    private void RefreshData(bool recreateAll) {
        // Reloads the building by slot on every refresh, so the layout follows the proxy's current
        // state.
        building = App.ProxyMgr.CityProxy.GetBuilding(slotId);
        int curLevel = (int)building.level;
        int maxLevel = 25;
        // Next level is capped at 25: level 24 gives 25 and level 25 also gives 25, though that
        // level takes the Info layout, which uses curLevel.
        int nextLevel = Mathf.Clamp(curLevel + 1, 0, maxLevel);
        // A full rebuild creates a new model and drops cached tips and requirements; a light
        // refresh resets only the show flags and ruby, so the setters below reuse cached lists.
        if (recreateAll) {
            curVM = new BuildingDetailView.ViewModel();
            curVM.building = building;
            curVM.buildingLevel = building.level;
        } else {
            ResetVM(curVM);
        }
        //indicate that I'm the freshest data
        curVM.recreateAll = recreateAll;
        curVM.type = GetViewModelType();

        // Each layout switches on its own sections. Info shows current-level tips and icon. Build
        // shows first-level tips, requirements, cost and icon. Upgrade shows next-level benefits,
        // requirements and cost. CancelOrSpeedUp shows benefits, or unlock tips for a first build,
        // plus the free speed-up flag.
        if(curVM.type == BuildingDetailView.Type.Info) {
            SetShowUnlock(recreateAll, curLevel);
            SetShowBuildingIcon();
        } else if(curVM.type == BuildingDetailView.Type.Build) {
            SetShowUnlock(recreateAll, nextLevel);
            SetShowRequirement(recreateAll, nextLevel);
            SetShowBuildActions(nextLevel);
            SetShowBuildingIcon();
        } else if(curVM.type == BuildingDetailView.Type.Upgrade) {
            SetShowNextLevelBenefit(recreateAll, curLevel);
            SetShowRequirement(recreateAll, nextLevel);
            SetShowBuildActions(nextLevel);
        } else if(curVM.type == BuildingDetailView.Type.CancelOrSpeedUp) {
            if (curLevel > 0) {
                SetShowNextLevelBenefit(recreateAll, curLevel);
            } else {
                SetShowUnlock(recreateAll, nextLevel);
                SetShowBuildingIcon();
            }
            SetShowJobActions();
        } else {
            throw new System.NotSupportedException();
        }

        // After opening, a full rebuild whose shown requirements are not exchangeable closes the
        // dialog instead of displaying it; light refreshes never close it.
        if (!isInitializing && recreateAll && curVM.showRequirement && !curVM.requirement.IsExchangeable) {
            CloseSelf();
        } else {
            View.SetData(curVM);
        }

        // Resizes only on full rebuilds: Info uses the shorter height and all other layouts the
        // taller one.
        if (recreateAll) {
            if (curVM.type == BuildingDetailView.Type.Info) {
                ResizeSelf(smallSize);
            } else {
                ResizeSelf(largeSize);
            }
        }
    }

    private void ResizeSelf(Vector2 newSize) {
        // The anchor is resized and laid out first, then the current dialog's template recomputes
        // its content size.
        GUIAnchor anchor = gameObject.GetComponent<GUIAnchor>();
        if (null != anchor) {
            anchor.Size = newSize;
            anchor.ForceUpdateLayouts();
        }
        GUIMgr.GUIDialogItem dialog = App.GUIMgr.GetCurrentDialog();
        if(dialog != null) {
            App.GUIMgr.GetCurrentDialog().template.UpdateContentSize();
        }
    }

    private void ResetVM(BuildingDetailView.ViewModel vm) {
        // Clears the flags and ruby that the setters turn back on; cached unlocktips, requirement
        // and jumpHooks stay for reuse.
        vm.freeSpeedUp = false;
        vm.showRequirement = false;
        vm.showUnlock = false;
        vm.showBuildingIcon = false;
        vm.ruby = 0;
    }
		
    private void SetShowUnlock(bool recreateAll, int level) {
        curVM.showUnlock = true;
        // Tips are rebuilt on a full refresh or when none are cached: the level's info tips first,
        // then what that level unlocks.
        if (recreateAll || curVM.unlocktips == null) {
            List<UnlockTipVO> result = new List<UnlockTipVO>();
            List<UnlockTipVO> gdsTips = BuildingDetailUtils.GetGDSTips(building.name, level);
            result.AddRange(gdsTips);
            List<UnlockTipVO> unlockTips = BuildingDetailUtils.GetUnlockTips(building.name, level);
            result.AddRange(unlockTips);
            curVM.unlocktips = result;
        }
    }

    private void SetShowNextLevelBenefit(bool recreateAll, int curLevel) {
        curVM.showUnlock = true;
        // Benefit tips compare curLevel with curLevel + 1 and are followed by what curLevel + 1
        // unlocks; at level 4 this lists the 4-to-5 gains, then level 5 unlocks.
        if (recreateAll || curVM.unlocktips == null) {
            List<UnlockTipVO> result = new List<UnlockTipVO>();

            //add gds final benefit
            List<UnlockTipVO> gdsTips = BuildingDetailUtils.GetNextLvGDSTips(building.name, curLevel);
            result.AddRange(gdsTips);

            //next unlock
            List<UnlockTipVO> nextUnlockTips = BuildingDetailUtils.GetUnlockTips(building.name, curLevel + 1);
            result.AddRange(nextUnlockTips);

            curVM.unlocktips = result;
        }
    }
		
    private void SetShowRequirement(bool recreateAll, int nextLevel) {
        curVM.showRequirement = true;
        if (recreateAll || curVM.requirement == null) {
            // The requirement result and its jump hooks are built together, so hooks stay
            // index-aligned with result.dependencies.
            RequirementProxy.CheckResult result = App.ProxyMgr.RequirementProxy.CheckBuildingReq(building.name, nextLevel);
            curVM.requirement = result;
            curVM.jumpHooks = CreateJumpHooks(result);
        }
    }
		
    private void SetShowBuildingIcon() {
        curVM.showBuildingIcon = true;
    }

    private void SetShowBuildActions(int nextLevel) {
        GDSKit.city_building gds = App.GDSMgr.Getcity_building(building.name, nextLevel);
        double buildSpeedBuff = App.ProxyMgr.BuffDataProxy.GetBuff(new string[]{"build"});
        // need_time is divided by one plus the build buff and by 1000, rounded up, with a floor of
        // 1: need_time 90000 with buff 0.5 gives 60, and need_time 500 with no buff gives 0.5,
        // which becomes 1.
        curVM.time = Mathf.Max((int)Math.Ceiling(gds.need_time / (1 + buildSpeedBuff) / 1000), 1);
        curVM.ruby = App.ProxyMgr.CityProxy.GetInstantBuildRuby(building.name, nextLevel);
    }

    private void SetShowJobActions() {
        JobVO job = GetAssociatedJob();
        if (job != null) {
            // Without a job the flag stays false, from ResetVM or the new model.
            curVM.freeSpeedUp = job.FreeSpeedup;
        }
    }

    private List<Tupple<bool, EventDelegate.Callback>> CreateJumpHooks(RequirementProxy.CheckResult result) {
        List<Tupple<bool,EventDelegate.Callback>> ret = new List<Tupple<bool,EventDelegate.Callback>>();
        // One hook per dependency, in the same order. Met ones get (false, null) and an unmet
        // building dependency gets a clickable hook. Unmet player level, research, resource and
        // troop dependencies are not clickable, and any other type throws.
        foreach(RequirementProxy.CheckResult.DependencyStatus dep in result.dependencies) {
            Tupple<bool, EventDelegate.Callback> hook = new Tupple<bool, EventDelegate.Callback>(false, null); 
            if(!dep.isOk) {
                switch(dep.dependency.type) {
                    case RequirementProxy.Dependency.DepType.BUILDING:
                        hook.Item1 = true;
                        hook.Item2 = delegate () {
                            // Acts only in the city or outer city scene: finds the player's
                            // highest-level building of the required name, closes this dialog and
                            // posts a click on that building's slot.
                            if (App.SceneMgr.IsInCityScene || App.SceneMgr.IsInOuterCityScene) {
                                proto_structs.Building b = App.ProxyMgr.CityProxy.MaxSelfBuildingLevel(dep.dependency.name);
                                if (b != null) {
                                    CloseSelf();
                                    App.EventMgr.Post(EventId.CityViewInteractiveClickTheSlot, Convert.ToInt32(b.slot));
                                }
                            }
                        };
                        break;
                    case RequirementProxy.Dependency.DepType.PLAYER_LEVEL:
                    case RequirementProxy.Dependency.DepType.RESEARCH:
                    case RequirementProxy.Dependency.DepType.RESOURCE:
                    case RequirementProxy.Dependency.DepType.TROOP:
                        break;
                    default:
                        throw new System.NotSupportedException();
                }
            }
            ret.Add(hook);
        }
        return ret;
    }

    private void CloseSelf() {
        // Closes this dialog without its animation, waiting only for the animation lock.
        GUIMgr.GUIDialogCloseRequest closeRequest = new GUIMgr.GUIDialogCloseRequest();
        closeRequest.dialogId = GUIDialogId.BuildingDetail;
        closeRequest.waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly;
        closeRequest.playAnim = false;
        App.GUIMgr.CloseDialog(closeRequest);
    }
}
