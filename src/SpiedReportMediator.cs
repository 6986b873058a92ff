/*
 * Forwards the spied report's mail data and coordinate model to its view without change.
 */
using proto_structs;
using UnityEngine;

public class SpiedReportMediator : ShowHideMediator<SpiedReportView>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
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
