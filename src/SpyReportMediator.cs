/*
 * Opens the spy report view with its list prepared. It shows a mail's spy content together with
 * level info looked up from the report's sentry level.
 */
using proto_structs;
using UnityEngine;

public class SpyReportMediator : ShowHideMediator<SpyReportView>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.InitListView();
    }

    public void SetData(MailVo mailVO)
    {
        View.SetData(mailVO, App.ProxyMgr.MarchProxy.GetSpyLevelInfo((int)mailVO.ReportContent.spyContent.sentry_lvl));
    }

    public void SetCoordModel(GameObject coordModel)
    {
        View.SetCoordModel(coordModel);
    }
}
