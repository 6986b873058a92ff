/*
 * Updates the protection timer on open and on every App.UpdateMgr tick until removal. The timer
 * shows only while the city's defense end time lies ahead of server time and the view isn't
 * hidden.
 */
using UnityEngine;
using EventKit;

public class ProtectMenuMediator : Mediator <ProtectMenu>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        UpdateView();
        App.UpdateMgr.AddUpdate(UpdateView);
    }

    public override void OnRemove()
    {
        App.UpdateMgr.RmvUpdate(UpdateView);
        base.OnRemove();
    }

    void UpdateView()
    {
        if (View.isHidden)
        {
            Utils.SetActive(View.gameObject, false);
            return;
        }
        long curTime = System.Convert.ToInt64(App.ProxyMgr.ApplicationProxy.CurrentServerTime);
        long defenceEndTime = App.ProxyMgr.CityProxy.city.defenseUntil;
        // For example, defenseUntil 1000 with server time 940 shows 60 seconds; at 1000 or later
        // the menu is hidden.
        if (defenceEndTime > curTime)
        {
            Utils.SetActive(View.gameObject, true);
            View.SetTime(System.Convert.ToInt32(defenceEndTime - curTime));
        }
        else
        {
            Utils.SetActive(View.gameObject, false);
        }
    }
}
