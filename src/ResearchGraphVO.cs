/*
 * Holds one research cell of the grid: the definitions for its current and next level, the
 * player's level and the cap, any running job, its grid position, and flags for display and
 * upgrade, plus links to prerequisite and dependent cells.
 */
using System.Collections.Generic;
using GDSKit;

public class ResearchGraphVO {
  public string name;                                       //研究名稱
  public GDSKit.research curLevelGDS;                       //GDS資料
  public GDSKit.research nextLevelGDS;                      //GDS資料 
  public int curLevel;                                      //目前等級
  public int maxLevel;                                      //最大等級
  public string jobId;                                      //研究工作jobId
  public int column;
  public int row;
  /// <summary>
  /// Set by GenerateTree to the height of the cell's column.
  /// </summary>
  public int style;
  public bool isGraphicUnlocked;                            //是否顯示
  public bool isUpgradable;                                 //是否可以研究

  public List<ResearchGraphVO> ancestors = new List<ResearchGraphVO>();
  public List<ResearchGraphVO> descendants = new List<ResearchGraphVO>();
}
