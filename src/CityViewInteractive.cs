/*
 * Turns screen clicks in the city into scene actions and moves the city camera. Each LateUpdate,
 * while both the global and local gesture flags are on, input is fed to a click gesture. A click
 * raycasts from the camera and lets the building manager handle the hits first, then posts either
 * the parade-UI trigger or a plain scene click. The camera helpers compute a target position for a
 * slot and tween the camera there.
 */
using UnityEngine;

public class CityViewInteractive
{
    #region Properties

    public bool GestureEnabled { set { _gestureEnabled = value; } }

    #endregion // Properties

    #region Public

    public CityViewInteractive(Camera camera, BuildingManager buildingmanager)
    {
        CityCamera = camera;
        buildingManager = buildingmanager;
        InitInteractive();
    }
    #endregion // Public

#region Private

   

    void InitInteractive()
    {
        _input = new InputWrapper();
        _clickGesture = new InputKit.ClickGesture(_input);
        _clickGesture.ClickHandler = OnClick;
    }

    

    public void LateUpdate()
    {
        if (AppEnv.SceneGestureEnabled && _gestureEnabled)
        {
            _input.Begin();
            _clickGesture.Update();
            _input.End();
        }
    }

    void OnClick(Vector2 screenPos)
    {
        // Statistic
        string[] stat = { string.Format("{0},{1},city", (int)screenPos.x, (int)screenPos.y) };
        App.StatisticsMgr.AddOperationSample(stat);

        Ray ray = CityCamera.ScreenPointToRay(screenPos);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        // A false return from the building manager ends the click here. With no manager, the hits
        // go on to the checks below.
        if (buildingManager != null && !buildingManager.OnSceneClick(hits))
        {
            return;
        }
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.name == "ParadeUITrigger" && App.EventMgr != null)
            {
                App.EventMgr.Post(EventId.TriggerParadeUI);
                return;
            }
        }
        // Posted only when nothing above has consumed the click.
        App.EventMgr.Post(EventId.SceneClick, SceneClickType.None);
    }

    Vector3 LookAt(CityBuildingSlot buildingSlot)
    {      
        Vector3 buildingPos = buildingSlot.transform.localPosition;
        Transform anchor = null;
        // Targets the building's "anchor" child by world position if it exists, otherwise the
        // slot's local position, and keeps the camera's current height.
        if(buildingSlot.building != null)
            anchor = buildingSlot.building.transform.Find("anchor");
        if (anchor != null) 
            buildingPos = anchor.position;
        SceneCameraMgr camera = SceneCameraMgr.Current;
        Vector3 camPos = camera.camera.transform.localPosition;

        Vector3 newpos = camera.LookAt(buildingPos, MapView.MapInfoHighlightPos, camPos.y);

        return newpos;
    }

    public void TweenCameraTo(Vector3 newpos, float duration = 0.2f)
    {
        SceneCameraMgr scm = SceneCameraMgr.Current;
        Vector3 prePos = scm.camera.transform.localPosition;
        
        GoTweenConfig gotweenconfig = new GoTweenConfig();
        
        // Tweens a value from 0 to 1 and lerps the camera from its start to the target position;
        // at 0.5 the camera is halfway.
        FloatCallbackTweenProterty floatcallbackproperty = new FloatCallbackTweenProterty(0, 1, delegate(float obj) {
            scm.MoveCameraTo(Vector3.Lerp(prePos, newpos, obj));
        }, false);
        
        gotweenconfig.addTweenProperty(floatcallbackproperty);
        
        Go.to(CityCamera.transform, duration, gotweenconfig);
        
    }

    public void FocusToSlot(uint slotId)
    {
        CityBuildingSlot buildingSlot = buildingManager.GetSlot((int)slotId);
        Vector3 newpos = LookAt (buildingSlot);
        TweenCameraTo(newpos, 0.2f);
    }

    public void ClickTheSlot(int slotId)
    {
        if (buildingManager != null)
        {
            buildingManager.ClickTheSlot(slotId);
        }
    }

    #endregion // Private

    private InputWrapper _input;
    private InputKit.ClickGesture _clickGesture;
    private bool _gestureEnabled = true;

    private Camera CityCamera;
    private BuildingManager buildingManager;

}
