/*
 * Builds, for one research sort, a grid of ResearchGraphVO cells indexed by column and then row
 * from the level-1 research definitions. It then fills each cell with the player's state and links
 * cells to their prerequisites. GenerateTree scans the definitions and sizes the jagged array from
 * the largest column and each column's largest row. It places one VO per entry, then calls
 * RefreshTreeData and IntegrateTreeGraph in that order. RefreshTreeData is public so an existing
 * grid can be refreshed in place when levels or jobs change, without rebuilding or relinking it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using proto_structs;
using GDSKit;

/// <summary>
/// create research tree data (i.e.  Dictionary<string, ResearchGraphVO[][]>) for ResearchView to use
/// </summary>
public class ResearchGraphTreeHelper {

  public static bool verbose = false;
  /// <summary>
  /// Gates the asserts for duplicate grid positions and for prerequisites on column-1 items; being
  /// static, it applies to every instance.
  /// </summary>
  public static bool errorCheck = true;

  /// <summary>
  /// create research tree data based on researchSort parameter
  /// </summary>
  public ResearchGraphVO[][] GenerateTree(String researchSort) {
    //左上角為座標起始位置，往右column增加，往下row增加
    //將圖表內容轉成二維陣列，紀錄每個欄位中最大的row座標，以便後續解析
    List<Tupple<int, int, String>> tmp = new List<Tupple<int, int, String>>();
    HashSet<long> conflict = new HashSet<long>();
    // Holds the highest level seen per research name, gathered from definitions of any sort, since
    // the update below sits outside the sort filter.
    Dictionary<string, int> maxLevels = new Dictionary<string, int>();
    research.Find(obj => {
      if (obj.research_sort == researchSort && obj.research_level == 1) {
        int column = obj.research_position.column;
        int row = obj.research_position.row;
        if (errorCheck) {
          // Packs column into the high 32 bits and row into the low bits so each position is one
          // key; column 2, row 3 gives 2·2^32+3, and a second entry at the same spot fails the
          // assert.
          long id = ((long)column << 32) + row;
          Utils.Assert(conflict.Contains(id) == false, researchSort + "-" + column + "-" + row);
          conflict.Add(id);
        }
        tmp.Add(new Tupple<int, int, String>(column, row, obj.research_name));
      }
      if (maxLevels.ContainsKey(obj.research_name)) {
        maxLevels[obj.research_name] = Math.Max(obj.research_level, maxLevels[obj.research_name]);
      }
      else {
        maxLevels.Add(obj.research_name, obj.research_level);
      }
      // The callback returns false and is used only for the side effects above.
      return false;
    });

    // A sort with no level-1 entries yields null instead of an empty grid.
    if (tmp.Count <= 0) {
      return null;
    }

    //計算出分類中的最大欄位數量(普遍來說，欄位數量需要一致)
    int maxColumn = 0;
    foreach (Tupple<int, int, String> data in tmp) {
      if (data.Item1 > maxColumn) {
        maxColumn = data.Item1;
      }
    }

    //以最大欄位的數量為基準，計算出每個欄位中內容最大的row，以便之後建立二維陣列
    int[] maxRows = new int[maxColumn];
    // Columns and rows are 1-based, hence index col-1. For entries at (1,1), (1,3) and (2,2),
    // maxColumn is 2 and maxRows is [3,2]; cells with no entry stay null.
    foreach (Tupple<int, int, String> data in tmp) {
      if (data.Item2 > maxRows[data.Item1 - 1]) {
        maxRows[data.Item1 - 1] = data.Item2;
      }
    }

    //根據最大欄位和每欄位位置來建立二維陣列來做管理
    ResearchGraphVO[][] tree = new ResearchGraphVO[maxColumn][];
    for (int i = 0; i < maxColumn; ++i) {
      tree[i] = new ResearchGraphVO[maxRows[i]];
    }
    //存放名稱和影像圖片的容器(圖片VO)
    Dictionary<String, ResearchGraphVO> nameResearchSlotMapping = new Dictionary<string, ResearchGraphVO>();

    //將atlas、name設定到陣列的位置上
    foreach (Tupple<int, int, String> data in tmp) {
      ResearchGraphVO vo = new ResearchGraphVO();
      vo.name = data.Item3;
      vo.maxLevel = maxLevels[vo.name];
      // style records the height of the item's column, 3 for either item in column 1 of the
      // example above.
      vo.style = tree[data.Item1 - 1].Length;
      // Two level-1 entries of this sort with the same name make the mapping Add below throw.
      tree[data.Item1 - 1][data.Item2 - 1] = vo;
      //nameResearchSlotMapping套用Dictionary結構來做連結，能夠減少資料比對時間，有效率的獲取相關連結的VO
      nameResearchSlotMapping.Add(vo.name, vo);
    }

    // Refresh runs first to fill levels and flags. Linking then looks each prerequisite up by name
    // in this sort's mapping, so a prerequisite from another sort throws KeyNotFoundException.
    RefreshTreeData(tree);
    IntegrateTreeGraph(tree, nameResearchSlotMapping);

    return tree;
  }

  public void RefreshTreeData(ResearchGraphVO[][] tree) {
    // The running research jobs are fetched once and shared by each cell's upgradable check.
    List<JobVO> researchJobs = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.Research);
    foreach (var level in tree) {
      foreach (var vo in level) {
        RefreshSlotData(vo, researchJobs);
      }
    }
  }
  /// <summary>
  /// 這邊只存放研究項目表上需要的資料，顯示內容不在此處存放
  /// </summary>
  /// <param name="vo"></param>
  /// <param name="researchJobs"></param>
  private void RefreshSlotData(ResearchGraphVO vo, List<JobVO> researchJobs) {
    ResearchProxy rp = App.ProxyMgr.ResearchProxy;

    Utils.AssertNotNull(vo);
    // Position comes from the level-1 definition, the same one GenerateTree used to place the
    // cell.
    GDSKit.research gds = research.GetInstance(vo.name, 1);
    vo.curLevel = rp.GetResearchLevel(vo.name);
    // At level 0 there is no current definition and at the cap there is no next one; both are left
    // null.
    vo.curLevelGDS = vo.curLevel <= 0 ? null : research.GetInstance(vo.name, vo.curLevel);
    vo.nextLevelGDS = vo.curLevel >= vo.maxLevel ? null : research.GetInstance(vo.name, vo.curLevel + 1);
    vo.column = gds.research_position.column;
    vo.row = gds.research_position.row;
    vo.jobId = string.Empty;

    // If several research jobs match this name, the last one enumerated wins; an empty string
    // means no job.
    foreach (var job in App.ProxyMgr.JobProxy.Jobs) {
      if (job.Value.Type == JobVO.JobType.Research && job.Value.GetResearchName() == vo.name) {
        vo.jobId = job.Value.JobID;
      }
    }

    vo.isGraphicUnlocked = true;
    // Items in column 1 are expected to have no prerequisites; with errorCheck on, one that has
    // any fails the assert.
    if (errorCheck && gds.need_research.Length > 0 && vo.column <= 1) {
      Utils.Assert(false, string.Empty);
    }
    //先決條件
    foreach (var rc in gds.need_research) {
      // The item is locked as soon as one prerequisite is below its required level; an item with
      // no prerequisites stays unlocked.
      if (!(rp.GetResearchLevel(rc.name) >= rc.lv)) {
        vo.isGraphicUnlocked = false;
        break;
      }
    }
    //是否可以進行研究
    vo.isUpgradable = CheckIsUpgradable(vo, researchJobs);
  }
  /// <summary>
  /// 設置圖片間的相對位置關係
  /// </summary>
  /// <param name="tree"></param>
  /// <param name="mapping"></param>
  private void IntegrateTreeGraph(ResearchGraphVO[][] tree, Dictionary<String, ResearchGraphVO> mapping) {
    foreach (var level in tree) {
      foreach (var vo in level) {
        GDSKit.research gds = research.GetInstance(vo.name, 1);
        foreach (var rc in gds.need_research) {
          // Links both ways, so a cell with two prerequisites gets two ancestors and appears in
          // each one's descendants.
          vo.ancestors.Add(mapping[rc.name]);
          mapping[rc.name].descendants.Add(vo);
        }
      }
    }
  }
  private bool CheckIsUpgradable(ResearchGraphVO vo, List<JobVO> researchJobs) {
    // A running research job of any item makes this item not upgradable, not only the item being
    // researched.
    if (researchJobs.Count > 0) {
      return false;
    }
    if (!vo.isGraphicUnlocked) {
      return false;
    }
    // This check comes before the resource checks, which read nextLevelGDS and would hit null on
    // an item at its cap.
    if (vo.curLevel >= vo.maxLevel) {
      return false;
    }
    CityProxy cp = App.ProxyMgr.CityProxy;
    // Costs are cast to ulong to compare with the city's stock; running short of any one resource
    // fails.
    if (cp.GetResource(CityProxy.ResType.FOOD) < (ulong)vo.nextLevelGDS.need_food) {
      return false;
    }
    if (cp.GetResource(CityProxy.ResType.WOOD) < (ulong)vo.nextLevelGDS.need_wood) {
      return false;
    }
    if (cp.GetResource(CityProxy.ResType.SILVER) < (ulong)vo.nextLevelGDS.need_silver) {
      return false;
    }
    foreach (var bd in vo.nextLevelGDS.need_building) {
      bool satisfy = false;
      // The callback sets satisfy when some building has the name and at least the level; it
      // returns false and reports only through satisfy.
      cp.GetBuilding(bld => {
        if (bld.name == bd.name && bld.level >= bd.lv) {
          satisfy = true;
        }
        return false;
      });
      if (!satisfy) {
        return false;
      }
    }
    return true;
  }
}
