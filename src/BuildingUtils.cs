/*
 * Holds the building constants and converts a building's level into a display tier.
 * BuildingLevel2DispLevel picks a threshold table by building name: three thresholds for names in
 * threeLevelBuildings, four for fourLevelBuildings and five for all others. It then counts how
 * many thresholds the level has reached.
 */
using System.Collections.Generic;

#region Const
/// <summary>
/// 建筑常量定义
/// </summary>
public class BuildingConst
{
    /// <summary>
    /// 建筑最大等级
    /// </summary>
    public const int MaxLevel = 25;
    /// <summary>
    /// 最大允许的槽位id
    /// </summary>
    public const int MaxSlotId = 33;
    /// <summary>
    /// 最小允许的槽位id
    /// </summary>
    public const int MinSlotId = 1;
}
#endregion

public class BuildingUtils
{
    public const int MaxLevel = 25;
    /// <summary>
    /// 建筑等级转显示等级
    /// </summary>
    public static int BuildingLevel2DispLevel(string buildingName, uint buildingLevel)
    {
        //initial level - inital visual level;2nd - 10 - 2; 3rd - 20 - 3;
        int[] treeLevel2viewLevel = { 1, 10, 20 };
        // Each entry is the lowest level of a tier. The four- and five-tier tables end at
        // MaxLevel, so their last tier starts only at level 25.
        int[] fourLevel2viewLevel = { 1, 10, 18, BuildingUtils.MaxLevel };
        //1, 6, 12, 18, 25
        int[] fiveLevel2viewLevel = { 1, 6, 12, 18, BuildingUtils.MaxLevel };

        //默认建筑，共3个级别；其它建筑为5个级别
        int[] level2viewLevel = threeLevelBuildings.Contains(buildingName) ? treeLevel2viewLevel : fiveLevel2viewLevel;
        if (threeLevelBuildings.Contains(buildingName) == true)
        {
            level2viewLevel = treeLevel2viewLevel;
        }
        else if (fourLevelBuildings.Contains(buildingName) == true)
        {
            level2viewLevel = fourLevel2viewLevel;
        }
        else
        {
            level2viewLevel = fiveLevel2viewLevel;
        }

        int viewLevel = 0;
        // Level 0 gives tier 0.
        if (buildingLevel == 0)
        {
            viewLevel = 0;
        }
        else
        {
            // Counting the thresholds reached works because each table is ascending. Home at level
            // 15 passes 1 and 10 but not 20, giving tier 2; a five-tier building at level 12
            // passes 1, 6 and 12, giving tier 3.
            for (int i = 0; i < level2viewLevel.Length; ++i)
            {
                if (buildingLevel >= level2viewLevel[i])
                {
                    viewLevel++;
                }
            }
        }

        return viewLevel;

    }

    /// <summary>
    /// Names are matched exactly and case-sensitively; a name in neither list uses the five-tier
    /// table.
    /// </summary>
    private static List<string> threeLevelBuildings = new List<string>() { 
        "home",
        "loggingcamp",
        "farm",
        "storehouse",
        "sentry",
        "metalsmith",
        "workshop",
        "rallypoint",
        "market"
    };

    /// <summary>
    /// Secondary buildings listed here use the four-tier table {1, 10, 18, 25}, so level 18 gives
    /// tier 3 and level 25 gives tier 4.
    /// </summary>
    private static List<string> fourLevelBuildings = new List<string>() { 
            "secondary_economycenter",
            "secondary_productionstatue",
            "secondary_storeroom",
            "secondary_transportfield",
            "secondary_turret",
            "secondary_home",
            "secondary_loggingcamp",
            "secondary_farm",
            "secondary_militarycenter",
            "secondary_marchcenter",
            "secondary_robcenter",
            "secondary_infantrygeneralstatue",
            "secondary_pikemangeneralstatue",
            "secondary_cavalrygeneralstatue",
            "secondary_archergeneralstatue",
            "secondary_trainingpitch"
        };
}
