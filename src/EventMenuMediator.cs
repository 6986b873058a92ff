using System.Collections.Generic;

/// <summary>
/// Switches the view of the open event menu when a channel is picked (EventMenuSwitch); picking
/// the channel already shown changes nothing.
/// </summary>
public class EventMenuMediator : Mediator<EventMenuClick>
{
    public enum EventMenuChannel
    {
        Alliance,
        General,
        Research,
        Item,
    }

    public static readonly Dictionary<EventMenuChannel, GUIViewId> ChannelViews = new Dictionary<EventMenuChannel, GUIViewId>
    {
        { EventMenuChannel.Alliance, GUIViewId.AllianceView },
        { EventMenuChannel.General, GUIViewId.GeneralView },
        { EventMenuChannel.Research, GUIViewId.ResearchView },
        { EventMenuChannel.Item, GUIViewId.ItemShopView },
    };

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.EventMenuSwitch, OnEventMenuSwitch);
    }

    void OnEventMenuSwitch(object param)
    {
        var t = param as Tupple<EventMenuChannel, object>;
        if (t == null || !View.Activated || View.ActivingDeactiving)
        {
            return;
        }

        GUIViewId viewId = ChannelViews[t.Item1];
        if (View.CurrentViewId == viewId)
        {
            return;
        }

        // Same layout as OpenEventMenu's args: the view id, its argument, then the argument again
        // at index 3 for the views that read it there.
        object[] args = t.Item2 == null
            ? new object[] { viewId, null, false }
            : new object[] { viewId, t.Item2, false, t.Item2 };
        App.GUIMgr.MainChrome.eventMenuSwitch.HightItemByChannel(t.Item1);
        App.TaskMgr.Exec(View.AttachGUIView(viewId, args));
    }
}
