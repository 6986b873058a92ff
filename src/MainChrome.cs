/*
 * Builds and runs the main screen's chrome. InitChrome creates each icon menu from its template,
 * records the menus in _originMenus and allMenus, parents them under this object, and then lets
 * the base chrome initialize. Panel changes run as coroutines on App.TaskMgr, where one MultiTask
 * closes one group of menus and opens another after a delay. City info instead goes through
 * App.UIAnimMgr, so a new request interrupts one already running. MainChromeMediator attaches
 * mediators to the child menus when the chrome opens, removes them when it is removed, refreshes
 * the resource bar after city, research and building events, and shows the home compass only on
 * the map scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainChrome : Chrome
{
    public ResourceMenu resourceMenuTemplate;
    public PlayerInfoMenu playerInfoMenuTemplate;
    public JobMenu jobMenuTemplate;
    public ConsoleMenu consoleMenuTemplate;
    public PayMenu payMenuTemplate;
    public EventMenuClick eventMenuTemplate;
    public MapMenu mapMenuTemplate;
    public CityInfoMenu cityInfoMenuTemplate;
    public BookmarkMenu bookmarkMenuTemplate;
    public AttackersMenu attackersMenuTemplate;
    public EventMenuSwitch eventMenuSwitchTemplate;
    public EventMenuFooter eventMenuFooterTemplate;
    public QuestMenu questMenuTemplate;
    public HomeCompass homeCompassTemplate;
    public LoginRewardMenu loginRewardMenuTemplate;
    public FirstPayMenu firstPayMenuTemplate;
    public DailyActivityMenu dailyActivityMenuTemplate;
    public JoinAllianceMenu joinAllianceMenuTemplate;
    public CampWarMenu campWarMenuTemplate;
    public ProtectMenu protectMenuTemplate;
    public ChatMenu chatMenuTemplate;
    public ChatFullMenu chatFullMenuTemplate;
    public EventEntranceMenu entranceMenuTemplate;
    public AllianceHelpMenu allianceHelpMenuTemplate;

    public ResourceMenu resourceMenu;
    public PlayerInfoMenu playerInfoMenu;
    public JobMenu jobMenu;
    public ConsoleMenu consoleMenu;
    public PayMenu payMenu;
    public EventMenuClick eventMenu;
    public MapMenu mapMenu;
    public CityInfoMenu cityInfoMenu;
    public BookmarkMenu bookmarkMenu;
    public AttackersMenu attackersMenu;
    public QuestMenu questMenu;
    public EventMenuSwitch eventMenuSwitch;
    public EventMenuFooter eventMenuFooter;
    public HomeCompass homeCompass;
    public LoginRewardMenu loginRewardMenu;
    public FirstPayMenu firstPayMenu;
    public DailyActivityMenu dailyActivityMenu;
    public JoinAllianceMenu joinAllianceMenu;
    public CampWarMenu campWarMenu;
    public AllianceHelpMenu allianceHelpMenu;
    public ProtectMenu protectMenu;
    public ChatMenu chatMenu;
    public ChatFullMenu chatFullMenu;
    public EventEntranceMenu entranceMenu;

    /// <summary>
    /// Delay given to AddSubTask for the menu that opens once the others start closing: the
    /// bookmark menu in OpenBookmarkViewCoroutine and the event menu in OpenEventMenuCoroutine.
    /// </summary>
    public float openAfterCloseDelay = 0.2f;
    /// <summary>
    /// Delay given to AddSubTask for each menu that reopens in CloseBookmarkViewCoroutine and
    /// CloseEventMenuCoroutine while the bookmark or event menu closes.
    /// </summary>
    public float closeBeforeOpenDelay = 0.2f;
    /// <summary>
    /// Length of the panel alpha fade in Hide (1 to 0) and Show (0 to 1).
    /// </summary>
    public float hideShowDuration = 0.3f;

    public GUIAnchor cityInfoMenuAnchor;

    public TopLeftMenuLayout TopLeftMenu;

    /// <summary>
    /// Only Test reads and flips this flag, so it tracks whether Test last hid the menus or resumed
    /// them.
    /// </summary>
    bool _hidden = false;

	public override void InitChrome() {
        resourceMenu = Instantiate<ResourceMenu>(resourceMenuTemplate);
        playerInfoMenu = Instantiate<PlayerInfoMenu>(playerInfoMenuTemplate);
        jobMenu = Instantiate<JobMenu>(jobMenuTemplate);
        consoleMenu = Instantiate<ConsoleMenu>(consoleMenuTemplate);
        payMenu = Instantiate<PayMenu>(payMenuTemplate);
        eventMenu = Instantiate<EventMenuClick>(eventMenuTemplate);
        mapMenu = Instantiate<MapMenu>(mapMenuTemplate);
        cityInfoMenu = Instantiate<CityInfoMenu>(cityInfoMenuTemplate);
        bookmarkMenu = Instantiate<BookmarkMenu>(bookmarkMenuTemplate);
        attackersMenu = Instantiate<AttackersMenu>(attackersMenuTemplate);
        eventMenuSwitch = Instantiate<EventMenuSwitch>(eventMenuSwitchTemplate);
        eventMenuFooter = Instantiate<EventMenuFooter>(eventMenuFooterTemplate);
        questMenu = Instantiate<QuestMenu>(questMenuTemplate);
        loginRewardMenu = Instantiate<LoginRewardMenu>(loginRewardMenuTemplate);
        firstPayMenu = Instantiate<FirstPayMenu>(firstPayMenuTemplate);
        dailyActivityMenu = Instantiate<DailyActivityMenu>(dailyActivityMenuTemplate);
        joinAllianceMenu = Instantiate<JoinAllianceMenu>(joinAllianceMenuTemplate);
        campWarMenu = Instantiate<CampWarMenu>(campWarMenuTemplate);
        allianceHelpMenu = Instantiate<AllianceHelpMenu>(allianceHelpMenuTemplate);
        protectMenu = Instantiate<ProtectMenu>(protectMenuTemplate);
        chatMenu = Instantiate<ChatMenu>(chatMenuTemplate);
        chatFullMenu = Instantiate<ChatFullMenu>(chatFullMenuTemplate);
        entranceMenu = Instantiate<EventEntranceMenu>(entranceMenuTemplate);
        type = ChromeType.MainChrome;

        // Both lists are cleared first, so a repeated call does not duplicate entries.
        // _originMenus gets twelve menus, and allMenus is those twelve plus city info, bookmark,
        // attackers and full chat.
        _originMenus.Clear();
        _originMenus.Add(resourceMenu);
        _originMenus.Add(playerInfoMenu);
        _originMenus.Add(jobMenu);
        _originMenus.Add(consoleMenu);
        _originMenus.Add(payMenu);
        _originMenus.Add(eventMenu);
        _originMenus.Add(mapMenu);
        _originMenus.Add(questMenu);
        _originMenus.Add(allianceHelpMenu);
        _originMenus.Add(protectMenu);
        _originMenus.Add(chatMenu);
        _originMenus.Add(entranceMenu);

        allMenus.Clear();
        allMenus.AddRange(_originMenus);
        allMenus.Add(cityInfoMenu);
        allMenus.Add(bookmarkMenu);
        allMenus.Add(attackersMenu);
        allMenus.Add(chatFullMenu);

        // These five menus go into the TopLeftMenu container rather than being added to the lists
        // here.
        TopLeftMenu.AddSubMenu(firstPayMenu);
        TopLeftMenu.AddSubMenu(loginRewardMenu);
        TopLeftMenu.AddSubMenu(dailyActivityMenu);
        TopLeftMenu.AddSubMenu(joinAllianceMenu);
        TopLeftMenu.AddSubMenu(campWarMenu);

        // This loop parents only what allMenus holds at this point. The top-left menus are
        // appended after it, so they end up in both lists but are not reparented under this
        // object.
        foreach (ChromeIconsMenu menu in allMenus)
        {
            Utils.AddChildAndReset(gameObject, menu.gameObject);
        }

	    _originMenus.AddRange(TopLeftMenu.TopLeftMenus);
	    allMenus.AddRange(TopLeftMenu.TopLeftMenus);

        // The event switch and footer are parented here but kept out of both lists, so
        // HideInclude, HideExcept and ResumeFromHide never touch them.
        Utils.AddChildAndReset(gameObject, eventMenuSwitch.gameObject);
        Utils.AddChildAndReset(gameObject, eventMenuFooter.gameObject);

        GetComponent<GUIAnchor>().SetDirty();

        // Runs last, after both lists are filled and the children are parented.
        base.InitChrome();
	}

	/// <summary>
	/// Called again by ResumeFromHide and Show after the chrome becomes visible.
	/// </summary>
	public void LayoutTopLeftIconMenus()
	{
		TopLeftMenu.Layout ();
	}

	/// <summary>
	/// Toggles the whole top-left container's GameObject, not the individual menus inside it.
	/// </summary>
	public void SetTopLeftIconMenuVisible(bool show)
	{
		TopLeftMenu.gameObject.SetActive (show);
	}

	/// <summary>
	/// Wraps the city info opening in a UIAnimTask. The conflict handler always asks to interrupt
	/// and insert, so a new open breaks into whatever is running, and InterruptOpenCo handles being
	/// cut off. The full chat menu is told to close before the animation starts.
	/// </summary>
	public void OpenCityInfoView(params object[] args) {
        UIAnimTask animTask = new UIAnimTask(UIAnimTask.UIAnimType.OpenCityInfoView);
        animTask.animTask = cityInfoMenu.Open(animTask, args);
        animTask.checkConflictHandler = (object para) => {
            return UIAnimTask.UIAnimConflictType.InterrputAndInsert;
        };
        animTask.interruptHandler = cityInfoMenu.InterruptOpenCo;
        App.SoundMgr.Play("se_map_bumpup");
        App.EventMgr.Post(EventId.ChatFullMenuClose, null);
        App.UIAnimMgr.StartAnim(animTask);
    }

    /// <summary>
    /// Does nothing unless city info is open or still opening. The close otherwise mirrors
    /// OpenCityInfoView, but uses InterruptCloseCo, plays no sound and posts no chat event.
    /// </summary>
    public void CloseCityInfoView() {
        if (cityInfoMenu.Opened || cityInfoMenu.Opening) {
            UIAnimTask animTask = new UIAnimTask(UIAnimTask.UIAnimType.OpenCityInfoView);
            animTask.animTask = cityInfoMenu.Close(animTask);
            animTask.checkConflictHandler = (object para) => {
                return UIAnimTask.UIAnimConflictType.InterrputAndInsert;
            };
            animTask.interruptHandler = cityInfoMenu.InterruptCloseCo;
            App.UIAnimMgr.StartAnim(animTask);
        }
    }

    /// <summary>
    /// Pay, protect and event menus close as sub-tasks of one MultiTask, while the bookmark menu
    /// opens with openAfterCloseDelay. The coroutine ends only when Exec's enumerator finishes.
    /// </summary>
    IEnumerator OpenBookmarkViewCoroutine(params object[] args) {
        MultiTask openTask = new MultiTask();
        openTask.AddSubTask(payMenu.Close());
        openTask.AddSubTask(protectMenu.Close());
        openTask.AddSubTask(eventMenu.Close());
        openTask.AddSubTask(bookmarkMenu.Open(args), openAfterCloseDelay);
        yield return openTask.Exec();
    }

    /// <summary>
    /// Starts the open only while the bookmark menu reports Opened as false.
    /// </summary>
    public void OpenBookmarkView(params object[] args) {
        if (!bookmarkMenu.Opened) {
            App.TaskMgr.Exec(OpenBookmarkViewCoroutine(args));
        }
    }

    /// <summary>
    /// The reverse of the open: pay, protect and event reopen with closeBeforeOpenDelay while the
    /// bookmark menu closes at once.
    /// </summary>
    IEnumerator CloseBookmarkViewCoroutine() {
        MultiTask closeTask = new MultiTask();
        closeTask.AddSubTask(payMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(protectMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(eventMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(bookmarkMenu.Close());
        yield return closeTask.Exec();
    }

    public void CloseBookmarkView() {
        if (bookmarkMenu.Opened) {
            App.TaskMgr.Exec(CloseBookmarkViewCoroutine());
        }
    }

    /// <summary>
    /// args[0] must be a GUIViewId, or the cast throws. Most icon menus close, and attackers close
    /// only when MarchProxy has attacker marches. The event menu then attaches the view after
    /// openAfterCloseDelay, and EventMenuOpened is posted only after every sub-task has finished.
    /// </summary>
    IEnumerator OpenEventMenuCoroutine(params object[] args) {
        GUIViewId viewId = (GUIViewId)args[0];
        MultiTask openTask = new MultiTask();
        openTask.AddSubTask(playerInfoMenu.Close());
        openTask.AddSubTask(jobMenu.Close());
        openTask.AddSubTask(consoleMenu.Close());
        openTask.AddSubTask(questMenu.Close());
        openTask.AddSubTask(mapMenu.Close());
        openTask.AddSubTask(loginRewardMenu.Close());
        openTask.AddSubTask(firstPayMenu.Close());
        openTask.AddSubTask(allianceHelpMenu.Close());
        openTask.AddSubTask(dailyActivityMenu.Close());
        openTask.AddSubTask(joinAllianceMenu.Close());
        openTask.AddSubTask(campWarMenu.Close());
        openTask.AddSubTask(entranceMenu.Close());
        if (App.ProxyMgr.MarchProxy.AttackerMarches.Count > 0) {
            openTask.AddSubTask(attackersMenu.Close());
        }
        openTask.AddSubTask(
            eventMenu.AttachGUIViewAndActive(
                viewId, true, args), openAfterCloseDelay);
        yield return openTask.Exec();
        App.EventMgr.Post(EventId.EventMenuOpened, viewId);
    }

    /// <summary>
    /// Ignored while the event menu is between states. If it is already active, this switches
    /// channel instead of reopening. Otherwise it closes the full chat menu and runs the opening
    /// coroutine.
    /// </summary>
    public void OpenEventMenu(params object[] args) {
        if (eventMenu.ActivingDeactiving) {
            return;
        }
        if (eventMenu.Activated) {
            // Only these four views have channels, and any other viewId falls through without
            // effect. This branch reads args[1], so it needs at least two arguments.
            Dictionary<GUIViewId, EventMenuMediator.EventMenuChannel> dic = new Dictionary<GUIViewId, EventMenuMediator.EventMenuChannel>();
            dic.Add(GUIViewId.AllianceView, EventMenuMediator.EventMenuChannel.Alliance);
            dic.Add(GUIViewId.GeneralView, EventMenuMediator.EventMenuChannel.General);
            dic.Add(GUIViewId.ResearchView, EventMenuMediator.EventMenuChannel.Research);
            dic.Add(GUIViewId.ItemShopView, EventMenuMediator.EventMenuChannel.Item);
            GUIViewId viewId = (GUIViewId)args[0];
            object viewArgs = args[1];
            // With args {AllianceView, a, b, c}, Length is 4, so viewArgs becomes c instead of a.
            // With three or fewer arguments, args[1] is used.
            if (viewId == GUIViewId.AllianceView && args.Length > 3) {
                viewArgs = args[3];
            }
            if (dic.ContainsKey(viewId)) {
                eventMenuSwitch.HightItemByChannel(dic[viewId]);
                App.EventMgr.Post(EventId.EventMenuSwitch, new Tupple<EventMenuMediator.EventMenuChannel, object>(dic[viewId], viewArgs));
            }
        } else {
            App.EventMgr.Post(EventId.ChatFullMenuClose, null);
            App.TaskMgr.Exec(OpenEventMenuCoroutine(args));
        }
    }

    /// <summary>
    /// Reverses OpenEventMenuCoroutine. Every closed menu reopens with closeBeforeOpenDelay while
    /// the event menu detaches its view. Attackers reopen only when VisibleAttackersMarches returns
    /// a non-null, non-empty dictionary, which is a different check from the AttackerMarches count
    /// used when opening.
    /// </summary>
    public IEnumerator CloseEventMenuCoroutine() {
        MultiTask closeTask = new MultiTask();
        closeTask.AddSubTask(playerInfoMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(jobMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(consoleMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(questMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(mapMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(loginRewardMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(firstPayMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(allianceHelpMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(dailyActivityMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(joinAllianceMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(campWarMenu.Open(), closeBeforeOpenDelay);
        closeTask.AddSubTask(entranceMenu.Open(), closeBeforeOpenDelay);
        Dictionary<string, MarchVO> attackerMarches = App.ProxyMgr.MarchProxy.VisibleAttackersMarches();
        if (attackerMarches != null && attackerMarches.Count > 0) {
            closeTask.AddSubTask(attackersMenu.Open(), closeBeforeOpenDelay);
        }
        closeTask.AddSubTask(eventMenu.DettachGUIViewAndDeative());
        yield return closeTask.Exec();
    }

    /// <summary>
    /// Only runs the close coroutine when the event menu reports Activated.
    /// </summary>
    public void CloseEventMenu() {
        if (!eventMenu.Activated) {
            return;
        }

        App.TaskMgr.Exec(CloseEventMenuCoroutine());
    }

    public IEnumerator TestCo() {
        yield return chatFullMenu.Open();
    }

    /// <summary>
    /// Alternates between hiding every menu in allMenus and resuming them, using _hidden to know
    /// which call comes next.
    /// </summary>
    public void Test() {
        if (_hidden) {
            ResumeFromHide();
            _hidden = false;
        } else {
            HideExcept(null);
            _hidden = true;
        }
    }

    /// <summary>
    /// Matches on the exact runtime type, so a subclass of a listed type is not hidden.
    /// MainChromeOnHide is posted even if no menu matched.
    /// </summary>
    public void HideInclude(List<Type> menuTypes) {
        foreach (ChromeIconsMenu menu in allMenus) {
            if (menuTypes.Contains(menu.GetType())) {
                menu.HideTemporally();
            }
        }
        
        App.EventMgr.Post(EventId.MainChromeOnHide, null);
    }

    /// <summary>
    /// GetType never returns null, so the default argument hides every menu in allMenus. A given
    /// type spares only menus of exactly that type.
    /// </summary>
    public void HideExcept(Type menuType = null) {
        Debugger.Log("Main Chrome Hide Except");
        foreach (ChromeIconsMenu menu in allMenus) {
            if (menu.GetType() != menuType) {
                menu.HideTemporally();
            }
        }

        App.EventMgr.Post(EventId.MainChromeOnHide, null);
    }

    /// <summary>
    /// Resumes every menu in allMenus, including ones that were never hidden, then lays the
    /// top-left icons out again before announcing the unhide.
    /// </summary>
    public void ResumeFromHide() {
        Debugger.Log("Main Chrome Resume From Hide");
        foreach (ChromeIconsMenu menu in allMenus) {
            menu.ResumeFromHide();
        }
        LayoutTopLeftIconMenus();

        App.EventMgr.Post(EventId.MainChromeOnUnhide, null);
    }

    /// <summary>
    /// Fades the whole UIPanel to transparent and only deactivates the GameObject after the fade
    /// finishes, so the fade stays visible. MainChromeOnHide follows the deactivation.
    /// </summary>
    public IEnumerator Hide() {
        UIPanel pnl = GetComponent<UIPanel>();

        MultiTask hideTask = new MultiTask();
        hideTask.AddSubTask(
            new UIPanelAlphaAnimation(pnl, 1, 0, hideShowDuration).DoAnimation());
        yield return hideTask.Exec();

        gameObject.SetActive(false);
        App.EventMgr.Post(EventId.MainChromeOnHide, null);
    }

    public IEnumerator Show() {
        // Activated before the fade so the panel is live while its alpha rises from 0 to 1.
        gameObject.SetActive(true);

        UIPanel pnl = GetComponent<UIPanel>();

        MultiTask showTask = new MultiTask();
        showTask.AddSubTask(
            new UIPanelAlphaAnimation(pnl, 0, 1, hideShowDuration).DoAnimation());
        yield return showTask.Exec();

        // when the mainchrome is show again, the tip menu should be layed again
        LayoutTopLeftIconMenus();

        App.EventMgr.Post(EventId.MainChromeOnUnhide, null);
    }

    /// <summary>
    /// 得到界面中三种主要原材料的屏幕座标，返回的位置origin为左下角
    /// </summary>
    public void GetResScreenPosition(out Vector2 silver, out Vector2 food, out Vector2 wood)
    {
        // Uses the camera of the current GUI camera. WorldToScreenPoint returns a Vector3, and its
        // z is dropped when assigned to the Vector2 outputs.
        Camera mainCam = App.GUIMgr.currentCamera.cachedCamera;
        silver = mainCam.WorldToScreenPoint(resourceMenu.resourceSilver.sprSource.worldCenter);
        food = mainCam.WorldToScreenPoint(resourceMenu.resourceFood.sprSource.worldCenter);
        wood = mainCam.WorldToScreenPoint(resourceMenu.resourceWood.sprSource.worldCenter);
    }

    /// <summary>
    /// The given object needs a UIPanel. Both sortingOrder and depth are set to the same value, so
    /// passing 5 gives the panel sortingOrder 5 and depth 5.
    /// </summary>
    public void ChangeMenuLayer(GameObject menu, int layer) {
        var panel = menu.GetComponent<UIPanel>();
        panel.sortingOrder = layer;
        panel.depth = layer;
    }

    /// <summary>
    /// The compass is created on the first call only, with panel alpha 0, then parented and
    /// initialized. Later calls reuse it and only activate it and call Show.
    /// </summary>
    public void ShowHomeCompass() {
        if (homeCompass == null) {
            homeCompass = Instantiate<HomeCompass>(homeCompassTemplate);
            homeCompass.panel.alpha = 0f;
            Utils.AddChildAndReset(gameObject, homeCompass.gameObject);
            homeCompass.Init();
        }

        homeCompass.gameObject.SetActive(true);
        homeCompass.Show();
    }

    /// <summary>
    /// The null check is needed because the compass exists only after the first ShowHomeCompass.
    /// </summary>
    public void RefreshHomeCompass() {
        if (homeCompass != null) {
            homeCompass.Refresh();
        }
    }

    /// <summary>
    /// Calls Hide before deactivating the object; does nothing if the compass was never created.
    /// </summary>
    public void HideHomeCompass() {
        if (homeCompass != null) {
            homeCompass.Hide();
            homeCompass.gameObject.SetActive(false);
        }
    }

}

public class MainChromeMediator : Mediator<MainChrome>
{
    /// <summary>
    /// Set from AttachMediator's return values; RemoveChildrenMediators removes by the views'
    /// GameObjects rather than through these fields.
    /// </summary>
    JobMenuMediator _jobMenuMediator;
    PlayerInfoMenuMediator _playerInfoMenuMediator;
    ConsoleMenuMediator _consoleMenuMediator;
    ProtectMenuMediator _protectMenuMediator;
    QuestMenuMediator _questMenuMediator;
    AttackersMenuMediator _attackerMenuMediator;
    PayMenuMediator _payMenuMediator;
    MapMenuMediator _mapMenuMediator;
    CityInfoMenuMediator _cityInfoMenuMediator;
    ChatMenuMediator _chatMenuMediator;
    DailyActivityMenuMediator _dailyActivityMenuMediator;
    LoginRewardMenuMediator _loginRewardMediator;
    FirstPayMenuMediator _firstPayMenuMediator;
    JoinAllianceMenuMediator _joinAllianceMenuMediator;
    ChatFullMenuMediator _chatFullMenuMediator;
    EventMenuMediator _eventMenuMediator;
    AllianceHelpMenuMediator _allianceHelpMenuMediator;
    MapCoordMenuMediator _mapCoordMenuMediator;
    CampWarMenuMediator _campWarMenuMediator;

    /// <summary>
    /// Registers only event listeners. Child mediators are attached in OnOpen, not here.
    /// </summary>
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.CityReceived, OnCityRefresh);
        AddListener(EventId.ResearchDataReceived, OnResearchRefresh);
        AddListener(EventId.BuildingListReceived, OnBuildingRefresh);
        AddListener(EventId.MapDataReceived, OnMapDataUpdateEvent);
        AddListener(EventId.SceneSwitched, OnSceneSwitched);
        AddListener(EventId.LoginRewardReceived, OnLoginRewardReceived);
    }
    
    /// <summary>
    /// Attaches 19 child mediators. The map coordinate mediator sits on a menu inside resourceMenu
    /// rather than on a top-level menu.
    /// </summary>
    void AttachChildrenMediators()
    {
        _jobMenuMediator = App.Game.AttachMediator<JobMenuMediator>(View.jobMenu.gameObject);
        _playerInfoMenuMediator = App.Game.AttachMediator<PlayerInfoMenuMediator>(View.playerInfoMenu.gameObject);
        _consoleMenuMediator = App.Game.AttachMediator<ConsoleMenuMediator>(View.consoleMenu.gameObject);
        _questMenuMediator = App.Game.AttachMediator<QuestMenuMediator>(View.questMenu.gameObject);
        _attackerMenuMediator = App.Game.AttachMediator<AttackersMenuMediator>(View.attackersMenu.gameObject);
        _payMenuMediator = App.Game.AttachMediator<PayMenuMediator>(View.payMenu.gameObject);
        _mapMenuMediator = App.Game.AttachMediator<MapMenuMediator>(View.mapMenu.gameObject);
        _cityInfoMenuMediator = App.Game.AttachMediator<CityInfoMenuMediator>(View.cityInfoMenu.gameObject);
        _protectMenuMediator = App.Game.AttachMediator<ProtectMenuMediator>(View.protectMenu.gameObject);
        _loginRewardMediator = App.Game.AttachMediator<LoginRewardMenuMediator>(View.loginRewardMenu.gameObject);
        _firstPayMenuMediator = App.Game.AttachMediator<FirstPayMenuMediator>(View.firstPayMenu.gameObject);
        _dailyActivityMenuMediator = App.Game.AttachMediator<DailyActivityMenuMediator>(View.dailyActivityMenu.gameObject);
        _joinAllianceMenuMediator = App.Game.AttachMediator<JoinAllianceMenuMediator>(View.joinAllianceMenu.gameObject);
        _chatMenuMediator = App.Game.AttachMediator<ChatMenuMediator>(View.chatMenu.gameObject);
        _chatFullMenuMediator = App.Game.AttachMediator<ChatFullMenuMediator>(View.chatFullMenu.gameObject);
        _eventMenuMediator = App.Game.AttachMediator<EventMenuMediator>(View.eventMenu.gameObject);
        _allianceHelpMenuMediator = App.Game.AttachMediator<AllianceHelpMenuMediator>(View.allianceHelpMenu.gameObject);
        _mapCoordMenuMediator = App.Game.AttachMediator<MapCoordMenuMediator>(View.resourceMenu.mapCoordMenu.gameObject);
        _campWarMenuMediator = App.Game.AttachMediator<CampWarMenuMediator>(View.campWarMenu.gameObject);
    }

    /// <summary>
    /// Removes mediators from the same 19 GameObjects that AttachChildrenMediators used, in a
    /// different order.
    /// </summary>
    void RemoveChildrenMediators()
    {
        App.Game.RemoveMediator(View.jobMenu.gameObject);
        App.Game.RemoveMediator(View.playerInfoMenu.gameObject);
        App.Game.RemoveMediator(View.consoleMenu.gameObject);
        App.Game.RemoveMediator(View.questMenu.gameObject);
        App.Game.RemoveMediator(View.attackersMenu.gameObject);
        App.Game.RemoveMediator(View.payMenu.gameObject);
        App.Game.RemoveMediator(View.mapMenu.gameObject);
        App.Game.RemoveMediator(View.cityInfoMenu.gameObject);
        App.Game.RemoveMediator(View.protectMenu.gameObject);
        App.Game.RemoveMediator(View.chatMenu.gameObject);
        App.Game.RemoveMediator(View.chatFullMenu.gameObject);
        App.Game.RemoveMediator(View.eventMenu.gameObject);
        App.Game.RemoveMediator(View.allianceHelpMenu.gameObject);
        App.Game.RemoveMediator(View.resourceMenu.mapCoordMenu.gameObject);
        App.Game.RemoveMediator(View.campWarMenu.gameObject);
        App.Game.RemoveMediator(View.firstPayMenu.gameObject);
        App.Game.RemoveMediator(View.loginRewardMenu.gameObject);
        App.Game.RemoveMediator(View.dailyActivityMenu.gameObject);
        App.Game.RemoveMediator(View.joinAllianceMenu.gameObject);
    }


    /// <summary>
    /// Children are attached before the first resource update, which is scheduled as a DelayTask
    /// with animation turned on.
    /// </summary>
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        AttachChildrenMediators();
        App.TaskMgr.Exec(new DelayTask(UpdateResourceIndicator(true)));
        OnLoginRewardReceived(null);
    }

    /// <summary>
    /// City and research updates refresh the resource bar through a DelayTask with a 0.1 delay and
    /// refresh the compass. Building updates use no explicit delay and leave the compass alone.
    /// </summary>
    void OnCityRefresh(object obj)
    {
        App.TaskMgr.Exec(new DelayTask(UpdateResourceIndicator(true), 0.1f));
        UpdateHomeCompass();
    }

    void OnResearchRefresh(object obj)
    {
        App.TaskMgr.Exec(new DelayTask(UpdateResourceIndicator(true), 0.1f));
        UpdateHomeCompass();
    }

    void OnBuildingRefresh(object obj)
    {
        App.TaskMgr.Exec(new DelayTask(UpdateResourceIndicator(true)));
    }

    /// <summary>
    /// All work happens before yield break, so the whole update runs in the coroutine's first step,
    /// at whatever time the DelayTask runs it.
    /// </summary>
    IEnumerator UpdateResourceIndicator(bool isNeedAni)
    {
        CityProxy cp = App.ProxyMgr.CityProxy;
        ulong food = cp.GetResourceULong(CityProxy.ResType.FOOD);
        ulong silver = cp.GetResourceULong(CityProxy.ResType.SILVER);
        ulong wood = cp.GetResourceULong(CityProxy.ResType.WOOD);
        ulong foodCapacity = cp.GetResourceCapacity(CityProxy.ResType.FOOD);
        ulong silverCapacity = cp.GetResourceCapacity(CityProxy.ResType.SILVER);
        ulong woodCapacity = cp.GetResourceCapacity(CityProxy.ResType.WOOD);
        // SetData takes capacity before amount for each resource, in the order food, silver, wood.
        View.resourceMenu.SetData(foodCapacity, food, silverCapacity, silver,
            woodCapacity, wood, isNeedAni);
        yield break;
    }

    void UpdateHomeCompass() {
        if (null != View.homeCompass) {
            View.homeCompass.Refresh();
        }
    }

    /// <summary>
    /// Child mediators are removed before the base removal runs.
    /// </summary>
    public override void OnRemove()
    {
		RemoveChildrenMediators();
        base.OnRemove();
    }


    public void OnMapDataUpdateEvent(object param) {
        View.RefreshHomeCompass();
    }

    /// <summary>
    /// Any param that is not a Tupple&lt;SceneId, object&gt; is ignored. The compass shows on
    /// scn_map and is hidden on every other scene.
    /// </summary>
    public void OnSceneSwitched(object param) {
        Tupple<SceneId, object> t = param as Tupple<SceneId, object>;
        if (t != null) {
            SceneId scene = t.Item1;
            if (scene == SceneId.scn_map) {
                View.ShowHomeCompass();
            } else {
                View.HideHomeCompass();
            }
        }
    }

    private void OnLoginRewardReceived(object param) {
    }
}
