/*
 * Passes report mail data and the coordinate model straight to the reinforce report view.
 */
using proto_structs;
using UnityEngine;

public class ReinforceReportMediator : ShowHideMediator<ReinforceReportView>
{
    public void SetData(MailVo mailVO)
    {
        View.SetData(mailVO);
    }

    public void SetCoordModel(GameObject coordModel)
    {
        View.SetCoordModel(coordModel);
    }
}
