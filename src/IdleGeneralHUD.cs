/*
 * Shows a localized label over a building when at least one general has no team and a march team
 * could still take one; otherwise it hides. Visibility is the AND of an external flag, driven by
 * dragging, and an internal flag that is recomputed from proxies on every UpdateSelf.
 */
using UnityEngine;
using System.Collections.Generic;

public class IdleGeneralHUD : BuildingSingleHUD
{
    protected bool externalVisible = true;
    protected bool internalVisible = true;

    public UILabel lblIdleGeneral;

    public override void Init(object obj)
    {
        base.Init(obj);
        // Starts the external flag from the prefab's current active state, so the first
        // SyncFinalVisible keeps that state as its external half.
        externalVisible = gameObject.activeSelf;
        this.lblIdleGeneral.text = DI18n.T("common.assignable_generals");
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

    void SyncInternalVisible()
    {
        // suppress as early as possible otherwise it doesn't show up at all
        if (AppEnv.SuppressHUD && AppEnv.IsFTE)
        {
            internalVisible = false;
            return;
        }
        if (null != App.ProxyMgr && null != App.ProxyMgr.GeneralProxy
                    && null != App.ProxyMgr.MarchTeamProxy)
        {
            // check for generals
            bool hasIdleGeneral = false;
            List<proto_structs.General> generalList = App.ProxyMgr.GeneralProxy.GeneralList.generalList;
            foreach (proto_structs.General g in generalList)
            {
                // A negative teamPosition marks a general who is assigned to no team.
                if (g.teamPosition < 0) { hasIdleGeneral = true; break; }
            }
            // check for spare capacity
            bool hasSpareCapacity = false;
            if (hasIdleGeneral)
            {
                // Fewer existing teams than active squads means a new team can be formed; e.g. 3
                // teams with ActiveSquadCount 4 counts as spare capacity.
                if (App.ProxyMgr.MarchTeamProxy.marchTeamList.marchTeam.Count < App.ProxyMgr.MarchTeamProxy.ActiveSquadCount)
                {
                    hasSpareCapacity = true;
                }
                else
                {
                    // maybe there's unused team, check for empty slots
                    foreach (proto_structs.MarchTeam t in App.ProxyMgr.MarchTeamProxy.marchTeamList.marchTeam)
                    {
                        if (!(MarchTeamProxy.IsTeamInIdle(t.status))) { continue; } // not available
                        int occupied = 0;
                        foreach (proto_structs.General g in t.generalList) { if (g != null) { occupied++; } }
                        // An idle team holding fewer than five non-null generals has a free slot;
                        // e.g. a team with 3 non-null generals passes this check.
                        if (occupied < 5) { hasSpareCapacity = true; break; }
                    }
                }
            }
            internalVisible = hasSpareCapacity;
        }
        else
        {
            internalVisible = false;
        }
    }

    // called externally; respect inner flag
    public override void UpdateSelf()
    {
        // The internal flag must be recomputed before SyncFinalVisible, so that activation
        // reflects current proxy data.
        base.UpdateSelf();
        SyncInternalVisible();
        SyncFinalVisible();
    }
}
