using System;

/// <summary>
/// A view shown inside the event menu: it may give the footer its text and is told once it is
/// attached.
/// </summary>
public interface IEventMenuView
{
    void SetFooterHandler(Action<EventMenuFooter.FooterInfo> setFooterHdl);
    void AfterAttach();
    bool HasFooter();
}
