/*
 * Lets callers turn one of the inspector-assigned child building objects on or off by index,
 * asserting first that the index is in range.
 */
using UnityEngine;

public class CityBuildingReinforce : MonoBehaviour {
    #region Properties
    public GameObject[] childrenBuildings;

    #endregion

    public void SetChildActive(int index, bool isActive)
    {
        Utils.Assert(childrenBuildings.Length > index, "Index is out of rang");
        Utils.SetActive(childrenBuildings[index], isActive);
    }
}
