using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Bottom console of the main chrome. It shows one state at a time: General (the squad slots) or
/// Chat (the mail and report tabs with a preview); in Chat the content can be expanded to the
/// full mailbox or report box view and folded back.
/// </summary>
public class ConsoleMenu : ChromeIconsMenu
{
    public enum ConsoleMenuState
    {
        General,
        Chat,
    }

    public enum ConsoleNavButtonPos
    {
        Left,
        Right,
    }

    public ConsoleNavigationMenu marchTeamMenu;
    public ConsoleNavigationChatMenu chatMenu;
    public ConsoleNavigationButton leftButton;
    public ConsoleNavigationButton rightButton;
    public GameObject contentRoot;
    public ConsoleMenuState leftButtonState = ConsoleMenuState.General;
    public ConsoleMenuState rightButtonState = ConsoleMenuState.Chat;

    public Func<GUIViewId> getSubViewIdHdl;
    public Action<ConsoleMenuState> switchStateHandler;
    public Action closeAllSubmenusHdl;
    public Action foldHandler;

    private ConsoleMenuState _state = ConsoleMenuState.General;
    private bool _folded = true;
    private bool _activingDeactiving = false;

    public bool Folded { get { return _folded; } }
    public bool ActivingDeactiving { get { return _activingDeactiving; } }
    public ConsoleMenuState State { get { return _state; } }

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        GUIAnchor anchor = GetComponent<GUIAnchor>();
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(anchor.position.x, -anchor.height), new Vector2(anchor.position.x, anchor.position.y), openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(anchor.position.x, anchor.position.y), new Vector2(anchor.position.x, -anchor.height), closeDuration);

        ShowState(_state);
        Utils.SetActive(contentRoot, false);
    }

    public ConsoleMenuState CurrentMenuState(ConsoleNavButtonPos pos)
    {
        return pos == ConsoleNavButtonPos.Left ? leftButtonState : rightButtonState;
    }

    /// <summary>
    /// Switches to state (folding the chat content first) and then runs afterOpen.
    /// </summary>
    public void OpenState(ConsoleMenuState state, Action afterOpen = null)
    {
        if (_state != state)
        {
            if (!_folded)
            {
                Fold();
            }
            if (closeAllSubmenusHdl != null)
            {
                closeAllSubmenusHdl();
            }
            _state = state;
            ShowState(state);
            if (switchStateHandler != null)
            {
                switchStateHandler(state);
            }
        }

        if (afterOpen != null)
        {
            afterOpen();
        }
    }

    public void OnLeftButtonClick()
    {
        OpenState(leftButtonState);
    }

    public void OnRightButtonClick()
    {
        OpenState(rightButtonState);
    }

    /// <summary>
    /// Expands the chat content to the current sub view, or folds it back to the preview.
    /// </summary>
    public void OnExpandClick()
    {
        if (_activingDeactiving)
        {
            return;
        }

        if (_folded)
        {
            GUIViewId viewId = getSubViewIdHdl != null ? getSubViewIdHdl() : GUIViewId.None;
            if (viewId != GUIViewId.None)
            {
                App.TaskMgr.Exec(AttachGUIViewAndActive(viewId, true, Vector3.zero, null));
            }
        }
        else
        {
            Fold();
        }
    }

    public IEnumerator AttachGUIView(GUIViewId viewId)
    {
        yield return App.GUIMgr.AddSubviewCoroutine(this, contentRoot, viewId, Vector3.zero, null);
    }

    /// <summary>
    /// Replaces the content with viewId at localPos; with active set the content is expanded.
    /// </summary>
    public IEnumerator AttachGUIViewAndActive(GUIViewId viewId, bool active, Vector3 localPos, object param)
    {
        if (_activingDeactiving)
        {
            yield break;
        }
        _activingDeactiving = true;

        yield return App.GUIMgr.RmvAllSubviewsCoroutine(this);
        yield return App.GUIMgr.AddSubviewCoroutine(this, contentRoot, viewId, localPos, null, param);
        if (active)
        {
            Utils.SetActive(contentRoot, true);
            _folded = false;
        }

        _activingDeactiving = false;
    }

    private void Fold()
    {
        App.GUIMgr.RmvAllSubviews(this);
        Utils.SetActive(contentRoot, false);
        _folded = true;
        if (foldHandler != null)
        {
            foldHandler();
        }
    }

    private void ShowState(ConsoleMenuState state)
    {
        Utils.SetActive(marchTeamMenu.gameObject, state == ConsoleMenuState.General);
        Utils.SetActive(chatMenu.gameObject, state == ConsoleMenuState.Chat);
    }
}
