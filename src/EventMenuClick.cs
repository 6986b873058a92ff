using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event menu of the main chrome: an icon among the chrome menus that, once activated, shows a
/// full panel holding one GUIView (GeneralView, AllianceView, ItemShopView...) with its title, the
/// channel switch and, for views that have one, the footer.
/// </summary>
public class EventMenuClick : ChromeIconsMenu
{
    public enum EventType
    {
        EventChannel,
        Questions,
        GiftCodes,
        GMSChat,
        GMSChatGM,
    }

    /// <summary>
    /// One entry of the channel switch: what it opens, its label key, icon and place in the list.
    /// </summary>
    public class EventMenuItemInfo
    {
        public EventType type = EventType.EventChannel;
        public EventMenuMediator.EventMenuChannel channel;
        public string name;
        public string icon;
        public int order;
    }

    public GameObject panelRoot;
    public GameObject viewRoot;
    public UILabel lblTitle;
    public float activeDuration = 0.3f;

    private bool _activated = false;
    private bool _activingDeactiving = false;
    private GUIView _curView;

    public bool Activated { get { return _activated; } }
    public bool ActivingDeactiving { get { return _activingDeactiving; } }
    public GUIViewId CurrentViewId { get { return _curView != null ? _curView.viewId : GUIViewId.None; } }

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        UIPanel panel = GetComponent<UIPanel>();
        openingAnim = new FloatPropertyUpdateAnimation(panel, 0f, 1f, "alpha", openDuration);
        openingAnim.easeType = GoEaseType.Linear;
        closingAnim = new FloatPropertyUpdateAnimation(panel, 1f, 0f, "alpha", closeDuration);
        closingAnim.easeType = GoEaseType.Linear;
        if (viewRoot == null)
        {
            viewRoot = panelRoot;
        }
        Utils.SetActive(panelRoot, false);
    }

    /// <summary>
    /// Loads the view into the panel (args reach its mediator) and, with active set, shows the
    /// panel. Calls while a transition runs are dropped.
    /// </summary>
    public IEnumerator AttachGUIViewAndActive(GUIViewId viewId, bool active, params object[] args)
    {
        if (_activingDeactiving)
        {
            yield break;
        }
        _activingDeactiving = true;

        yield return AttachGUIView(viewId, args);

        if (active && !_activated)
        {
            Utils.SetActive(panelRoot, true);
            UIPanel panel = panelRoot.GetComponent<UIPanel>();
            yield return new UIPanelAlphaAnimation(panel, 0f, 1f, activeDuration).DoAnimation();
            _activated = true;
        }

        _activingDeactiving = false;
    }

    /// <summary>
    /// Hides the panel and the footer, then removes the view.
    /// </summary>
    public IEnumerator DettachGUIViewAndDeative()
    {
        if (_activingDeactiving || !_activated)
        {
            yield break;
        }
        _activingDeactiving = true;

        UIPanel panel = panelRoot.GetComponent<UIPanel>();
        yield return new UIPanelAlphaAnimation(panel, 1f, 0f, activeDuration).DoAnimation();
        Utils.SetActive(panelRoot, false);
        ShowFooter(null);

        yield return DettachGUIView();

        _activated = false;
        _activingDeactiving = false;
    }

    /// <summary>
    /// Replaces the shown view by viewId; the footer follows the new view.
    /// </summary>
    public IEnumerator AttachGUIView(GUIViewId viewId, params object[] args)
    {
        yield return DettachGUIView();

        GUIView loaded = null;
        yield return App.GUIMgr.AddSubviewCoroutine(this, viewRoot, viewId, Vector3.zero, (GUIView v) => { loaded = v; }, args);
        _curView = loaded;
        if (loaded == null)
        {
            yield break;
        }

        if (lblTitle != null)
        {
            lblTitle.text = DI18n.T("eventmenu." + viewId.ToString().ToLower() + ".title");
        }

        IEventMenuView menuView = loaded.GetComponent<IEventMenuView>();
        if (menuView != null)
        {
            if (menuView.HasFooter())
            {
                menuView.SetFooterHandler(ShowFooter);
            }
            else
            {
                ShowFooter(null);
            }
            menuView.AfterAttach();
        }
    }

    private IEnumerator DettachGUIView()
    {
        if (_curView != null)
        {
            _curView = null;
            yield return App.GUIMgr.RmvAllSubviewsCoroutine(this);
        }
    }

    private void ShowFooter(EventMenuFooter.FooterInfo info)
    {
        var mainChrome = App.GUIMgr.MainChrome;
        if (mainChrome != null && mainChrome.eventMenuFooter != null)
        {
            mainChrome.eventMenuFooter.SetInfo(info);
        }
    }

    /// <summary>
    /// Click of a channel switch item; the item carries its EventMenuItemInfo as the listener
    /// parameter.
    /// </summary>
    public void OnMenuSelect(GameObject go)
    {
        var info = UIEventListener.Get(go).parameter as EventMenuItemInfo;
        if (info == null)
        {
            return;
        }
        App.EventMgr.Post(EventId.EventMenuSwitch, new Tupple<EventMenuMediator.EventMenuChannel, object>(info.channel, null));
    }

    public void OnBtnCloseClicked()
    {
        App.GUIMgr.MainChrome.CloseEventMenu();
    }
}
