using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of the alliance diary: the event text, built from the diary type and its players and
/// title, and the time it happened.
/// </summary>
public class AllianceReportItem : MonoBehaviour
{
    public UILabel lblContent;
    public UILabel lblTime;

    public void SetData(proto_structs.AllianceDiary data)
    {
        var param = new Dictionary<string, object>();
        param.Add("player_name", data.playerName);
        param.Add("operator_name", data.operatorName);
        param.Add("title", AllianceProxy.getTitle(data.allianceTitle));
        if (data.contributeDiary != null)
        {
            param.Add("gold", data.contributeDiary.gold);
            param.Add("contribute", data.contributeDiary.contribute);
        }
        lblContent.text = DI18n.T("alliance.diary." + data.type.ToString().ToLower(), param);
        lblTime.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(data.CreatedAt));
    }
}
