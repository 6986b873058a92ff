/*
 * Base for long-lived data holders. Init runs DoInit once and logs on repeats; Destroy runs
 * DoDestroy only after Init and resets the flag, so Init can run again.
 */
using UnityEngine;

// 只有少数无法归类的需要长期驻留的数据放在Proxy中（如背包数据）
public abstract class Proxy {
    protected bool isInited;

    protected Proxy() {

    }
    public void Init() {
        if (!isInited) {
            DoInit();
            isInited = true;
        }else {
            DebugLogger.LogError(this.GetType() + " Proxy inited mutiple times!");
        }
    }
    public abstract void DoInit();
    
    public void Destroy() {
        if (isInited) {
            DoDestroy();
            isInited = false;
        }
    }
    public abstract void DoDestroy();
}
