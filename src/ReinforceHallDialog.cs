/*
 * Shows the reinforcement detail dialog. It sets the localized title, marks the title's GUIAnchor
 * dirty after the text change, and hands the team list to the list view.
 */
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class ReinforceHallDialog : GUIDialog
{
    public ReinforceHallListView listView;
    public UILabel lblTitle;
    
    public void SetData(List<RpReinforceTeam> reinforceTeams)
    {
		lblTitle.text = DI18n.T("reinforce.detail.title");
		lblTitle.GetComponent<GUIAnchor>().SetDirty();
        listView.SetData(reinforceTeams);
    }
}
