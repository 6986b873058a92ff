using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The slot that acts like a building placeholder.
/// Every building need to be added to a slot. Within the same slot,
/// only one building should be active.
/// </summary>
[ExecuteInEditMode]
public class CityBuildingSlot : MonoBehaviour
{
    #region Properties

    public int buildingIndex;

    [HideInInspector]
    public CityBuilding building;

    #endregion // Properties

    #region Public

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    /// <summary>
    /// Iterates backwards, so destroying children cannot shift the indices still to be visited.
    /// </summary>
    public void Clear ()
    {
        for (int i = this.transform.childCount - 1; i >= 0; i--)
        {
            NGUITools.Destroy(this.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Reparents the building under this slot and links the slot and building both ways. A null
    /// building is ignored.
    /// </summary>
    public void AddBuilding (CityBuilding building)
    {
        if (building != null)
        {
			Utils.AddChildAndReset(gameObject, building.gameObject, true, true);
            this.building = building;
            building.slot = this;
        }
    }

    public void AddScaffold (GameObject scaffold)
    {
        if (scaffold != null)
        {
            Utils.AddChildAndReset(gameObject, scaffold, true, true);
        }
    }

    /// <summary>
    /// The effect is played at once and destroyed after 2 seconds. If the slot is destroyed first,
    /// the coroutine stops and the effect stays.
    /// </summary>
    public void AddEffect (GameObject effect)
    {
		Utils.AddChildAndReset(gameObject, effect, true, true);

        ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Play();   
        }

        StartCoroutine(DelayDestroy(effect, 2.0f));
    }


    public Vector3 GetCollectAnimationPos()
    {
        // Without a building, collect animations start at the slot's own position.
        return building != null ? building.GetCollectFlagPos() : this.transform.position;
    }

    #endregion // Public


    #region Private

    private IEnumerator DelayDestroy(UnityEngine.Object obj, float duration)
    {
        yield return new WaitForSeconds(duration);
        Destroy(obj);   
    }

    #endregion // Private


}
