/*
 * Forwards mail data and the coordinate model to the transport report view, and initializes the
 * view each time the mediator is opened.
 */
using proto_structs;
using UnityEngine;

public class TransportReportMediator : ShowHideMediator<TransportReportView>
{
    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.Init();
    }

    public void SetData(MailVo mailVO)
    {
        View.SetData(mailVO);
    }

    public void SetCoordModel(GameObject coordModel)
    {
        View.SetCoordModel(coordModel);
    }
}
