/*
 * Runs the GDS manager's start, data and finish steps in order, then sets up the proxies that
 * depend on that data, and posts GdsInitFinish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class InitGDSTask : Task
{
    public InitGDSTask()
    {
    }

    //---------------------------------------------------------------------------
    public override IEnumerator Exec()
    {
        yield return App.GDSMgr.StartInit();
        yield return App.GDSMgr.InitGDSData();
        // Corrupt data hides the scene switcher and offers a restart. The task stops here, so
        // FinishInit, the proxy setup and GdsInitFinish are all skipped.
        if(App.GDSMgr.IsDataCorrupted)
        {
            App.GUIMgr.CloseAllDialogs(()=>{
                var sceneSwitcher = GameObject.Find("SceneSwitcher");
                if(sceneSwitcher != null)
                    sceneSwitcher.SetActive(false);
                App.GUIMgr.OpenConfirmation("数据文件错误!",()=>{App.Restart();});
            });
            yield break;
        }
        yield return App.GDSMgr.FinishInit();
        App.ProxyMgr.InitGDSDependentProxys();
        
        App.ProxyMgr.PaymentProxy.OnGDSInitFinish();
        
        App.EventMgr.Post(EventId.GdsInitFinish, null);
    }
}
