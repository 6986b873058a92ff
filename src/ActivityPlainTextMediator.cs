/*
 * Fills the plain text activity panel from the custom activity info whenever the activity switch
 * event reports the plain text type.
 */
using UnityEngine;
using proto_structs;

public class ActivityPlainTextMediator : Mediator<ActivityPlainTextView>
{
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.ActivitySwitch, delegate(object param) {
            // The event parameter arrives boxed as an int and is cast to the activity type; any
            // other type is ignored.
            ActivityDataManager.ActivityType type = (ActivityDataManager.ActivityType)((int)param);
            if (type != ActivityDataManager.ActivityType.PlainText)
            {
                return;
            }
            RpCustomActivityInfo info = App.ProxyMgr.ActivityLevelGiftProxy.CustomInfo;
            Utils.AssertNotNull(info);
            View.SetData(info.title, info.content);
        });
    }
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
    }
}
