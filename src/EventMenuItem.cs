using System;
using UnityEngine;

/// <summary>
/// One entry of the event menu channel switch; a click is reported to the switch, which keeps one
/// entry highlighted.
/// </summary>
public class EventMenuItem : MonoBehaviour
{
    public UILabel lblName;
    public UISprite sprIcon;
    public GameObject highlight;

    [HideInInspector]
    public EventMenuClick.EventMenuItemInfo menuInfo;
    public Action<EventMenuItem> clickHandler;

    private bool _highlighted = false;

    public void Init(EventMenuClick.EventMenuItemInfo info)
    {
        menuInfo = info;
        lblName.text = DI18n.T(info.name);
        sprIcon.spriteName = info.icon;
        Utils.SetActive(highlight, _highlighted);
    }

    /// <summary>
    /// Returns whether the highlight changed.
    /// </summary>
    public bool Highlight(bool on)
    {
        if (_highlighted == on)
        {
            return false;
        }
        _highlighted = on;
        Utils.SetActive(highlight, on);
        return true;
    }

    void OnClick()
    {
        if (clickHandler != null)
        {
            clickHandler(this);
        }
    }
}
