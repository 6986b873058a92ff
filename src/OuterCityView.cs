/*
 * Scene-side root of an outer city. It records itself as Current in Awake and owns the
 * BuildingManager and CityViewInteractive, which its mediator creates. It forwards LateUpdate to
 * the interactive layer and sets the scene camera limits in Start. It also toggles patrol path
 * objects to match the city's type.
 */
using UnityEngine;
using proto_structs;

public class OuterCityView : MonoBehaviour
{
	/// <summary>
	/// Overwritten by each instance's Awake, so it points to the most recently woken view.
	/// </summary>
	public static OuterCityView Current = null;

    private const string SlotPrefix = "Slot";

    public Transform BuildingsRoot;
	public Camera CityCamera;
	public ResourceCollectionGroup resColloctAnim;
	
    [HideInInspector]
    public BuildingManager buildingManager;

	private CityViewInteractive cityviewInteractive;

    /// <summary>
    /// 此场景所属的附属城索引
    /// </summary>
    public int outerCityIndex { get; set; }

    public CityViewInteractive GetInteractive()
	{
		return cityviewInteractive;
	}

	void Awake()
	{
		Current = this;
	}
	
	void LateUpdate()
	{
		// Interaction updates start only after InitInteractive has run.
		if (cityviewInteractive != null)
		{
			cityviewInteractive.LateUpdate();
		}
	}
	
	public void InitBuildingManager()
	{
		// Create-once guards, so a repeated call keeps the existing objects.
		if (buildingManager == null)
		{
			buildingManager = new BuildingManager(BuildingsRoot, resColloctAnim, CityCamera);
		}
	}
	
	public void InitInteractive()
	{
		if (cityviewInteractive == null)
		{
            cityviewInteractive = new CityViewInteractive(CityCamera, buildingManager);
		}
	}

    void Start()
    {
        SceneCameraMgr sceneCameraMgr = GetComponent<SceneCameraMgr>();
        // Requires a SceneCameraMgr on the same object. The height cap is set before ResetCamera
        // so the reset uses it.
        sceneCameraMgr.MaxCameraY = 13f;
        sceneCameraMgr.ResetCamera();
    }

    public void UpdatePatrolPath()
    {
        GameObject patrolRoot = Utils.FindChild(gameObject, "PatrolManager_OuterCity");
        if (patrolRoot != null)
        {
            GameObject militaryPath = Utils.FindChild(patrolRoot, "PatrolManager_junshi");
            GameObject ecnomyPath = Utils.FindChild(patrolRoot, "PatrolManager_jingji");
            var cityType = App.ProxyMgr.OuterCityProxy.GetCityType(outerCityIndex);
            // At most one path stays active, and both are hidden when the type is neither military
            // nor economy.
            if (militaryPath != null)
            {
                militaryPath.SetActive(cityType == SatelliteCityType.CITY_TYPE_MILITARY);
            }

            if (ecnomyPath != null)
            {
                ecnomyPath.SetActive(cityType == SatelliteCityType.CITY_TYPE_ECONOMY);
            }
        }
    }

    public CityBuildingSlot GetSlot(uint slotId)
    {
        return buildingManager.GetSlot((int)slotId);
    }
}
