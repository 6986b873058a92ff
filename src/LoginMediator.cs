/*
 * Fills the login view with a fixed host list, the mobile id and the FTE save points. A connect
 * click stores the chosen host and mobile id on the application proxy and posts the click event.
 */
using System;
using common;
using proto_structs;
using System.Collections.Generic;

public class LoginMediator : Mediator<LoginView>
{
    public LoginMediator()
    {
        
    }

    public override void OnRegister()
    {
        base.OnRegister();

        LoginView.ViewModel viewModel = new LoginView.ViewModel();

        viewModel.ips = new List<string>()
        {  
            AppEnv.ServerHost("gateway.server.example"),
            "10.0.6.143",
            "192.168.0.59",
            "192.168.0.62",
            "192.168.0.65",
            "192.168.0.113",
            "192.168.0.138",
            "192.168.0.179",
            "192.168.0.169",
            "10.0.6.169"
        };

        viewModel.defaultIpIdx = 0;
        // The stored server host is preselected when it appears in the list; otherwise index 0
        // stays.
        if (!string.IsNullOrEmpty(App.ProxyMgr.ApplicationProxy.ServerIp))
        {
            int idx = -1;
            idx = viewModel.ips.IndexOf(App.ProxyMgr.ApplicationProxy.ServerIp);
            if (idx >= 0)
            {
                viewModel.defaultIpIdx = idx;
            }
        }
        viewModel.mobileId = App.ProxyMgr.ApplicationProxy.mobileId;

        viewModel.fteSavePoints = new List<string>();
        var savePoints = Enum.GetValues(typeof(FTEStepSavePoint));
        // Save points are added in the order Enum.GetValues returns them, stopping at SQUADCENTER,
        // so that value and every value after it are left out.
        foreach (var item in savePoints)
        {
            FTEStepSavePoint sp = (FTEStepSavePoint)item;
            if (sp == FTEStepSavePoint.SQUADCENTER)
            {
                break;
            }
            viewModel.fteSavePoints.Add(sp.ToString());
        }

        View.SetData(viewModel);

        View.SetLoginStatus("Idle", true);

        View.hdlConnect = OnConnect;
    }

    void OnConnect(string ip, string mobileId)
    {
        App.ProxyMgr.ApplicationProxy.mobileId = mobileId;

        // The stored address is normalized by Utils, while the event below carries the host as
        // entered.
        App.ProxyMgr.ApplicationProxy.ConnectServerIp = Utils.GetIpAddressStandardNotation(ip);
        // Disabling the button stops repeat clicks from posting more connect events.
        View.btnLogin.isEnabled = false;
        App.EventMgr.Post(EventId.LoginViewBtnClick, ip);
    }
}
