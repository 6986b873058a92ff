/*
 * Component on a building prefab's root that finds its named child objects once in Awake and then
 * drives them from game data. SetData shows the level label, and SetResData shows or hides the
 * resource-collect flag with its count and fill. The effect methods hide particle children or play
 * them. A child that isn't found stays null, and most methods check for null before using it.
 */
using UnityEngine;

/// <summary>
/// Attach to the root object of the building prefab.
/// </summary>
[ExecuteInEditMode]
public class CityBuilding : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// The slot which holds this instance.
    /// </summary>
    [HideInInspector]
    public CityBuildingSlot slot;

    [HideInInspector]
    public proto_structs.Building building;

    [HideInInspector]
    public TextMesh lblLevel;
    
    [HideInInspector]
    public BoxCollider collider;

    [HideInInspector]
    public GameObject levelUpFlag;

    public GameObject HUDMountPoint;

    #endregion // Properties




    // Use this for initialization
    void Awake ()
    {
        // Passing true includes inactive children, so named parts that start hidden are still
        // found. When two children share a name, the last one visited wins.
        Transform[] Children = this.transform.GetComponentsInChildren<Transform>(true);
        foreach(Transform child in Children)
        {
            switch(child.name)
            {
                case "lblLevel":
                    lblLevel = child.GetComponent<TextMesh>();
                    break;
                
                case "ResCollectFlag":
                    goResCollect = child.gameObject;
                    break;

                case "sprResRate":
                    sprResRate = child.GetComponent<FanSprite>();
                    break;

                case "lblResInfo":
                    lblResInfo = child.GetComponent<TextMesh>();
                    break;

                case "ResCollectAnim":
                    ResCollectAnim = child.gameObject;
                    break;
                case "ef_building_complete":
                    BuildingCompleteAnim = child.gameObject;
                    break;
                case "collider":
                    collider = child.GetComponent<BoxCollider>();
                    break;
                case "levelUpFlag":
                    levelUpFlag = child.gameObject;
                    break;
            }
        }
        // The level-up flag starts hidden, whatever its state in the prefab.
        if (null != levelUpFlag)
        {
            levelUpFlag.SetActive(false);   
        }
	    
    }   

    public void SetData(proto_structs.Building building)
    {
        this.building = building;
        if (null != lblLevel)
        {
            // Concatenating with an empty string turns the numeric level into text.
            lblLevel.text = string.Empty + building.level;
        }
        // For buildings whose function is not available yet, the whole parent object of the level
        // label is hidden, not just the text.
        if (AppEnv.BuildingFunctionNotAviYet(building.name) &&
            null != lblLevel)
        {
            Utils.SetActive(lblLevel.transform.parent.gameObject, false);
        }
        return;
    }

    public void SetResData(int collectable, int capacity, int minCollectable)
    {
        if (goResCollect == null)
        {
            return;   
        }

        // Below the threshold the flag is hidden. With minCollectable 10, collectable 9 hides it,
        // while collectable 10 with capacity 500 shows "10/500" and a fill of 0.02.
        if (collectable < minCollectable)
        {
            goResCollect.SetActive(false);   
        }
        else
        {
            goResCollect.SetActive(true);
            if (lblResInfo)
            {
                lblResInfo.text = collectable + "/" + capacity;
            }
            if (sprResRate)
            {
                // The float casts avoid integer division, which would give 0 for every partial
                // fill.
                sprResRate.fillRate = (float)collectable / (float)capacity;
            }
            
        }
        return;
    }

    #region Effect

    /// <summary>
    /// Hides all effect attached to this building
    /// </summary>
    public void HideAllEffect()
    {
        if (goResCollect != null)
        {
            goResCollect.SetActive(false);
        }
        if (ResCollectAnim != null)
        {
            ResCollectAnim.SetActive(false);    
        }
        if (BuildingCompleteAnim != null)
        {
            BuildingCompleteAnim.SetActive(false);   
        }
        return;
    }

    public void PlayResCollectAnim()
    {
        if (ResCollectAnim == null)
        {
            return;   
        }
        // This only plays the particles; unlike PlayCompleteAnim, it does not activate
        // ResCollectAnim itself.
        ParticleSystem[] particleSystems = ResCollectAnim.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Play();   
        }
        return;
    }

    public void PlayCompleteAnim()
    {
        if (BuildingCompleteAnim != null)
        {
            // The effect is activated first so that its particle systems, which are found even
            // when inactive, can play.
            BuildingCompleteAnim.SetActive(true);
            ParticleSystem[] particleSystems = BuildingCompleteAnim.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem ps in particleSystems)
            {
                ps.Play();   
            }
        }
    }

    #endregion // Effect

    public Vector3 GetCollectFlagPos()
    {
        // Returns the fill sprite's position rather than the flag's own position, and Vector3.zero
        // when there is no flag. It reads sprResRate whenever goResCollect exists.
        return goResCollect != null ? sprResRate.transform.position : Vector3.zero;
    }


    #region Private

    /// <summary>
    /// Filled in by Awake from children named ResCollectFlag, lblResInfo, sprResRate,
    /// ResCollectAnim and ef_building_complete.
    /// </summary>
    private GameObject goResCollect = null;
    private TextMesh lblResInfo = null;
    private FanSprite sprResRate = null;
    private GameObject ResCollectAnim = null;
    private GameObject BuildingCompleteAnim = null;
    #endregion // Private
}
