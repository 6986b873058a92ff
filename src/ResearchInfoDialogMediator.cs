/*
 * Drives the research detail dialog for one item. OnOpen copies the next-level definition, level,
 * cap and name from the ResearchGraphVO it is given, works out the job state and passes both to
 * the view. The building, job, city, research and heartbeat listeners all route to UpdateView,
 * which re-reads the level, recomputes the state and refreshes the view. The two buttons send a
 * normal or instant upgrade, or open speed-up handling, depending on whether no research job, this
 * item's job or another item's job is running.
 */
using System;
using common;
using GDSKit;
using proto_structs;

public class ResearchInfoDialogMediator : Mediator<ResearchInfoDialog> {
  ResearchInfoDialog.ResearchJobState state;             //工作狀態
  private string jobId = string.Empty;                    //研究的JobId
  private string researchName = string.Empty;             //研究完成時指定的名稱
  GDSKit.research mdata;                                  //研究的資料
  int ResearchLv;                                         //下一等級的等級
  int maxLv;                                              //研究的最大等級
  JobVO job;                                              //Job資料
  /// <summary>
  /// Set before an instant request is sent and cleared in its success callback, so repeated clicks
  /// send no second request while one is pending.
  /// </summary>
  bool isSendInstanceMessage = false;        //是否已經發送過即時完成

  public override void OnRegister() {
    base.OnRegister();
    //建築監聽事件
    AddListener(EventId.BuildingListReceived, OnBuildingDataChange);
    AddListener(EventId.ResBuildingUpdated, OnBuildingDataChange);
    //Job增修監聽事件
    AddListener(EventId.OneJobAdded, OnJobDataChange);
    AddListener(EventId.OneJobRemoving, OnJobDataChange);
    AddListener(EventId.OneJobUpdated, OnJobDataChange);
    //城市資料
    AddListener(EventId.CityReceived, OnCityDataChange);
    //研究資料
    AddListener(EventId.ResearchDataReceived, OnResearchDataChange);
    //心跳
    AddListener(EventId.HeartBeat, HeartBeat);
  }

  public override void OnOpen(object param) {
    base.OnOpen(param);

    //工作狀態
    UIEventListener.Get(this.View.speedUpBtn).onClick = OnClickSpeedBtn;
    //研究按鈕狀態
    UIEventListener.Get(this.View.researchBtn).onClick = OnClickRsearchBtn;

    //設置資料
    ResearchGraphVO vo = param as ResearchGraphVO;
    // mdata is null when the item is already at its cap, because RefreshSlotData leaves
    // nextLevelGDS null there.
    this.mdata = vo.nextLevelGDS;
    this.jobId = vo.jobId;
    // ResearchLv is the level mdata describes, e.g. 3 when the item is at level 2.
    this.ResearchLv = vo.curLevel + 1;
    this.maxLv = vo.maxLevel;
    this.researchName = vo.name;
    //檢查研究中狀態
    CheckIsUpgrading();
    //刷新介面資料
    this.View.SetData(vo, state);
  }

  public override void OnRemove() {
    base.OnRemove();
  }

  private void HeartBeat(object param) {
    //檢查是否仍在研究中
    UpdateView();
  }

