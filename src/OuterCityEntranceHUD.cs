/*
 * Shows the outer city entrance marker only while JobProxy.HasSatelliteCBJ is false. It hides
 * while dragging, when FTE HUD suppression is on, or when AppEnv.IsPublication is set.
 */
using UnityEngine;

public class OuterCityEntranceHUD : BuildingSingleHUD
{
    protected bool externalVisible = true;
    protected bool internalVisible = true;

    public override void Init(object obj)
    {
        base.Init(obj);
        externalVisible = gameObject.activeSelf;

        UpdateSelf();
    }

    public override void SetDragging(bool isDragging) { Visible = !isDragging && !AppEnv.IsPublication; }

    public override bool Visible
    {
        get { return externalVisible; }
        set { externalVisible = value; SyncFinalVisible(); }
    }

    void SyncFinalVisible()
    {
        Utils.SetActive(gameObject, internalVisible && externalVisible);
    }

    public override void UpdateSelf()
    {
        base.UpdateSelf();
        // Both early returns deactivate the object without touching the flags, so internalVisible
        // keeps its last value.
        if (AppEnv.IsFTE && AppEnv.SuppressHUD)
        {
            Utils.SetActive(gameObject, false);
            return;
        }
        if (AppEnv.IsPublication)
        {
            Utils.SetActive(gameObject, false);
            return;
        }
        internalVisible = !App.ProxyMgr.JobProxy.HasSatelliteCBJ;
        SyncFinalVisible();
    }
}
