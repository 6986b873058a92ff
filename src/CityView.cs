/**
 * CityView is a MonoBehaviour-based View.
 */

using UnityEngine;
using proto_structs;

using InputKit;

public class CityView : MonoBehaviour
{
    #region Properties
    private const string SlotPrefix = "Slot";

    public Camera CityCamera;
    public Transform BuildingsRoot;
    public GameObject charactorAnim;
    

    public ResourceCollectionGroup resColloctAnim;
    public BattleConfigScript cfgScript;
    #endregion // Properties


    /// <summary>
    /// Set in Awake to the most recently awakened view, giving other code static access to it.
    /// </summary>
    public static CityView Current = null;

    public CityViewInteractive GetInteractive()
    {
        return cityviewInteractive;
    }


    void Awake ()
    {
        Current = this;
    }


    /// <summary>
    /// Runs input handling once per frame after all Update calls, but only once InitInteractive has
    /// created the handler.
    /// </summary>
    void LateUpdate ()
    {
        if (cityviewInteractive != null)
        {
            cityviewInteractive.LateUpdate();
        }
    }

    #region Public
    /// <summary>
    /// Each Init method creates its object once. InitInteractive captures buildingManager as it is
    /// at that moment, so InitBuildingManager must run before it.
    /// </summary>
    public void InitBuildingManager()
    {
        if (buildingManager == null)
            buildingManager = new BuildingManager(BuildingsRoot, resColloctAnim, CityCamera);
    }

    public void InitInteractive()
    {
        if (cityviewInteractive == null)
            cityviewInteractive = new CityViewInteractive(CityCamera, buildingManager);
    }

    void Start()
    {
        // Sets the camera height limit before the scene-loaded handling.
        UpdateDetailLevel();

        // A registered scene-loaded handler replaces the default path below entirely. Otherwise
        // the main chrome is shown and the callback runs after it.
        if (null != App.GUIMgr.CitySceneLoadedHandler)
        {
            App.GUIMgr.CitySceneLoadedHandler();
        }
        else
        {
            App.GUIMgr.SwitchChrome(Chrome.ChromeType.MainChrome, () => {
                if (buildingManager != null)
                {
                    buildingManager.SyncCollectAnimationPos();
                }

                if (!AppEnv.IsFTE)
                {
                    // The first-entry flag is set before the checks below. Even when the FTE mask
                    // or the event menu causes an early return, the popups are not tried again on
                    // a later entry.
                    if (!App.ProxyMgr.ApplicationProxy.isFirstEnterCityView)
                    {
                        App.ProxyMgr.ApplicationProxy.isFirstEnterCityView = true;

                        bool bShowFirstPayMsg = App.ProxyMgr.PaymentProxy.NeedPopupFirstPayNotice();
                        if (SingleInstanceComponent<FTEMask>.Get() != null)
                        {
                            return;
                        }
                        if (App.GUIMgr.MainChrome.eventMenu.Activated || App.GUIMgr.MainChrome.eventMenu.ActivingDeactiving)
                        {
                            return;
                        }
                        // Only one of the two prompts appears: either the first-pay dialog, with
                        // its popup time saved, or the alliance guide check.
                        if (bShowFirstPayMsg)
                        {
                            App.ProxyMgr.PaymentProxy.SaveFirstPayPopTime();
                            App.GUIMgr.OpenDialog(GUIDialogId.FirstPayDialog);
                        }
                        else
                        {
                            App.ProxyMgr.AllianceProxy.checkAllianceGuideWhenLogin();
                        }
                    }
                }
            }, true);
        }

    }

    public CityBuildingSlot GetSlot(int index)
    {
        return buildingManager.GetSlot(index);
    }

    public void LoadDamageEffect()
    {
        // needEffect tells the async callback whether UnloadDamageEffect ran during loading; if it
        // did, the loaded prefab is not instantiated.
        needEffect = true;
        App.ResMgr.LoadAsync<GameObject>(this, "ef_city_smeech", delegate(GameObject obj)
        {
            if (needEffect)
            {
                this.damageEffect = Instantiate(obj) as GameObject;
                this.charactorAnim.SetActive(false);
            }
            else
            {
                App.ResMgr.Unload("GameObject", typeof(GameObject));
            }
        }, delegate(string error)
        {
        });
    }

    public void UnloadDamageEffect()
    {
        needEffect = false;
        if (this.damageEffect)
        {
            Destroy(this.damageEffect);
            App.ResMgr.Unload("GameObject", typeof(GameObject));
        }
        this.charactorAnim.SetActive(true);
    }

    /// <summary>
    /// Entering battle unloads scaffolds through the building manager, which must already exist.
    /// </summary>
    public void SetBattling(bool battling)
    {
        _battling = battling;
        if (_battling)
        {
            buildingManager.UnloadScaffold(5);
        }
    }

    public bool IsBattling()
    {
        return _battling;
    }

    public void UpdateDetailLevel()
    {
        SceneCameraMgr cameraMgr = GetComponent<SceneCameraMgr>();
        // Detail levels 3, 2 and 1 map to maximum camera heights of 19, 17 and 15. Any other level
        // leaves the current maximum unchanged, and the camera is reset either way.
        if (App.GameSettingMgr.SceneDetailLevel == 3)
        {
            cameraMgr.MaxCameraY = HIGH_DETAIL_CAMERAY;
        }
        else if (App.GameSettingMgr.SceneDetailLevel == 2)
        {

            cameraMgr.MaxCameraY = MIDDLE_DETAIL_CAMERAY;
        }
        else if (App.GameSettingMgr.SceneDetailLevel == 1)
        {

            cameraMgr.MaxCameraY = LOW_DETAIL_CAMERAY;
        }
        cameraMgr.ResetCamera();
    }

    #endregion // Public

    #region Private
    [HideInInspector]
    public BuildingManager buildingManager;
    private CityViewInteractive cityviewInteractive;
  
    public const float HIGH_DETAIL_CAMERAY = 19.0f;
    public const float MIDDLE_DETAIL_CAMERAY = 17.0f;
    public const float LOW_DETAIL_CAMERAY = 15.0f;
    //--------------------------------//
    GameObject damageEffect;
    bool needEffect = false;
    bool _battling = false;
    #endregion // Private
}
