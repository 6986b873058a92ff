using System;
using UnityEngine;

/// <summary>
/// Dialog listing alliance members to move the city next to, with the move button.
/// </summary>
public class AllianceMoveCityDialog : GUIDialog
{
    public ListView listView;
    public GameObject itemTemplate;
    public UIButton MoveCityBtn;

    public Action MoveCityBtnClk;

    private ListViewWrapper mListViewWrapper;

    public ListViewWrapper ListViewWrapper { get { return mListViewWrapper; } }

    /// <summary>
    /// Must run before ListViewWrapper is used; the row height comes from the template's GUIAnchor.
    /// </summary>
    public void Init()
    {
        GUIAnchor anchor = itemTemplate.GetComponent<GUIAnchor>();
        mListViewWrapper = new ListViewWrapper(listView, itemTemplate, (int)anchor.Height);
    }

    public void OnMoveCityBtnClicked()
    {
        if (MoveCityBtnClk != null)
            MoveCityBtnClk();
    }
}
