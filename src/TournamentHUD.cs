/*
 * Cycles through the background images of tournaments that are active or not yet started, showing
 * one at a time over a building and hiding when none qualify. DoValidate rebuilds the image list
 * and visibility on init and whenever a tournament list update event arrives. UpdateSelf only
 * picks which image to show from server time. Cleanup unregisters the listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentHUD : BuildingSingleHUD, EventKit.IEventListener
{
    public LoadTexture texIcon;
    public float switchInterval = 10;
    protected bool externalVisible = true;
    protected bool internalVisible = true;
    protected List<string> slogans = new List<string>();

    public override void Init(object obj)
    {
        base.Init(obj);
        DoValidate();
        UpdateSelf();
        SyncFinalVisible();
        App.EventMgr.Register(EventId.TournamentListUpdated, this);
    }

    public override void Cleanup()
    {
        slogans.Clear();
        App.EventMgr.Remove(EventId.TournamentListUpdated, this);
        base.Cleanup();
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

    void DoValidate()
    {
        slogans.Clear();
        foreach (KeyValuePair<string, proto_structs.TournamentInfo> kv in App.ProxyMgr.TournamentProxy.Tournaments)
        {
            if (kv.Value.GetStage() == TournamentStage.ACTIVE || kv.Value.GetStage() == TournamentStage.NOT_START)
            {
                slogans.Add(kv.Value.bg_image);
            }
        }
        internalVisible = (slogans.Count > 0);
    }
    public override void UpdateSelf()
    {
        base.UpdateSelf();
        // hide while in FTE
        if (AppEnv.IsFTE && AppEnv.SuppressHUD)
        {
            Utils.SetActive(gameObject, false);
            return;
        }
        // Returning while internalVisible is false also keeps the modulo below from running on an
        // empty list.
        if (!internalVisible || null == App.ProxyMgr || null == App.ProxyMgr.ApplicationProxy) { return; }

        float pos = App.ProxyMgr.ApplicationProxy.CurrentServerTime / switchInterval;
        // Each image stays up for switchInterval time units; e.g. server time 135 with interval 10
        // and 3 images gives 13.5 % 3 = 1.5, so index 1.
        float idx = pos % slogans.Count;

        texIcon.spriteName = slogans[(int)idx];

        SyncFinalVisible();
    }

    public void OnEvent(EventId eventId, object param)
    {
        // Refreshes the list and visibility; the shown image changes on the next UpdateSelf.
        DoValidate();
        SyncFinalVisible();
    }
}
