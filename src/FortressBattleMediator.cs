/*
 * Keeps the fortress battle dialog fed with detail and log data for one fortress. OnRegister
 * subscribes to data events and adds a per-frame DoUpdate. OnOpen takes the fortress id,
 * initializes the view and makes a masked first request. DoUpdate polls according to fortress
 * state: it closes the dialog once when the fortress is closed and re-requests on intervals while
 * the fortress is waiting or fighting. isRequestingData holds back new polls while a detail
 * request is outstanding.
 */
using UnityEngine;

public class FortressBattleMediator : Mediator<FortressBattleDialog>
{
    protected string fortressId;
    private long timestamp;
    private bool isClosing;

    private bool isRequestingData;

    /// <summary>
    /// Poll intervals, in the same units as CurrentServerTime after its cast to long.
    /// </summary>
    private long intervalNoMatch = 5;
    private long intervalInBattle = 5;

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.FortressDetailReceived, RefreshFortressDetail);
        AddListener(EventId.FortressLogsReceived, RefreshFortressLogs);
        AddListener(EventId.MarchTeamStatUpdated, OnMarchTeamStatUpdated);
        App.UpdateMgr.AddUpdate(DoUpdate);
        // Seeded at registration, so the first poll in the waiting state comes a full interval
        // later.
        timestamp = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        fortressId = param as string;
        View.Init(fortressId, App.ProxyMgr.PlayerProxy.player.campType);

        RequestBattleData(true);

        DoUpdate();
    }

    public override void OnRemove()
    {
        App.UpdateMgr.RmvUpdate(DoUpdate);
        base.OnRemove();
    }

    private void RefreshFortressDetail(object param)
    {
        // Events for other fortresses are ignored. A detail event for this fortress also ends the
        // pending request.
        if (fortressId != param as string)
        {
            return;
        }
        isRequestingData = false;
        View.RefreshDetailData(App.ProxyMgr.BorderFortressProxy.GetFortressDetail(fortressId));
    }

    private void RefreshFortressLogs(object param)
    {
        if (fortressId != param as string)
        {
            return;
        }
        View.RefreshLogData(App.ProxyMgr.BorderFortressProxy.GetFortressLogs(fortressId));
    }

    private void OnMarchTeamStatUpdated(object param)
    {
        RequestBattleData(false);
    }

    private void DoUpdate()
    {
        if (null == App.ProxyMgr
            || App.ProxyMgr.ApplicationProxy == null
            || App.ProxyMgr.BorderFortressProxy == null)
        {
            return;
        }

        if (isClosing)
        {
            return;
        }

        // While a request is pending or the app is reconnecting, the view keeps ticking but no new
        // poll is sent.
        if (isRequestingData || AppEnv.Reconnecting)
        {
            View.OnUpdate();
            return;
        }

        var proxy = App.ProxyMgr.BorderFortressProxy;
        var detail = proxy.GetFortressDetail(fortressId);
        if (detail == null)
        {
            RequestBattleData(false);
            View.RefreshDetailData(null);
            View.OnUpdate();
            return;
        }

        //刷新数据
        var state = detail.GetFortressState();
        if (state == FortressState.CLOSED)
        {
            // isClosing makes the close call happen once and stops all later polling and view
            // updates.
            isClosing = true;
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        }
        else if (state == FortressState.WAITING
            || state == FortressState.UNKNOWN)
        {
            var now = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            // Waiting polls are rate-limited by timestamp. Example: with timestamp 100 and an
            // interval of 5, the next request goes out at now 106.
            if (now > intervalNoMatch + timestamp)
            {
                timestamp = now;
                RequestBattleData(false);
            }
        }
        else if (state == FortressState.FIGHTING)
        {
            var now = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            // While fighting, the threshold comes from the last match time rather than timestamp.
            // This can hold on every frame, and isRequestingData is what limits it to one
            // outstanding request.
            if (now > detail.lastMatchAt + intervalInBattle)
            {
                RequestBattleData(false);
            }
        }

        View.OnUpdate();
    }

    void RequestBattleData(bool showMask)
    {
        // Set before the requests are sent; both the success and the failure callback of the
        // detail request clear it. The log request has no callback and does not affect the flag.
        isRequestingData = true;

        App.ProxyMgr.BorderFortressProxy.RqFortressDetails(
            fortressId,
            showMask,
            () => { isRequestingData = false; },
            () => { isRequestingData = false; });

        App.ProxyMgr.BorderFortressProxy.RqFortressLogs(
            fortressId,
            showMask);
    }
}