  private void UpdateView() {
    //檢查研究等級是否產生變化，需要更新介面資料
    FetchNewGDSData();
    //更新研究中狀態
    CheckIsUpgrading();
    //按鈕狀態
    this.View.Refresh(mdata, state);
  }
  /// <summary>
  /// 重新獲取等級
  /// </summary>
  private void FetchNewGDSData() {
    //是否已經讀取到最終等級，若讀取不到表示已經滿等了
    if (mdata == null) {
      return;
    }
    //顯示已經達到最大等級
    int targetLv = App.ProxyMgr.ResearchProxy.GetResearchLevel(mdata.research_name);
    // If the server level is unchanged, previewLv equals ResearchLv and nothing happens. Opened at
    // level 2 (ResearchLv 3) with maxLv 3, a server level of 3 gives previewLv 4, so mdata becomes
    // null; with maxLv 5 the level-4 definition is loaded.
    int previewLv = targetLv + 1;
    if (previewLv == ResearchLv) {
      return;
    }
    if (previewLv > maxLv) {
      mdata = null;
      return;
    }
    else {
      mdata = GDSKit.research.GetInstance(mdata.research_name, previewLv);
    }
  }
  /// <summary>
  /// 即是完成
  /// </summary>
  /// <param name="go"></param>
  private void OnClickSpeedBtn(UnityEngine.GameObject go) {
    // Instant completion is offered while nothing or another item is being researched; while this
    // item's own job runs, the button does nothing.
    switch (this.state) {
      case ResearchInfoDialog.ResearchJobState.None:
      case ResearchInfoDialog.ResearchJobState.OtherUpgrading:
        // The instant path checks buildings and prerequisites but not resources, unlike
        // CanResearch.
        if (!CanInstanceResearch() || isSendInstanceMessage) {
          return;
        }
        isSendInstanceMessage = true;
        App.ProxyMgr.ResearchProxy.UpgradeResearch(this.researchName, true, () => {
          isSendInstanceMessage = false;
          App.GUIMgr.ShowTextToaster(DI18n.T("toaster.research_job_finished"));
        });
        break;

      case ResearchInfoDialog.ResearchJobState.MyselfUpgrading:
        break;
    }
  }
  /// <summary>
  /// 加強研究動作
  /// </summary>
  /// <param name="go"></param>
  private void OnClickRsearchBtn(UnityEngine.GameObject go) {
    switch (this.state) {
      case ResearchInfoDialog.ResearchJobState.None:
        if (!CanResearch()) {
          return;
        }
        App.ProxyMgr.ResearchProxy.UpgradeResearch(mdata.research_name, false, null);
        break;

      // While this item's job runs, a free speed-up is requested directly if the job allows it;
      // otherwise the instant-finish dialog opens for the job.
      case ResearchInfoDialog.ResearchJobState.MyselfUpgrading:
        if (this.job != null && this.job.FreeSpeedup) {
          HandFreeSpeedUp();
        }
        else {
          HandSpeedUp();
        }
        break;

      case ResearchInfoDialog.ResearchJobState.OtherUpgrading:
        // Another item's job blocks this one, so the button opens speed-up for that job instead.
        HandJumpToSpeedUp();
        break;
    }
  }
  /// <summary>
  /// 檢查是否在研究中
  /// </summary>
  private void CheckIsUpgrading() {
    JobVO anotherJob = null;
    JobVO jobVO = null;
    // Only the first research job found decides the state; its name tells whether it belongs to
    // this item.
    foreach (var item in App.ProxyMgr.JobProxy.Jobs) {
      if (item.Value.Type == JobVO.JobType.Research) {
        string name = item.Value.GetResearchName();

        //另一個工作編號
        if (!name.Equals(researchName)) {
          anotherJob = item.Value;
          break;
        }

        jobVO = item.Value;
        break;
      }
    }
    //是否為別處的工作任務或者此任務
    if (anotherJob != null) {
      state = ResearchInfoDialog.ResearchJobState.OtherUpgrading;
    }
    else if (jobVO != null) {
      state = ResearchInfoDialog.ResearchJobState.MyselfUpgrading;
    }
    else {
      state = ResearchInfoDialog.ResearchJobState.None;
    }

    // job is null unless this item's own job is running, which HandSpeedUp and HandFreeSpeedUp
    // check before use.
    this.job = jobVO;
  }
  /// <summary>
  /// 檢查是否可以進行研究
  /// </summary>
  /// <returns></returns>
  private bool CanResearch() {
    // An item at its cap (null mdata) cannot be researched; after that, silver, food and wood must
    // each cover the next level's cost, compared as ulong.
    if (mdata == null) {
      return false;
    }
    //是否有足夠的資源
    if (App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.SILVER) < (ulong)mdata.need_silver) {
      return false;
    }
    if (App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.FOOD) < (ulong)mdata.need_food) {
      return false;
    }
    if (App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.WOOD) < (ulong)mdata.need_wood) {
      return false;
    }
    //是否有足夠的建築
    if (mdata.need_building != null) {
      // Each required building must be at least the required level.
      for (int i = 0; i < mdata.need_building.Length; i++) {
        GDSKit.research.composed_need_building bd = mdata.need_building[i];
        //找建築
        Building b = App.ProxyMgr.CityProxy.GetBuilding(bd.name);
        //檢查條件和建築等級的符合條件
        if ((ulong)b.level < (ulong)bd.lv) {
          return false;
        }
      }
    }
    //前提條件
    if (mdata.need_research != null) {
      // Prerequisite levels come from the proxy's level table, where an unknown name counts as
      // level 0.
      for (int i = 0; i < mdata.need_research.Length; i++) {
        GDSKit.research.composed_need_research rsh = mdata.need_research[i];
        //研究是否滿足條件
        if (App.ProxyMgr.ResearchProxy.GetResearchLevel(rsh.name) < rsh.lv) {
          return false;
        };
      }
    }
    return true;
  }

  private bool CanInstanceResearch() {
    if (mdata == null) {
      return false;
    }
    //是否有足夠的建築
    if (mdata.need_building != null) {
      for (int i = 0; i < mdata.need_building.Length; i++) {
        GDSKit.research.composed_need_building bd = mdata.need_building[i];
        //找建築
        Building b = App.ProxyMgr.CityProxy.GetBuilding(bd.name);
        //檢查條件和建築等級的符合條件
        if ((ulong)b.level < (ulong)bd.lv) {
          return false;
        }
      }
    }
    //前提條件
    if (mdata.need_research != null) {
      for (int i = 0; i < mdata.need_research.Length; i++) {
        GDSKit.research.composed_need_research rsh = mdata.need_research[i];
        //研究是否滿足條件
        if (App.ProxyMgr.ResearchProxy.GetResearchLevel(rsh.name) < rsh.lv) {
          return false;
        };
      }
    }
    return true;
  }

  #region 監聽事件

  /// <summary>
  /// 監聽建築資料變化
  /// </summary>
  /// <param name="param"></param>
  private void OnBuildingDataChange(object param) {
    //檢查是否仍在研究中
    UpdateView();
  }

  private void OnJobDataChange(object param) {
    UpdateView();
  }

  private void OnResearchDataChange(object param) {
    UpdateView();
  }

  private void OnCityDataChange(object parma) {
    UpdateView();
  }

  #endregion

  #region 加速相關處理

  private void HandSpeedUp() {
    if (this.job != null) {
      // The instant-finish dialog gets the job ID and a callback that refreshes this dialog when
      // invoked.
      App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, new Tupple<string, System.Action>(this.job.JobID, () => {
        UpdateView();
      }));
    }
  }

  private void HandFreeSpeedUp() {
    if (this.job != null) {
      App.ProxyMgr.JobProxy.RequestInstantJob(this.job.JobID, () => {
        UpdateView();
      });
    }
  }

  private void HandJumpToSpeedUp() {
    JobVO researchJob = null;
    // Takes the first research job found, the same one CheckIsUpgrading used to set
    // OtherUpgrading.
    foreach (var item in App.ProxyMgr.JobProxy.Jobs) {
      if (item.Value.Type == JobVO.JobType.Research) {
        researchJob = item.Value;
        break;
      }
    }
    if (researchJob != null) {
      App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, new Tupple<string, System.Action>(researchJob.JobID, () => {
        UpdateView();
      }));
    }
  }
  #endregion
}
