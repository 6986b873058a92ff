/*
 * Keeps the activity dialog current: it refreshes the view on every heartbeat, builds the activity
 * list when opened, and removes sub-view mediators before the dialog is removed.
 */
using UnityEngine;
using proto_structs;

public class ActivityMediator : Mediator<ActivityDialog>
{

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.HeartBeat, delegate(object param) {
            View.UpdateView();
        });
    }
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.InitActivityList();
    }
    public override void OnBeforeRemove()
    {
        base.OnBeforeRemove();
        View.RemoveSubViewMediator();
    }

}
