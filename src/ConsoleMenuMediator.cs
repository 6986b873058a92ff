/*
 * Runs a console menu with two parts: a chat navigation area with Mail and Report tabs that
 * previews the newest item of the selected tab, and a row of four march-team slots that show lock
 * state, job progress and per-team submenu actions. OnOpen builds both menus, subscribes to game
 * events and gives the view callbacks, so later changes arrive as events and the view asks back
 * through GetSubViewId and StateSwitched. The selected tab lives in curMenuState, and _marches and
 * _items hold the marches that have jobs along with their slot widgets. _raiseRequest marks that
 * another screen has lifted the team row above its dialog, and mClickCloseAction decides whether
 * outside clicks close open submenus.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using proto_structs;

public class ConsoleMenuMediator : Mediator<ConsoleMenu> {
    /// <summary>
    /// Tabs of the chat area; Global is never assigned here, but as the first member it is the
    /// default value of curMenuState, so the first switch to Report or Mail always counts as a
    /// change.
    /// </summary>
    public enum ChatMenuState {
        Global,
        Chat,
        Mail,
        Report,
    }

    /// <summary>
    /// Event payload for RaiseMarchTeamNavMenu: getDefaultPositionHandler returns a slot index to
    /// animate, or -1 for none; resumeHandler is run by ReturnToMainChrome after the squad dialog;
    /// needShowTween also opens the General state.
    /// </summary>
    public class RaiseMarchTeamNavMenuRequest {
        public System.Func<int> getDefaultPositionHandler;
        public IEnumerator resumeHandler;
        public bool needShowTween = false;
    }

    private ConsoleNavigationChatMenuItem mailMenu;
    private ConsoleNavigationChatMenuItem reportMenu;
    public ChatMenuState curMenuState;
    private MailItem _mailItem;
    private ReportItem _reportItem;

    /// <summary>
    /// Set while a team submenu action runs and cleared by ReleaseSubmenuState, so repeated clicks
    /// in that window are dropped.
    /// </summary>
    private bool _submenuClicking = false;

    /// <summary>
    /// When false, scene clicks and NGUI clicks no longer close open team submenus; set through the
    /// EnableClickCloseAction event.
    /// </summary>
    bool mClickCloseAction = true;

    public override void OnOpen(object param)
    {
        // InitNavMenu must run before MyMarchUpdated below, because UpdateJobTeamData and
        // UpdateWaitingTeamData index View.marchTeamMenu.items, which InitMarchTeamNavMenu lays
        // out.
        base.OnOpen(param);

        InitNavMenu();

        // 注册事件
        AddListener(EventId.MarchTeamsReceived, OnMarchTeamReceived);
        AddListener(EventId.MarchTeamStatUpdated, OnMarchTeamStatUpdated);

        AddListener(EventId.RaiseMarchTeamNavMenu, OnRaiseMarchTeamNavMenuRequestReceived);
        AddListener(EventId.LowerMarchTeamNavMenu, OnLowerMarchTeamNavMenuRequestReceived);

        AddListener(EventId.BuildingListReceived, OnBuildingListReceived);

        AddListener(EventId.EnableClickCloseAction, EnabelClickCloseAction);
        AddListener(EventId.CloseAllSubMenus, CloseAllSubMenus);
        // Dragging the scene is treated like a close request, so open submenus collapse as soon as
        // the map moves.
        AddListener(EventId.SceneDragBegin, CloseAllSubMenus);

        AddListener(EventId.MyMarchUpdated, MyMarchUpdated);

        AddListener(EventId.SceneClick, OnSceneClick);

        AddListener(EventId.MailsReceived, OnMailsReceived);
        // Deleting or reading mail uses the same handler as receiving mail, so the unread badges
        // and the preview are recomputed from the proxy each time.
        AddListener(EventId.MailDeleted, OnMailsReceived);
        AddListener(EventId.MailReaded, OnMailsReceived);

        AddListener(EventId.NGUIEvent, OnNguiInput);

        AddListener(EventId.PopupReportMenu, PopupReportMenu);

        AddListener(EventId.HeartBeat, OnHeartBeat);

        AddListener(EventId.GeneralsReceived, OnUpdateMessageDot);
        AddListener(EventId.UnitListReceived, OnUpdateMessageDot);

        // The view calls back through these delegates: it asks which subview belongs to the
        // current tab, reports state switches, and closes all team submenus.
        View.getSubViewIdHdl = GetSubViewId;
        View.switchStateHandler = StateSwitched;
        View.closeAllSubmenusHdl = CloseAllMarchTeamSubMenusImmediately;

        // Runs one initial sync with a null param, so job and waiting displays reflect marches
        // that existed before the mediator opened.
        MyMarchUpdated(null);
    }

    public void InitNavMenu()
    {
        InitChatNavMenu();
        InitMarchTeamNavMenu();
    }

	public void StateSwitched (ConsoleMenu.ConsoleMenuState consoleMenuState)
	{
        // Only entering Chat is handled, and it selects the Mail tab; other console states leave
        // the chat tab unchanged.
        switch (consoleMenuState)
        {
            case ConsoleMenu.ConsoleMenuState.Chat:
                UpdateChatMenuState(ChatMenuState.Mail);
                break;
        }
	}

    /// <summary>
    /// Each heartbeat recomputes the remaining job time of every tracked march, so progress bars
    /// advance without new march events.
    /// </summary>
    public void OnHeartBeat (object param)
    {
        UpdateMarchTeamProgress();
    }

    public void PopupReportMenu (object param)
    {
        App.GUIMgr.MainChrome.CloseEventMenu();
        // The Report switch runs in OpenState's completion callback; popup is true so a folded
        // view also expands.
        View.OpenState(ConsoleMenu.ConsoleMenuState.Chat, () => UpdateChatMenuState(ChatMenuState.Report, true));
    }

    /// <summary>
    /// Runs as a task so the switch can bail out while the view is still animating; callers get no
    /// completion signal.
    /// </summary>
    private void UpdateChatMenuState(ChatMenuState chatMenuState, bool popup = false)
    {
        App.TaskMgr.Exec(UpdateChatMenuStateCo(chatMenuState, popup));
    }

    private IEnumerator UpdateChatMenuStateCo(ChatMenuState chatMenuState, bool popup)
    {
        // A switch requested mid-animation is dropped, not queued, and curMenuState keeps its old
        // value.
        if (View.ActivingDeactiving)
        {
            yield break;
        }
        // Selecting the tab that is already active does nothing, so repeated clicks never reload
        // the subview.
        if (curMenuState == chatMenuState)
        {
            yield break;
        }

        curMenuState = chatMenuState;

        // Highlights only the item whose menuState equals the new tab.
        foreach (ConsoleNavigationChatMenuItem chatMenuItem in _chatMenuItems)
        {
            chatMenuItem.ChangeColor(chatMenuItem.menuState == chatMenuState);
        }

        // When folded, only the small preview is refreshed and no subview is attached; with popup
        // set the view expands, for example after PopupReportMenu.
        if (View.Folded)
        {
            RefreshPreview();
            if (popup)
            {
                // 展开, 带动画
                View.OnExpandClick();
            }
            yield break;
        }

        GUIViewId viewId = GetSubViewId();
        if (viewId == GUIViewId.None)
        {
            yield break;
        }

        // 全关
        App.GUIMgr.RmvAllSubviews(View);

        // Every subview is removed first, so at most one of MailboxView and ReportboxView is
        // attached after the switch.
        App.TaskMgr.Exec(View.AttachGUIView(viewId));
    }

    /// <summary>
    /// Holds the two chat tabs in order Mail then Report, matching items[0] and items[1] of
    /// View.chatMenu.
    /// </summary>
    private List<ConsoleNavigationChatMenuItem> _chatMenuItems = new List<ConsoleNavigationChatMenuItem>();
    private void InitChatNavMenu()
    {
        _chatMenuItems.Clear();
        // Folding or unfolding refreshes the preview for whichever tab is active.
        View.foldHandler = () =>
        {
            RefreshPreview();
        };

        // 一行两个
        View.chatMenu.menuCount = 2;

        View.chatMenu.Layout(new List<int>
        {
            265,
        });

        List<GameObject> items = View.chatMenu.items;

        // Tabs are bound by index, so items[0] is Mail and items[1] is Report; the layout must
        // create at least two items.
        mailMenu = items[0].GetComponent<ConsoleNavigationChatMenuItem>();
        mailMenu.sprMenu.spriteName = "console_mail";
        mailMenu.menuState = ChatMenuState.Mail;
        mailMenu.lblName.text = DI18n.T("button.mails");
        _chatMenuItems.Add(mailMenu);

        reportMenu = items[1].GetComponent<ConsoleNavigationChatMenuItem>();
        reportMenu.sprMenu.spriteName = "console_report";
        reportMenu.menuState = ChatMenuState.Report;
        reportMenu.lblName.text = DI18n.T("button.reports");
        _chatMenuItems.Add(reportMenu);

        foreach (var menu in _chatMenuItems)
        {
            // Tab clicks pass popup true, so clicking a tab in a folded view expands it.
            menu.onClickHandler = (menuState) => UpdateChatMenuState(menuState, true);
        }

        // Badges are filled before the first tab switch; the Report switch then starts as a task,
        // while chatMenu.Init runs right after on this call.
        UpdateChatNavMenu();
        UpdateChatMenuState(ChatMenuState.Report, false);
        View.chatMenu.Init();

        View.chatMenu.hdlOnDefaultPreviewClicked = () => View.OnExpandClick();
    }

    /// <summary>
    /// Shows the newest entry of the current tab (index 0 of page 1) in the chat preview slot, or
    /// clears the slot if that tab has no entries; Global leaves it untouched.
    /// </summary>
    private void RefreshPreview()
    {
        switch (curMenuState)
        {
        case ChatMenuState.Mail:
            // When a report preview exists it is detached so the mail preview can take the slot.
            if (_reportItem != null)
            {
                View.chatMenu.DettachPreview();
            }
            MailList mailList = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_MAILS, 1);
            if (mailList.GetCount() > 0)
            {
                if (_mailItem == null)
                {
                    // The template loads asynchronously and _mailItem is set only inside the
                    // callback, so until the load finishes later refreshes still see null.
                    App.ResMgr.Load("MailItemTemplate", (GameObject obj) =>
                    {
                        GameObject go = GameObject.Instantiate(obj);
                        _mailItem = go.GetComponent<MailItem>();
                        _mailItem.SetData(mailList.GetMailVoByIndex(0));
                        // The list-only widgets (selection toggle and time background) are hidden
                        // in preview form, and clicking the preview expands the chat area.
                        _mailItem.tglSelect.gameObject.SetActive(false);
                        _mailItem.lblTime.transform.FindChild("bg").gameObject.SetActive(false);
                        UIEventListener.Get(go).onClick += go1 => View.OnExpandClick();
                        View.chatMenu.AttachToPreview(go);
                    }, err =>
                    {
                        Debug.LogError("###Load MailItemTemplate failed: " + err);
                    });
                }
                else
                {
                    // The existing preview is reused and only its data is replaced with the newest
                    // mail.
                    _mailItem.SetData(mailList.GetMailVoByIndex(0));
                }
            }
            else
            {
                View.chatMenu.DettachPreview();
            }
            break;
        case ChatMenuState.Report:
            // Mirrors the Mail case: the mail preview is detached before a report preview is
            // shown.
            if (_mailItem != null)
            {
                View.chatMenu.DettachPreview();
            }
            MailList reportList = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
            if (reportList.GetCount() > 0)
            {
                if (_reportItem == null)
                {
                    // Same lazy template load as for mail, using the report template and the
                    // report list.
                    App.ResMgr.Load("ReportItemTemplate", (GameObject obj) =>
                    {
                        GameObject go = GameObject.Instantiate(obj);
                        _reportItem = go.GetComponent<ReportItem>();
                        _reportItem.SetData(reportList.GetMailVoByIndex(0));
                        _reportItem.tglSelect.gameObject.SetActive(false);
                        _reportItem.lblTime.transform.FindChild("bg").gameObject.SetActive(false);
                        UIEventListener.Get(go).onClick += go1 => View.OnExpandClick();
                        View.chatMenu.AttachToPreview(go);
                    }, err =>
                    {
                        Debug.LogError("###Load ReportItemTemplate failed: " + err);
                    });
                }
                else
                {
                    _reportItem.SetData(reportList.GetMailVoByIndex(0));
                }

            }
            else
            {
                View.chatMenu.DettachPreview();
            }
            break;
        }
    }

    /// <summary>
    /// Badges and preview are both recomputed from the mail proxy, so this handler needs nothing
    /// from its param.
    /// </summary>
    private void OnMailsReceived(object param)
    {
        UpdateChatNavMenu();
        RefreshPreview();
    }

    private void UpdateChatNavMenu()
    {
        // 更新个数
        int unreadMsgCount = App.ProxyMgr.MailProxy.UnreadMessageCount(MailCategory.MAIL_CATEGORY_MAILS);
        // The second argument turns the badge on only when the count is positive.
        mailMenu.SetData(unreadMsgCount, unreadMsgCount > 0);

        int unreadReportCount = App.ProxyMgr.MailProxy.UnreadMessageCount(MailCategory.MAIL_CATEGORY_REPORTS);
        reportMenu.SetData(unreadReportCount, unreadReportCount > 0);

        // Example: 3 unread mails and 2 unread reports give 5 on the nav button.
        int totalUnread = unreadMsgCount + unreadReportCount;
        // The left button is checked first; if neither button currently shows Chat, no button
        // badge changes.
        if (View.CurrentMenuState(ConsoleMenu.ConsoleNavButtonPos.Left) == ConsoleMenu.ConsoleMenuState.Chat)
        {
            View.leftButton.SetData(totalUnread);
        }
        else if (View.CurrentMenuState(ConsoleMenu.ConsoleNavButtonPos.Right) == ConsoleMenu.ConsoleMenuState.Chat)
        {
            View.rightButton.SetData(totalUnread);
        }
    }

    private IEnumerator OpenContentViewCo(GUIViewId vieId)
    {
        yield return View.AttachGUIViewAndActive(GUIViewId.MailboxView, true, Vector3.zero, null);
    }

    /// <summary>
    /// Maps the tab to the subview to attach; Global and any other value give None, which makes
    /// UpdateChatMenuStateCo attach nothing.
    /// </summary>
    public GUIViewId GetSubViewId()
    {
        switch (curMenuState)
        {
            case ChatMenuState.Mail:
                return GUIViewId.MailboxView;
            case ChatMenuState.Report:
                return GUIViewId.ReportboxView;
        }
        return GUIViewId.None;
    }

    private void EnabelClickCloseAction(object param)
    {
        // The param must be a boxed bool; any other payload makes the cast throw.
        mClickCloseAction = (bool)param;
    }

    private void CloseAllSubMenus(object param)
    {
        CloseAllMarchTeamSubMenusImmediately();
    }

    private void OnSceneClick (object param)
    {
        // The param must be a boxed int that is cast to SceneClickType; clicks on PvP/PvE tiles
        // leave submenus open.
        SceneClickType type = (SceneClickType)(int)param;
        if (type == SceneClickType.PvpAndPveTile)
        {
            return;
        }

        if (!mClickCloseAction)
        {
            return;
        }

        CloseAllMarchTeamSubMenusImmediately();
    }

    private void OnNguiInput(object param)
    {
        if (!mClickCloseAction)
        {
            return;
        }

        GUIMgr.NGUIEvent nguiEvent = param as GUIMgr.NGUIEvent;
        // Only OnClick events count; a click whose object sits under a ConsoleNavigationMenu is a
        // click on the menu itself and keeps submenus open.
        if (nguiEvent.funcName == "OnClick")
        {
            ConsoleNavigationMenu consoleNavigationMenu = nguiEvent.go.GetComponentInParent<ConsoleNavigationMenu>();
            if (consoleNavigationMenu == null)
            {
                CloseAllMarchTeamSubMenusImmediately();
            }
        }
    }

    /// <summary>
    /// Despite its name, the close runs as a task and may finish on later frames if an item is
    /// still animating.
    /// </summary>
    private void CloseAllMarchTeamSubMenusImmediately()
    {
        App.TaskMgr.Exec(CloseAllMarchTeamSubMenusImmediatelyCo());
    }

    private IEnumerator CloseAllMarchTeamSubMenusImmediatelyCo()
    {
        // Items are handled one after another: each one waits until its pop animation ends, then
        // is hidden without animation if it is open.
        foreach (GameObject generalMenuGo in View.marchTeamMenu.items)
        {
            ConsoleNavigationTeamMenuItem generalMenu = generalMenuGo.GetComponent<ConsoleNavigationTeamMenuItem>();
            while (generalMenu.Popping)
            {
                yield return null;
            }
            if (generalMenu.Popuped)
            {
                generalMenu.HideSubMenusImmediately();
            }
        }
    }

    /// <summary>
    /// Used as the items' closeOtherSubMenusHandler: every open item except the one at position
    /// except is hidden in parallel through one MultiTask, and the coroutine ends when all hide
    /// tasks finish.
    /// </summary>
    private IEnumerator CloseAllMarchTeamSubMenusCo(UIAnimTask animTask, int except)
    {
        MultiTask hideTask = new MultiTask();
        foreach (GameObject generalMenuGo in View.marchTeamMenu.items)
        {
            ConsoleNavigationTeamMenuItem generalMenu = generalMenuGo.GetComponent<ConsoleNavigationTeamMenuItem>();
            if (generalMenu.teamPosition != except && generalMenu.Popuped)
            {
                hideTask.AddSubTask(generalMenu.HideSubMenusCo(animTask, false));
            }
        }
        yield return hideTask.Exec();
    }

    /// <summary>
    /// Team items may cancel only when no raise request is active, so the lifted row stays in place
    /// until LowerMarchTeamNavMenu clears _raiseRequest.
    /// </summary>
    public bool IsCanCancel()
    {
        if (_raiseRequest != null)
        {
            return false;
        }

        return true;
    }

    private void SubMenuHandlerSquad(proto_structs.MarchTeam marchTeam, ConsoleNavigationTeamMenuItem.SubMenuItemType itemType)
    {
        if (marchTeam != null)
        {
            // Dialogs close first; then the main chrome is hidden and the squad center opens at
            // the team's slot with ReturnToMainChrome as its return routine.
            App.GUIMgr.CloseAllDialogs(() => {
                App.GUIMgr.MainChrome.HideExcept();
                App.GUIMgr.OpenDialog(GUIDialogId.SquadCenter, marchTeam.position, null, ReturnToMainChrome());
            });
            
        }
    }
    private void SubMenuHandlerPosition(proto_structs.MarchTeam marchTeam, ConsoleNavigationTeamMenuItem.SubMenuItemType itemType)
    {
        if (marchTeam != null)
        {
            // A team defending while the player is outside the city only switches to the city
            // scene; nothing else happens on that click.
            if(MarchTeamProxy.IsTeamInDefenderBattle(marchTeam.status) && !App.SceneMgr.IsInCityScene)
            {
                GameUtils.SwitchToCityScene();
            }
            else
            {
                MarchVO march = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
                if(march == null)
                {
                    // With no march the team may still be the city's defense team in a fight; only
                    // then and outside the city does it switch scenes, otherwise the click does
                    // nothing.
                    bool oppo = MarchTeamProxy.IsTeamInFighting(marchTeam.status);

                    if(oppo && App.ProxyMgr.CityProxy.city.defenseTeamId == marchTeam.marchTeamId && !App.SceneMgr.IsInCityScene)
                    {
                        GameUtils.SwitchToCityScene();
                    }
                }
                else
                {
                    switch (marchTeam.status)
                    {
                        case proto_structs.MarchTeamStatus.TEAM_MARCHING:
                        case proto_structs.MarchTeamStatus.TEAM_RETREAT:
                            // In the map scene the camera focuses the march; from any other scene
                            // the map is entered with a focus-on-march argument.
                            if (App.SceneMgr.IsInMapScene)
                            {
                                App.GUIMgr.MainChrome.CloseCityInfoView();
                                MapView.Current.SetFocusMarch(march.MarchInfo.id, true);
                            }
                            else
                            {
                                GameUtils.SwitchToMapScene(new SceneMap.EnterArg() { action = SceneMap.EnterArg.Action.FocusOnMarch, marchId = march.MarchInfo.id });
                            }
                            break;
                        case proto_structs.MarchTeamStatus.TEAM_BATTLE:
                        case proto_structs.MarchTeamStatus.TEAM_WAITING:
                            // The first callback is empty, so only a successful result with a
                            // non-expired battle switches to the realtime battle scene.
                            App.ProxyMgr.BattleProxy.GetBattleInfoByMarchTeamId(marchTeam.marchTeamId, () =>
                            {
                            }, bi =>
                            {
                                if (bi.info != null && !BattleProxy.IsBattleExpired(bi.info))
                                {
                                    App.GUIMgr.CloseAllDialogs();
                                    App.GUIMgr.MainChrome.CloseCityInfoView();
                                    GameUtils.SwitchToRealtimeBattleScene(bi.info);
                                }
                            });
                            break;
                        case proto_structs.MarchTeamStatus.TEAM_MINING:
                        case proto_structs.MarchTeamStatus.TEAM_REINFORCE:
                            App.ProxyMgr.MapProxy.MoveTo(march.dst);
                            break;
                        default:
                            // Statuses not listed above throw, so callers reach this only for the
                            // listed march statuses.
                            throw new System.NotImplementedException();
                    }
                }
            }
        }
    }
    private void SubMenuHandlerSpeed(proto_structs.MarchTeam marchTeam, ConsoleNavigationTeamMenuItem.SubMenuItemType itemType)
    {
        if (marchTeam != null)
        {
            MarchVO march = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
            // Only a march that is still moving can be sped up, and it also needs a job id;
            // without one the click is ignored.
            if (march != null && march.IsMarching())
            {
                string jobId = App.ProxyMgr.JobProxy.GetJobIdByMarchId(march.MarchInfo.id);
                if (string.IsNullOrEmpty(jobId))
                {
                    return;
                }

                // The destination is copied before the dialog opens, so the callback moves the
                // camera to where the march was heading when the dialog opened.
                Coord marchDst = march.dst;
                App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, new Tupple<string, System.Action>(jobId, () =>
                {
                    if (App.SceneMgr.IsInMapScene)
                    {
                        MapView.Current.MoveTo(marchDst);
                    }
                }));
            }
        }
    }
    private void SubMenuHandlerRecall(proto_structs.MarchTeam marchTeam, ConsoleNavigationTeamMenuItem.SubMenuItemType itemType)
    {
        if (marchTeam == null)
        {
            return;
        }
        MarchVO march = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
        if (march != null)
        {
            // This path only recalls a march that can return without breaking; breaking recalls go
            // through OnSubmenuHandlerRecallMarch.
            if (march.CanRecallNoBreak())
            {
                App.ProxyMgr.MarchTeamProxy.RecallMarchTeam(marchTeam.marchTeamId);
            }
        }
    }

    /// <summary>
    /// Clears the click guard only after Task.Wait(1) completes, so actions launched by one click
    /// cannot start again right away.
    /// </summary>
    private IEnumerator ReleaseSubmenuState()
    {
        yield return Task.Wait(1);
        _submenuClicking = false;
    }

    private void OnSubmenuClick(proto_structs.MarchTeam marchTeam, ConsoleNavigationTeamMenuItem.SubMenuItemType itemType)
    {
        // A click during the guard window is ignored without any feedback.
        if (_submenuClicking)
        {
            return;
        }
        _submenuClicking = true;
        switch (itemType)
        {
            case ConsoleNavigationTeamMenuItem.SubMenuItemType.Squad:
                SubMenuHandlerSquad(marchTeam, itemType);
                break;
            case ConsoleNavigationTeamMenuItem.SubMenuItemType.Position:
                SubMenuHandlerPosition(marchTeam, itemType);
                break;
            case ConsoleNavigationTeamMenuItem.SubMenuItemType.Speedup:
                SubMenuHandlerSpeed(marchTeam, itemType);
                break;
            case ConsoleNavigationTeamMenuItem.SubMenuItemType.Recall:
                SubMenuHandlerRecall(marchTeam, itemType);
                break;
            case ConsoleNavigationTeamMenuItem.SubMenuItemType.RecallMarch:
                OnSubmenuHandlerRecallMarch(marchTeam, itemType);
                break;
            default:
                // Unknown item types clear the guard at once and skip the release task, so they
                // never block later clicks.
                _submenuClicking = false;
                return;
        }
        App.TaskMgr.Exec(ReleaseSubmenuState());
    }

    private void OnSubmenuHandlerRecallMarch(proto_structs.MarchTeam marchTeam, ConsoleNavigationTeamMenuItem.SubMenuItemType itemType)
    {
        if (marchTeam == null)
        {
            return;
        }
        MarchVO march = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
        if (march != null)
        {
            // A recall that needs breaking opens the item-consume dialog in city, map and battle
            // scenes; in the map it first focuses the march, and the city-battle scene offers no
            // such action.
            if (march.CanRecallWithBreak())
            {
                if (App.SceneMgr.IsInCityScene)
                {
                    App.GUIMgr.OpenDialog(GUIDialogId.ItemConsumeDialog, march);
                }
                else if (App.SceneMgr.IsInMapScene)
                {
                    App.GUIMgr.MainChrome.CloseCityInfoView();
                    MapView.Current.SetFocusMarch(march.MarchInfo.id, false);
                    App.GUIMgr.OpenDialog(GUIDialogId.ItemConsumeDialog, march);
                }
                else if (App.SceneMgr.IsInBattleScene)
                {
                    App.GUIMgr.OpenDialog(GUIDialogId.ItemConsumeDialog, march);
                }
                else if (App.SceneMgr.IsInCityBattleScene)
                {
                    // 在战场上没有这种操作
                }
            }
        }
    }

    /// <summary>
    /// Runs on MyMarchUpdated events and once from OnOpen: syncs job displays, then waiting-order
    /// text.
    /// </summary>
    private void MyMarchUpdated(object param)
    {
        UpdateJobTeamData();
        UpdateWaitingTeamData();
    }

    /// <summary>
    /// Both dictionaries are keyed by march key and hold the same keys; UpdateMarchTeamProgress
    /// indexes _marches with _items' keys and relies on that.
    /// </summary>
    private Dictionary<string, MarchVO> _marches = new Dictionary<string, MarchVO>();
    private Dictionary<string, ConsoleNavigationTeamMenuItem> _items = new Dictionary<string, ConsoleNavigationTeamMenuItem>();
    private void UpdateJobTeamData()
    {
        // Works on a copy so filtering does not change the proxy's dictionary; only marches with
        // both a team and a job are tracked.
        Dictionary<string, MarchVO> _tmpMyMarches = new Dictionary<string, MarchVO>(App.ProxyMgr.MarchProxy.Marches);

        Utils.RemoveAll (_tmpMyMarches, m => !m.HasMarchTeam() || !m.HasJob());

        // Keys are collected first and removed afterwards, because removing from _marches while
        // enumerating it would throw.
        List<string> needRemoveKey = new List<string>();
        // 删了的
        foreach (var kv in _marches)
        {
            if (!_tmpMyMarches.ContainsKey(kv.Key))
            {
                _items[kv.Key].CloseJobAreaDisplay();
                _items.Remove(kv.Key);
                needRemoveKey.Add(kv.Key);
            }
        }

        foreach (string key in needRemoveKey)
        {
            _marches.Remove(key);
        }

        // 新加的和改变的
        foreach (var kv in _tmpMyMarches)
        {
            if (!_marches.ContainsKey(kv.Key))
            {
                _marches.Add(kv.Key, kv.Value);
                // A new march finds its slot through its team's position, for example team
                // position 2 gives items[2], and starts that slot's job display.
                MarchTeam marchTeam = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(kv.Value.MarchInfo.marchTeamId);
                GameObject marchTeamMenuGo = View.marchTeamMenu.items[(int)marchTeam.position];
                ConsoleNavigationTeamMenuItem w = marchTeamMenuGo.GetComponent<ConsoleNavigationTeamMenuItem>();
                _items.Add(kv.Key, w);
                w.StartJobAreaDisplay();
            }
            else
            {
                // A known march only refreshes its stored data, so the job display is not
                // restarted.
                _marches[kv.Key] = kv.Value;
            }
        }

        // isUpdateJob just tracks whether any job march is tracked: true when the count rises
        // above 0, false when it falls back to 0.
        if (_marches.Count > 0 && !isUpdateJob)
        {
            isUpdateJob = true;
        }
        else if (_marches.Count == 0 && isUpdateJob)
        {
            isUpdateJob = false;
        }
    }

    bool isUpdateJob = false;

    private void UpdateWaitingTeamData()
    {
        Dictionary<string, MarchVO> _tmpMyMarches = new Dictionary<string, MarchVO>(App.ProxyMgr.MarchProxy.Marches);
        foreach (var kv in _tmpMyMarches)
        {
            // Only waiting marches update their slot text with their battle order; other slots are
            // left as they were.
            if (kv.Value.MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_WAITING)
            {
                MarchTeam marchTeam = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(kv.Value.MarchInfo.marchTeamId);
                GameObject marchTeamMenuGo = View.marchTeamMenu.items[(int)marchTeam.position];
                ConsoleNavigationTeamMenuItem w = marchTeamMenuGo.GetComponent<ConsoleNavigationTeamMenuItem>();
                w.UpdateWaitingDesc(kv.Value.MarchInfo.battleOrder);
            }
        }
    }

    private void UpdateMarchTeamProgress()
    {
        foreach (var kv in _items)
        {
            // The check keeps the unsigned subtraction from wrapping: endAt 1000 and now 940 give
            // 60 remaining, while an expired job sends -1 together with its duration.
            if (_marches[kv.Key].MarchInfo.jobParams.endAt > App.ProxyMgr.ApplicationProxy.CurrentServerTime)
            {
                ulong remained = _marches[kv.Key].MarchInfo.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime;
                kv.Value.UpdateJobProgress((long)remained, (long)_marches[kv.Key].MarchInfo.jobParams.duration);
            }
            else
            {
                kv.Value.UpdateJobProgress(-1, (long)_marches[kv.Key].MarchInfo.jobParams.duration);
            }
        }
    }

    private void LockedTeamClicked(uint position)
    {
        // Slot positions are 0-based but the unlock lookup takes a 1-based number, so slot 2 asks
        // for squad 3.
        int buildingLv = App.ProxyMgr.MarchTeamProxy.GetUnlockSquadBuildingLv((int)position + 1);
        var param = new Dictionary<string, object>();
        param.Add("hallofwar_level", buildingLv);
        App.GUIMgr.OpenConfirmation(DI18n.T("popup.march-team-locked", param), null);
    }

    private void CreateNewTeam(uint position)
    {
        App.GUIMgr.CloseAllDialogs(() =>
        {
            App.GUIMgr.MainChrome.HideExcept();
            App.GUIMgr.OpenDialog(GUIDialogId.SquadCenter, position, null, ReturnToMainChrome());
        });
    }

    /// <summary>
    /// As an iterator it runs only when enumerated, so _raiseRequest is read when the squad dialog
    /// returns, not when it opens.
    /// </summary>
    private IEnumerator ReturnToMainChrome()
    {
        App.GUIMgr.MainChrome.ResumeFromHide();
        // If a raise request is active, its resume routine runs after the chrome is restored.
        if(_raiseRequest != null && _raiseRequest.resumeHandler != null)
            yield return _raiseRequest.resumeHandler;
    }

    private void SelectPosition(uint position, bool selected)
    {
        Tupple<uint, bool> tupple = new Tupple<uint, bool>();
        tupple.Item1 = position;
        tupple.Item2 = selected;
        // Posts position and selected state as a Tupple for other listeners of MarchTeamSelected.
        App.EventMgr.Post(EventId.MarchTeamSelected, tupple);
    }

    private void OnMarchTeamStatUpdated(object param)
    {
        // The param is a boxed uint slot position; that slot's submenus close without animation
        // when its team's stats change.
        uint marchTeamPos = (uint)param;
        View.marchTeamMenu.items[(int)marchTeamPos].GetComponent<ConsoleNavigationTeamMenuItem>().HideSubMenusImmediately();
    }

    private void OnMarchTeamReceived(object param)
    {
        UpdateMarchteamNavMenu();
    }

    private void OnBuildingListReceived(object param)
    {
        UpdateMarchteamNavMenu();
    }

	/// <summary>
	/// Refreshes all four slots: indices below ActiveSquadCount are unlocked and filled, the rest
	/// are locked; with a count of 2, slots 0 and 1 open and 2 and 3 lock.
	/// </summary>
	private void UpdateMarchteamNavMenu() {
		List<MarchTeam> marchTeams = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam ();
		List<GameObject> items = View.marchTeamMenu.items;

		int MarchTeamCount = App.ProxyMgr.MarchTeamProxy.ActiveSquadCount;
		for (int i = 0; i < 4; i++) {
			ConsoleNavigationTeamMenuItem w = items [i].GetComponent<ConsoleNavigationTeamMenuItem> ();
			if (i < MarchTeamCount) {
				w.Locked = false;
				// Find returns null when no team sits at this position, and that null is passed on
				// to the icon lookup, SetData and UpdateMsgDot.
				MarchTeam marchTeam = marchTeams.Find (m => m.position == i);
				var GeneralIconSprName = App.ProxyMgr.MarchTeamProxy.GetGeneralSprNameByMarchTeam (marchTeam);
				w.SetData(marchTeam, GeneralIconSprName);
                UpdateMsgDot(w, marchTeam);
			} else {
				w.Locked = true;
			}
		}
	}

    private void InitMarchTeamNavMenu()
    {
        View.marchTeamMenu.menuCount = 4;
        View.marchTeamMenu.Layout();
        List<GameObject> items = View.marchTeamMenu.items;

        // Keeps the panel's initial sorting order so lowering the row can restore it after a
        // raise.
        _sortingOrderBeforeRaised = View.marchTeamMenu.GetComponent<UIPanel>().sortingOrder;

        for (int i = 0; i < 4; i++)
        {
            ConsoleNavigationTeamMenuItem w = items[i].GetComponent<ConsoleNavigationTeamMenuItem>();
            w.CreateSubMenus();

            // 添加回调
            w.closeOtherSubMenusHandler = CloseAllMarchTeamSubMenusCo;
            w.createNewTeamHandler = CreateNewTeam;
            w.lockedHandler = LockedTeamClicked;
            w.subMenuClickHandler = OnSubmenuClick;
            w.isCanCancel = IsCanCancel;
            w.teamPosition = (uint)i;
            w.selectPositionHandler = SelectPosition;
        }

        UpdateMarchteamNavMenu();
    }

    int _sortingOrderBeforeRaised;
    RaiseMarchTeamNavMenuRequest _raiseRequest;

    private void OnRaiseMarchTeamNavMenuRequestReceived(object param)
    {
        // The param is cast with as; a payload of another type leaves _raiseRequest null and the
        // needShowTween access below throws.
        _raiseRequest = param as RaiseMarchTeamNavMenuRequest;
        
        GUIMgr.GUIDialogItem dialogItem = App.GUIMgr.GetCurrentDialog();
        int sortingOrder = 0;
        if(dialogItem != null)
        {
            sortingOrder = dialogItem.dialog.SortingOrder;
        }
        // The row is lifted 100 above the current dialog, for example a dialog at 30 gives 130 for
        // both sorting order and depth; with no dialog it becomes 100.
        sortingOrder += 100;

        View.marchTeamMenu.GetComponent<UIPanel>().sortingOrder = sortingOrder;
        View.marchTeamMenu.GetComponent<UIPanel>().depth = sortingOrder;

        if(_raiseRequest.needShowTween)
            View.OpenState(ConsoleMenu.ConsoleMenuState.General);
        
        // 获取当前默认选中的位置
        if(_raiseRequest.getDefaultPositionHandler != null)
        {
            int defaultPosition = _raiseRequest.getDefaultPositionHandler();
            // A value of -1 means no slot to highlight; any other value must be a valid index into
            // the four items.
            if(defaultPosition != -1)
            {
                //raise
                ConsoleNavigationTeamMenuItem menu = View.marchTeamMenu.items[defaultPosition].GetComponent<ConsoleNavigationTeamMenuItem>();
                UIAnimTask animTask = menu.GetRaiseUpAnimTask();
                App.UIAnimMgr.StartAnim(animTask);
            }
        }
    }

    private void OnLowerMarchTeamNavMenuRequestReceived(object param)
    {
        // Lowering without an active raise does nothing; otherwise the saved sorting order is
        // restored and depth is set to that order plus 100.
        if(_raiseRequest != null)
        {
            _raiseRequest = null;
            View.marchTeamMenu.GetComponent<UIPanel>().sortingOrder =  _sortingOrderBeforeRaised;
            View.marchTeamMenu.GetComponent<UIPanel>().depth = _sortingOrderBeforeRaised + 100;
        }
    }

    /// <summary>
    /// Runs on generals or unit list updates and refreshes only the dots of unlocked slots, leaving
    /// locks and data as they are.
    /// </summary>
    private void OnUpdateMessageDot(object param)
    {
        List<MarchTeam> marchTeams = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam ();
        List<GameObject> items = View.marchTeamMenu.items;

        int MarchTeamCount = App.ProxyMgr.MarchTeamProxy.ActiveSquadCount;
        for (int i = 0; i < 4; i++) {
            ConsoleNavigationTeamMenuItem w = items [i].GetComponent<ConsoleNavigationTeamMenuItem> ();
            if (i < MarchTeamCount) {
                MarchTeam marchTeam = marchTeams.Find (m => m.position == i);
                UpdateMsgDot(w, marchTeam);
            }
        }
    }

    /// <summary>
    /// The dot shows only when all four checks pass: fewer than 5 generals, team idle, some general
    /// with no slot (teamPosition below 0), and available troops not 0; a null team passes the
    /// first two checks.
    /// </summary>
    private void UpdateMsgDot(ConsoleNavigationTeamMenuItem marchTeamMenu, MarchTeam marchTeam)
    {
        bool bShow =
            (marchTeam == null || marchTeam.generalList == null || marchTeam.generalList.Count < 5);
        if (!bShow)
        {
            marchTeamMenu.UpdateMsgDot(bShow);
            return;
        }

        bShow =
            (marchTeam == null || marchTeam.status == MarchTeamStatus.TEAM_IDLE) ;
        if (!bShow)
        {
            marchTeamMenu.UpdateMsgDot(bShow);
            return;
        }

        // 是否有没有站位的general
        bShow = false;
        // A single general without a position is enough for this check to pass.
        foreach (General general in App.ProxyMgr.GeneralProxy.GeneralList.generalList) {
            if (general.teamPosition < 0) {
                bShow = true;
                break;
            }
        }

        if (!bShow)
        {
            marchTeamMenu.UpdateMsgDot(bShow);
            return;
        }

        bShow = false;

        // 是否有空闲的unit
        bShow = App.ProxyMgr.TroopProxy.AvailableTroopCount != 0;
        marchTeamMenu.UpdateMsgDot(bShow);
    }
}
