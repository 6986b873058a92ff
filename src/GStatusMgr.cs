/*
 * Keeps one active game state at a time, built by reflection from the type registry that Init
 * fills. The lazily created singleton installs a new EventMgr and registers the state types on
 * first access. EnterStatus exits and destroys the old state, then creates, inits and enters the
 * new one, while Update forwards each frame to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EventKit;
using proto_structs;

public class GStatusMgr
{
    private GStatus mCurStatus = null;

    private Dictionary<GStatusId, Type> mStatusTypeDic = new Dictionary<GStatusId, Type>();

    private static GStatusMgr mInstant = null;

    public static GStatusMgr Instant
    {
        get
        {
            if (null == mInstant)
            {
                mInstant = new GStatusMgr();
                // Init runs only when the singleton is first built, so the EventMgr swap and
                // registrations happen once.
                mInstant.Init();
            }
            return mInstant;
        }
    }

    public GStatusId CurrentStatus
    {
        get
        {
            if (null == mCurStatus)
            {
                return GStatusId.None;
            }
            return mCurStatus.StatusId;
        }
    }

    public void Init()
    {
        App.EventMgr = new EventMgr();
        RegisterStatus(GStatusId.StartUp, typeof(GStatusStartUp));
        RegisterStatus(GStatusId.DownLoad, typeof(GStatusDownLoad));
        RegisterStatus(GStatusId.Load, typeof(GStatusLoad));
        RegisterStatus(GStatusId.Login, typeof(GStatusLogin));
        RegisterStatus(GStatusId.Fte, typeof(GStatusFte));
        RegisterStatus(GStatusId.Playing, typeof(GStatusPlaying));
        RegisterStatus(GStatusId.Restart, typeof(GStatusRestart));
    }

    public void EnterStatus(GStatusId statusId, object param = null)
    {
        GStatusId lastStatusId = GStatusId.None;
        if (null != mCurStatus)
        {
            lastStatusId = mCurStatus.StatusId;
            // Exit gets the incoming id and runs before Destroy, while the old state's listeners
            // are still attached.
            mCurStatus.Exit(statusId);
            mCurStatus.Destroy();
            mCurStatus = null;
        }

        // An unregistered id throws KeyNotFoundException; each transition builds a fresh instance,
        // so no state data carries over.
        mCurStatus = Activator.CreateInstance(mStatusTypeDic[statusId]) as GStatus;
        mCurStatus.Init(this);
        // The previous id is None on the first transition.
        mCurStatus.Enter(lastStatusId);
    }

    public void Update()
    {
        if (null != mCurStatus)
        {
            mCurStatus.Update();
        }
    }

    private void RegisterStatus(GStatusId statusId, Type type)
    {
        mStatusTypeDic.Add(statusId, type);
    }
}
