/*
 * Shows the troop count against troop capacity over a building. It hides when capacity is zero or
 * proxies are missing, and while dragging.
 */
using UnityEngine;
using System;

public class MilitaryRosterHUD : BuildingSingleHUD
{
    protected bool externalVisible = true;
    protected bool internalVisible = true;

    public UILabel lblRoster;

    public override void Init(object obj)
    {
        base.Init(obj);
        externalVisible = gameObject.activeSelf;

        UpdateSelf();
    }

    public override void SetDragging(bool isDragging) { Visible = !isDragging; }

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
        // Deactivates directly, leaving internalVisible at its previous value.
        if (AppEnv.IsFTE && AppEnv.SuppressHUD)
        {
            Utils.SetActive(gameObject, false);
            return;
        }
        if (null != App.ProxyMgr && null != App.ProxyMgr.TroopProxy && null != App.ProxyMgr.JobProxy)
        {
            // Counts training troops along with owned ones; e.g. 1200 owned plus 300 training with
            // capacity 2000 reads 1500/2000.
            UInt64 total = App.ProxyMgr.TroopProxy.OwnedAllTroopCount + Convert.ToUInt64(App.ProxyMgr.JobProxy.TrainingTroopNumber);
            UInt64 cap = App.ProxyMgr.TroopProxy.TroopCapacity;
            // Zero capacity clears the text and hides the HUD instead of showing a count over 0.
            if (0 == cap)
            {
                // if 0 cap, keep it empty and don't show the text
                this.lblRoster.text = string.Empty;
                internalVisible = false;
            }
            else
            {
                lblRoster.text = total + "/" + cap;
                internalVisible = true;
            }
        }
        else
        {
            internalVisible = false;

        }
        SyncFinalVisible();
    }
}
