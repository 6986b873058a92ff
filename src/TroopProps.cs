/*
 * Builds a table of per-level troop and training capacities for one camp type T. It does this by
 * calling T's static Find with a filter through reflection and reading named fields from each
 * record. The level field name depends on the troop name.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopProps<T>
{
    private string _buildingName;
    private string _levelName = "camp_lv";
    private string _troopCapName = "troop_capacity";
    private string _trainCapName = "train_capacity";
    private string _campSuffix = "camp";

    private Dictionary<int, TroopProxy.TroopBuildingProp> _troopProps = new Dictionary<int, TroopProxy.TroopBuildingProp>();

    public TroopProps(string troopName, object filter)
    {
        _buildingName = typeof(T).ToString() + _campSuffix;
        // The level field is read as troopName followed by "camp_lv", so the records must carry
        // one such field per troop.
        _levelName = troopName + _levelName;

        List<T> overall = Utils.CallStaticFunc(typeof(T), "Find", filter) as List<T>;
        _troopProps.Clear();
        foreach (T item in overall)
        {
            int level = Utils.GetField<int>(item, _levelName);
            int troopCap = Utils.GetField<int>(item, _troopCapName);
            int trainCap = Utils.GetField<int>(item, _trainCapName);

            TroopProxy.TroopBuildingProp prop = new TroopProxy.TroopBuildingProp();
            prop.troopCap = troopCap;
            prop.trainCap = trainCap;

            // Dictionary.Add throws if two records share a level, so each level must appear only
            // once in the Find result.
            _troopProps.Add(level, prop);
        }
    }

    public string BuildingName
    {
        get { return _buildingName; }
    }

    public Dictionary<int, TroopProxy.TroopBuildingProp> Props
    {
        get { return _troopProps; }
    }
}
