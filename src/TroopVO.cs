/*
 * Holds one troop type and level with its owned and in-team counts, the localisation key and
 * texture name built from them, and the comparison used to sort the overview list.
 */
using UnityEngine;

public class TroopVO
{
    public TroopProxy.TroopType troopType;
    public string troopName;
    public int troopLevel;
    public ulong ownCount;
    public ulong inTeamCount;
    

    public string showName
    {
        get
        {
            // For example, name "archer" at level 2 gives the key "troop.archer_2.name".
            return DI18n.T("troop." + troopName + "_" + troopLevel + ".name");
        }
    }

    public string textureName
    {
        get
        {
            // Same name and level pattern without the prefix and suffix, for example "archer_2".
            return troopName + "_" + troopLevel;
        }
    }

    /// <summary>
    /// Sorts by level descending, then by troop type.
    /// </summary>
    public static int CompareTroopByLevel(TroopVO a, TroopVO b)
    {
        // Negating the comparison gives descending order: levels 5 against 2 compare as 1, and
        // returning -1 puts the level 5 troop first.
        int cmp = a.troopLevel.CompareTo(b.troopLevel);
        if (cmp != 0) return -cmp;
        return a.troopType.CompareTo(b.troopType);
    }
}
