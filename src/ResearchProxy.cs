/*
 * Holds the player's research levels and one ResearchGraphVO grid per research sort, and keeps the
 * grids current. On login it builds a grid for each distinct sort. A RESEARCH_LIST response
 * replaces the level table, refreshes every grid and posts ResearchDataReceived. City updates and
 * research-job additions or removals only mark the data dirty, and the next heartbeat refreshes
 * the grids, so several such events in one interval cost a single refresh. UpgradeResearch and
 * GetResearchList send requests to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GDSKit;
using proto_structs;

public class ResearchProxy : Proxy, EventKit.IEventListener {
  /// <summary>
  /// Set by city and research-job events, cleared on the heartbeat that refreshes the grids.
  /// </summary>
  private bool dataDirtyFlag = false;
  /// <summary>
  /// 建立研究項目表的工具
  /// </summary>
  private ResearchGraphTreeHelper treeHelper = new ResearchGraphTreeHelper();
  /// <summary>
  /// 存放最後顯示令使用者看到的研究等級內容
  /// 內部包含Key：研究名稱、Value：等級
  /// </summary>
  private Dictionary<string, int> levelDict = new Dictionary<string, int>();
  /// <summary>
  /// 存放最後顯示令使用者看到的研究項目表內容
  /// 當接收到伺服器封包回應後才會執行建立、刷新的動作
  /// 內部包含Key：研究分類名稱、Value：研究項目表二維陣列
  /// </summary>
  private Dictionary<string, ResearchGraphVO[][]> treeDict = new Dictionary<string, ResearchGraphVO[][]>();
  /// <summary>
  /// 存放研究分類名稱的容器，提供他種介面獲取分類名稱
  /// </summary>
  private List<string> categories = new List<string>();

  public ResearchGraphTreeHelper TreeHelper {
    get {
      return this.treeHelper;
    }
  }

  public int GetResearchLevel(string name) {
    // A research the player has not started is absent from the table and counts as level 0.
    if (!levelDict.ContainsKey(name)) {
      return 0;
    }
    return levelDict[name];
  }

  public Dictionary<string, ResearchGraphVO[][]> GraphTreeDict {
    get {
      return treeDict;
    }
  }

  public List<string> Categories {
    get {
      return categories;
    }
  }



  public override void DoInit() {
    //註冊
    App.SocketMgr.AddListener(common.ResponseId.RESEARCH_LIST, OnRpResearchList);
    //用戶登入遊戲，準確來訝是能夠開始執行後續指令時
    App.EventMgr.Register(EventId.LoginComplete, this);
    //主城事件廣播
    App.EventMgr.Register(EventId.CityReceived, this);
    //Job事件廣播
    App.EventMgr.Register(EventId.OneJobAdded, this);
    App.EventMgr.Register(EventId.OneJobRemoving, this);

    App.EventMgr.Register(EventId.HeartBeat, this);
  }

  public override void DoDestroy() {
    App.EventMgr.Remove(EventId.HeartBeat, this);
    //Job事件廣播
    App.EventMgr.Remove(EventId.OneJobRemoving, this);
    App.EventMgr.Remove(EventId.OneJobAdded, this);
    //主城事件廣播
    App.EventMgr.Remove(EventId.CityReceived, this);
    //用戶登入遊戲
    App.EventMgr.Remove(EventId.LoginComplete, this);
    //移除
    App.SocketMgr.RmListener(common.ResponseId.RESEARCH_LIST, OnRpResearchList);

    // The tables are cleared after the listeners are removed, so no stale levels or grids remain
    // for a later init.
    this.levelDict.Clear();
    this.categories.Clear();
    this.treeDict.Clear();
  }

  /// <summary>
  /// With empty category and name it asks whether anything is upgradable. A name alone finds its
  /// sort from the level-1 definition and checks that item. A category checks that sort, narrowed
  /// to the name if one is given.
  /// </summary>
  public bool IsUpgradable(string category = "", string name = "") {
    if (string.IsNullOrEmpty(category)) {
      //所有分類
      if (string.IsNullOrEmpty(name)) {
        foreach (var item in treeDict) {
          foreach (var row_ in item.Value) {
            foreach (var col in row_) {
              if (col.isUpgradable) {
                return true;
              }
            }
          }
        }
      }
      //尋找該分類中某個節點
      else {
        GDSKit.research rscDef = research.GetInstance(name, 1);
        if (!treeDict.ContainsKey(rscDef.research_sort)) {
          return false;
        }
        //取得分類
        ResearchGraphVO[][] tree = treeDict[rscDef.research_sort];
        foreach (var row_ in tree) {
          foreach (var col in row_) {
            if (col.name == name && col.isUpgradable) {
              return true;
            }
          }
        }
      }
    }
    else {
      if (!treeDict.ContainsKey(category)) {
        return false;
      }
      //取得分類
      ResearchGraphVO[][] tree = treeDict[category];
      foreach (var row_ in tree) {
        foreach (var col in row_) {
          if (col.isUpgradable) {
            if (string.IsNullOrEmpty(name) || col.name == name) {
              return true;
            }
          }
        }
      }
    }
    return false;
  }

  private void ForeachGraphVO(Action<ResearchGraphVO> proc) {
    foreach (var item in treeDict) {
      foreach (var row_ in item.Value) {
        foreach (var col in row_) {
          proc(col);
        }
      }
    }
  }

  /// <summary>
  /// 等級轉換表
  /// </summary>
  public Dictionary<string, int> LevelDict { get { return this.levelDict; } }
  /// <summary>
  /// 向伺服器判斷研究項目表資料
  /// </summary>
  public void GetResearchList() {
    proto_structs.RqResearch rq = RequestVO.Create<proto_structs.RqResearch>();
    rq.cityId = App.ProxyMgr.CityProxy.city.id;
    rq.name = string.Empty;
    App.SocketMgr.SendProto(common.RequestId.H_RESEARCH_LIST, rq.rqData.seqNum, rq);

  }
  /// <summary>
  /// 進行研究
  /// </summary>
  /// <param name="name">研究名稱</param>
  /// <param name="isInstant">是否為即時完成</param>
  /// <param name="sc">成功回呼</param>
  public void UpgradeResearch(string name, bool isInstant, SocketMgr.SuccessCallback sc = null) {
    //  參數資料
    proto_structs.RqResearch rq = RequestVO.Create<proto_structs.RqResearch>();
    rq.cityId = App.ProxyMgr.CityProxy.city.id;
    // Normal and instant upgrades share this request body and differ only in the request ID chosen
    // below.
    rq.name = name;
    //封包id
    common.RequestId id = isInstant ? common.RequestId.H_INSTANT_RESEARCH : common.RequestId.H_UPGRADE_RESEARCH;
    //發送封包
    App.SocketMgr.SendProto(id, rq.rqData.seqNum, rq, true, sc);
  }

  /// <summary>
  /// 接收研究列表
  /// </summary>
  /// <param name="vo"></param>
  private void OnRpResearchList(object vo) {
    proto_structs.RpResearchList rp = vo as proto_structs.RpResearchList;
    levelDict.Clear();
    // Add throws if the response lists the same name twice.
    foreach (var item in rp.researchList) {
      levelDict.Add(item.name, item.level);
    }

    // Grids are refreshed in place, keeping their VOs and ancestor links, and the event is posted
    // afterwards so listeners read the new levels.
    foreach (var cat in categories) {
      treeHelper.RefreshTreeData(treeDict[cat]);
    }
    App.EventMgr.Post(EventId.ResearchDataReceived);
  }

  /// <summary>
  /// 依照研究的分類來產生研究的項目表
  /// </summary>
  private void CreateTree() {
    this.categories.Clear();
    this.treeDict.Clear();

    // Each sort name seen in any definition becomes one category.
    HashSet<string> hash = new HashSet<string>();
    //是否存在指定分類
    GDSKit.research.Find(obj => {
      if (!hash.Contains(obj.research_sort)) {
        hash.Add(obj.research_sort);
      }
      return false;
    });

    foreach (var item in hash) {
      this.categories.Add(item);
      // Categories and grid keys are added together, so each category has a grid entry; a sort
      // with no level-1 entries maps to null.
      this.treeDict.Add(item, treeHelper.GenerateTree(item));
    }
  }

  #region EventId.LoginComplete

  public void OnEvent(EventId eventId, object param) {
    switch (eventId) {
      //當玩家準確輸入帳號密碼登入後產生研究項目表
      case EventId.LoginComplete:
        this.CreateTree();
        break;

      //主城資料更新
      case EventId.CityReceived:
        dataDirtyFlag = true;
        break;

      //工作結束或者加入了新的工作
      case EventId.OneJobAdded:
        // The added-job event carries a job ID string, while the removing event carries the JobVO
        // itself.
        JobVO addJobVO = App.ProxyMgr.JobProxy.GetJobByJobID(param as string);
        if (addJobVO.Type == JobVO.JobType.Research) {
          dataDirtyFlag = true;
        }
        break;

      case EventId.OneJobRemoving:
        JobVO remJobVO = param as JobVO;
        if (remJobVO.Type == JobVO.JobType.Research) {
          dataDirtyFlag = true;
        }
        break;

      case EventId.HeartBeat:
        // Pending changes are applied here, at most once per heartbeat.
        if (dataDirtyFlag) {
          foreach(var item in this.treeDict) {
            this.treeHelper.RefreshTreeData(item.Value);
            dataDirtyFlag = false;
          }
        }
        break;
      default:
        break;
    }
  }

  #endregion
}
