/// <summary>
/// Restarts the game. On entry it cleans up app state, reloads the loading scene, prepares the app
/// and starts GUI initialisation, all in one synchronous chain of sub-states. When GuiMgrInitFinish
/// arrives, it copies any channel, mobile id and token passed on entry into the application proxy
/// and hands control to the StartUp state.
/// </summary>
public class GStatusRestart : GStatus
{
    #region GStatusRestart子状态

    private enum RestartStatusId
    {
        CleanUp,
        DoPrepare,
        InitGui,
    }

    #endregion

    private object mParam;
    private RestartStatusId mStatusId;

    public GStatusRestart()
        : base()
    {
    }

    public override GStatusId StatusId
    {
        get { return GStatusId.Restart; }
    }

    public override void OnInit()
    {
        InitListener();
    }

    private void InitListener()
    {
        AddListener(EventId.GuiMgrInitFinish, OnGuiMgrInitFinish);
    }

    public override void OnEnter(GStatusId lastStatusId, object param = null)
    {
        mParam = param;
        EnterStatus(RestartStatusId.CleanUp);
    }

    private void EnterStatus(RestartStatusId statusId, object param = null)
    {
        mStatusId = statusId;
        switch (mStatusId)
        {
            case RestartStatusId.CleanUp:
                // 清理资源。
                App.DoCleanUp();
                // Listeners are cleared after cleanup and then re-added, so GuiMgrInitFinish is
                // still heard.
                ClearListener();
                InitListener();
                UnityEngine.Application.LoadLevel(SceneId.scn_loading.ToString());
                EnterStatus(RestartStatusId.DoPrepare);
                break;
            case RestartStatusId.DoPrepare:
                App.DoPrepare();
                EnterStatus(RestartStatusId.InitGui);
                break;
            case RestartStatusId.InitGui:
                var initGuiTask = new InitGUITask();
                // The chain stops here, and OnGuiMgrInitFinish continues once the GUI task
                // finishes.
                App.TaskMgr.Exec(initGuiTask.InitGUIMgr());
                break;
            default:
                break;
        }
    }

    private void OnGuiMgrInitFinish(object param)
    {
        //如果是从重进登陆流程  一些数据需要重置
        if (null != mParam)
        {
            // A parameter of any other type is ignored.
            Tupple<string, string, string> data = mParam as Tupple<string, string, string>;
            if (null != data)
            {
                App.ProxyMgr.ApplicationProxy.channel = data.Item1;
                App.ProxyMgr.ApplicationProxy.mobileId = data.Item2;
                App.ProxyMgr.ApplicationProxy.androidUserToken = data.Item3;
            }
        }

        mStatusMgr.EnterStatus(GStatusId.StartUp);
    }
}
