using System;
using UnityEngine;

/// <summary>
/// Member row of the move-city dialog; the mediator fills it and a tap selects it.
/// </summary>
public class AllianceMoveCityMemberItem : MonoBehaviour
{
    public UILabel GenralLevel;
    public UISprite GeneralIcon;
    public UILabel GeneralName;
    public UILabel Power;
    public UILabel TitleName;
    public UISprite TitleIcon;
    public UISprite HighlightSpr;

    public Action OnPressHandler;

    void OnClick()
    {
        if (OnPressHandler != null)
            OnPressHandler();
    }
}
