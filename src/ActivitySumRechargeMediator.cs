/*
 * Refreshes the summed recharge panel on open, on every heartbeat, and whenever the recharge
 * activity data updates.
 */
using UnityEngine;

public class ActivitySumRechargeMediator : Mediator<ActivitySumRechargeView>
{
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.ActivitySumRechargeUpdate, (object param) =>{ View.UpdateData();});
        AddListener(EventId.HeartBeat, (object param) =>{ View.UpdateData();});
    }
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.UpdateData();
    }
}
