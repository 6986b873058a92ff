using System;
using UnityEngine;

/// <summary>
/// Guild search: a tag input, a search button and the result list.
/// </summary>
public class AllianceSearchView : GUIView
{
    public AllianceListView allianceListView;
    public UIInput input;
    public UILabel lblSearchTag;

    public Action<string> hdlSearchBtnClicked;

    public void OnBtnSearchClicked()
    {
        string tag = input.value == null ? string.Empty : input.value.Trim();
        if (hdlSearchBtnClicked != null)
            hdlSearchBtnClicked(tag);
    }
}
