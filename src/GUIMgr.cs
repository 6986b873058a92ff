/*
 * Central UI manager component. It keeps registries of view, dialog and template metadata, loads
 * their prefabs through GoLoader, instantiates them under uiContainer, and attaches the configured
 * mediator, calling OnRegister and then OnOpen. One animation lock serializes dialog opens and
 * closes. A request either starts at once and takes the lock, or waits in one of four queues.
 * Every open or close coroutine ends by calling TryToReleaseAnimLockCo, which runs the next queued
 * request or frees the lock. Toasters use a similar hand-off, where each finished toaster's hide
 * coroutine starts the next queued one. The rest covers chrome switching, loading and scene-switch
 * overlays, mouse and gesture gating, the custom cursor, drag controllers, click debouncing and
 * blur.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;
using Mono.Data.Sqlite;


public class GUIMgr : MonoBehaviour {
    public UICamera currentCamera;
    public UIRoot uiroot;

	//dynamic loading resources
	public Font defaultFont;

	//containers
	public GameObject uiContainer;
    public GameObject screenLoading;
	public GameObject sceneSwitcher;
    /// <summary>
    /// Container for regular toasters; toasterBlockedMask is switched on under toasters whose info
    /// is blocked.
    /// </summary>
    public GameObject toaster;
    public GameObject toasterBlockedMask;
    /// <summary>
    /// Container and mask for reward-style toasters, which run through their own queue independent
    /// of the regular toasters.
    /// </summary>
    public GameObject toasterReword;
    public GameObject toasterRewordBlockedMask;
    /// <summary>
    /// The chrome currently shown; SwitchChromeCoroutine replaces it and unloads the previous
    /// chrome's prefab.
    /// </summary>
    [HideInInspector]
    public Chrome chrome;

    public Action CitySceneLoadedHandler;

    private float mLastForce;
    private float mForceThreshold = 0.5f;

	#region Event Process
	/// <summary>
	/// Backing field of AnimLock. While true, new open and close requests are dropped or queued
	/// instead of started; it returns to false only in the last branch of TryToReleaseAnimLockCo.
	/// </summary>
	private bool _animLock = false;
	public class NGUIEvent{
		public GameObject go;
		public string funcName;
		public object obj;
	}
	/// <summary>
	/// Installed on UICamera in Awake. Wraps the NGUI target object, handler name and argument into
	/// an NGUIEvent and posts it; input that arrives before App.EventMgr exists is discarded.
	/// </summary>
	void OnNguiInput(GameObject go, string funcName, object obj){
		if(App.EventMgr!=null){
			NGUIEvent nguiEvent = new NGUIEvent();
			nguiEvent.go = go;
			nguiEvent.funcName = funcName;
			nguiEvent.obj = obj;
			App.EventMgr.Post(EventId.NGUIEvent, nguiEvent);
		}
	}
	#endregion

	#region GUIView & GUIDialog

	//view and dialog meta config
	public class GUIViewInfo{
		public GUIViewId viewId;
		public string prefabName;
		public Type mediatorType;
        public Type paramType;
	}
	/// <summary>
	/// Record of one open dialog, created in OpenDialogCo and removed in CloseDialogCo.
	/// afterClosing is the caller's onClose coroutine, run once at close unless the close request
	/// sets ignoreCloseCallback.
	/// </summary>
	public class GUIDialogItem{
		public GUIDialogId dialogId;
		public GUIDialogTemplate template;
		public GUIDialog dialog;
		public IMediator mediator;
		public IEnumerator afterClosing;
	}
    public enum GUIDialogWaitOption {
        /// <summary>
        /// Placeholder that OpenDialog resolves to the registered GUIDialogInfo.waitOption; if the
        /// registered value is also Inherited, the request falls to the default case, is logged and
        /// dropped.
        /// </summary>
        Inherited,
        IfFailIgnore,                       // 有正在动画则忽略，否则直接打开
        WaitForAnimLockOnly,                // 有正在打开对话框动画时排队，其余直接打开
        /// <summary>
        /// Waits behind a running animation, pending closes and pending WaitForAnimLockOnly opens;
        /// its queue is drained before WaitUntilAllClosed requests.
        /// </summary>
        WaitForEndOfQueue,
        WaitUntilAllClosed,                 // 与上面一个差不多，只不过会等到前面所有对话框都关掉才打开自己
    }
	/// <summary>
	/// Registered configuration of one dialog: the template that wraps it, the content prefab, the
	/// mediator type, and how its mask, close button and queuing behave. Defaults give a masked
	/// dialog with a close button that closes on a mask click and is dropped if another dialog is
	/// animating.
	/// </summary>
	public class GUIDialogInfo{
		public GUIDialogId dialogId;
		public GUIDialogTemplateId templateId;
		public string prefabName;
		public Type mediatorType;
        public Type paramType;
		/// <summary>
		/// Puts the dialog in the top sorting band, based at 5500 instead of 1000 and counted
		/// through _topOpenedDialogs.
		/// </summary>
		public bool topOfAll;
        public bool hasCloseButton = true;
        public GUIDialogWaitOption waitOption = GUIDialogWaitOption.IfFailIgnore;
        public bool hasMask = true;
		public bool closeWhenMaskClicked = true;
		public bool closeOnAndroidEscape = true;
	}
	public class GUIDialogTemplateInfo{
		public GUIDialogTemplateId templateId;
		public string prefabName;
	}
    /// <summary>
    /// Stored form of an OpenDialog call. It waits in one of the three open queues until
    /// TryToReleaseAnimLockCo picks it; waitOption is already resolved from Inherited by then.
    /// </summary>
    public class GUIDialogOpenRequest
    {
        public GUIDialogId dialogId;
        public object param;
        public IEnumerator beforeOpening;
        public IEnumerator afterClosing;
        public GUIDialogWaitOption waitOption;
    }
    /// <summary>
    /// Close parameters. Defaults animate the close and drop the request if the lock is held;
    /// CloseAllDialogs uses WaitForAnimLockOnly with no animation instead.
    /// </summary>
    public class GUIDialogCloseRequest
    {
        public GUIDialogId dialogId;
        public Action afterClosed;
        /// <summary>
        /// Skips the dialog item's afterClosing coroutine; request.afterClosed still runs.
        /// </summary>
        public bool ignoreCloseCallback;
        public bool playAnim = true;
        public GUIDialogWaitOption waitOption = GUIDialogWaitOption.IfFailIgnore;
    }


	//view and dialog meta infos
	private Dictionary<GUIViewId, GUIViewInfo> _registeredViews = new Dictionary<GUIViewId, GUIViewInfo>();
	private Dictionary<GUIDialogId, GUIDialogInfo> _registeredDialogs = new Dictionary<GUIDialogId, GUIDialogInfo>();
	private Dictionary<GUIDialogTemplateId, GUIDialogTemplateInfo> _registeredTemplate = new Dictionary<GUIDialogTemplateId, GUIDialogTemplateInfo>();
	/// <summary>
	/// Every open dialog in opening order, topOfAll ones included; the last entry is the current
	/// dialog, and the count drives CurrentSortingOrder.
	/// </summary>
	private List<GUIDialogItem> _openedDialogs = new List<GUIDialogItem>();
	/// <summary>
	/// Subset of _openedDialogs holding only topOfAll dialogs; its count drives
	/// CurrentTopSortingOrder, so top dialogs stack among themselves.
	/// </summary>
	private List<GUIDialogItem> _topOpenedDialogs = new List<GUIDialogItem>();
    /// <summary>
    /// Requests waiting while AnimLock is held, one queue per wait option. TryToReleaseAnimLockCo
    /// serves them in the order close, firstly-open, regular open, wait-for-all-closed, so a later
    /// close can run before an earlier open.
    /// </summary>
    private Queue<GUIDialogOpenRequest> _openRequestsQueue = new Queue<GUIDialogOpenRequest>();
    private Queue<GUIDialogOpenRequest> _firstlyOpenRequestsQueue = new Queue<GUIDialogOpenRequest>();
    private Queue<GUIDialogOpenRequest> _waitForAllClosedRequestsQueue = new Queue<GUIDialogOpenRequest>();
    private Queue<GUIDialogCloseRequest> _closeRequestsQueue = new Queue<GUIDialogCloseRequest>();
    bool AnimLock
    {
	    get
	    {
		    return _animLock;
	    }
	    set
	    {
		    _animLock = value;
	    }
    }

    /// <summary>
    /// Non-coroutine entry to TryToReleaseAnimLockCo, used from the CloseAllDialogs completion
    /// callback.
    /// </summary>
    void TryToReleaseAnimLock()
    {
        App.TaskMgr.Exec(TryToReleaseAnimLockCo());
    }

    /// <summary>
    /// Serves exactly one pending request by priority and keeps the lock held while handing over.
    /// The started OpenDialogCo or CloseDialogCo calls this method again at its end, so the chain
    /// repeats until all four queues are empty, and only then is the lock cleared. Example: with
    /// one close and one open queued, the close runs, its tail runs the open, and the open's tail
    /// finds nothing and unlocks.
    /// </summary>
    IEnumerator TryToReleaseAnimLockCo()
    {
        if (_closeRequestsQueue.Count > 0)
        {
            GUIDialogCloseRequest closeRequest = _closeRequestsQueue.Dequeue();
            yield return CloseDialogCo(closeRequest);
        }
        else if (_firstlyOpenRequestsQueue.Count > 0)
        {
            GUIDialogOpenRequest firstlyOpenRequest = _firstlyOpenRequestsQueue.Dequeue();
            yield return OpenDialogCo(firstlyOpenRequest);
        }
        else if (_openRequestsQueue.Count > 0)
        {
            GUIDialogOpenRequest openRequest = _openRequestsQueue.Dequeue();
            yield return OpenDialogCo(openRequest);
        }
        else if (_waitForAllClosedRequestsQueue.Count > 0)
        {
            GUIDialogOpenRequest waitForAllClosedRequest = _waitForAllClosedRequestsQueue.Dequeue();
            yield return OpenDialogCo(waitForAllClosedRequest);
        }
        else
	    {
            AnimLock = false;
        }
    }


	#endregion

	/// <summary>
	/// Routes NGUI input callbacks from UICamera into OnNguiInput and so onto the event bus. This
	/// is an assignment, so it replaces any handler set earlier.
	/// </summary>
	void Awake()
	{
        UICamera.hdlNGUIInput = OnNguiInput;
    }

    /// <summary>
    /// If a default font is assigned, asks Unity once at startup to put the '|' glyph at size 768
    /// into that font's texture.
    /// </summary>
    void Start() {
        if (defaultFont != null){
            defaultFont.RequestCharactersInTexture("|", 768);
        }
    }

    /// <summary>
    /// Runs every frame. Keeps uiContainer placed and sized to the current screen, and moves the
    /// custom cursor to the mouse while one is set.
    /// </summary>
    void Update() {
		//自适应uicontainer大小
		AdaptContainer();

        //cursor
        if (_bUsingCustomCursor) {
            AdaptCustomCursor();
        }
    }

    #region register's

	/// <summary>
	/// Dictionary.Add throws on a duplicate id, so each view is registered once.
	/// AddSubviewCoroutineImp and RmvSubviewCo look views up with the indexer and throw for an id
	/// that was never registered.
	/// </summary>
	public void RegisterView(GUIViewInfo viewInfo){
		_registeredViews.Add(viewInfo.viewId, viewInfo);
	}
    /// <summary>
    /// Returns the registered config for a dialog; for an unregistered id the result is null and
    /// the assertion fires.
    /// </summary>
    public GUIDialogInfo QueryDialogInfo(GUIDialogId dialogId) {
        GUIDialogInfo result = null;
        _registeredDialogs.TryGetValue(dialogId, out result);
        Utils.AssertNotNull(result);
        return result;
    }
	#endregion

    /// <summary>
    /// The current chrome cast to MainChrome; null when there is no chrome or it is another Chrome
    /// type.
    /// </summary>
    public MainChrome MainChrome 
    {
		get 
		{
			return chrome as MainChrome;
		}
	}

	#region AddSubview process

    /// <summary>
    /// Coroutine form for callers that must wait until the subview is in place; AddSubview is the
    /// non-waiting form.
    /// </summary>
    public IEnumerator AddSubviewCoroutine(GUIView parent, GameObject parentObj, GUIViewId viewId, Vector3 localPos, Action<GUIView> afterAdd, params object[] args)
    {
	    yield return AddSubviewCoroutineImp(parent, parentObj, viewId, localPos, afterAdd, args);
	    yield break;
    }
    /// <summary>
    /// Starts the add without waiting; afterAdd is how the caller receives the new view.
    /// </summary>
    public void AddSubview(GUIView parent, GameObject parentObj, GUIViewId viewId, Vector3 localPos, Action<GUIView> afterAdd, params object[] args){
		App.TaskMgr.Exec(AddSubviewCoroutineImp(parent, parentObj, viewId, localPos, afterAdd, args));
	}

    /// <summary>
    /// Loads the view prefab, instantiates it, parents it under parentObj, sets its position and
    /// registers it as a child of parent. It then adds and opens the mediator with args and finally
    /// calls afterAdd. A failed load ends quietly and afterAdd is not called.
    /// </summary>
    IEnumerator AddSubviewCoroutineImp(GUIView parent, GameObject parentObj, GUIViewId viewId, Vector3 localPos, Action<GUIView> afterAdd, params object[] args)
    {
        var viewInfo = _registeredViews[viewId];
        var viewLoader = new GoLoader(viewInfo.prefabName);
        yield return viewLoader.Load();

        if (viewLoader.state != GoLoader.State.LoadSuccess)
            yield break;

        var viewGo = (GameObject)Instantiate(viewLoader.go);        
        // One frame passes between instantiating and attaching. The check below handles a parent
        // destroyed in that frame by destroying the new instance and unloading the prefab.
        yield return null;

        if (parentObj.gameObject == null)
        {
            UnityEngine.Object.DestroyImmediate(viewGo);
            App.ResMgr.Unload(viewInfo.prefabName, typeof(GameObject));
            yield break;
        }

        Utils.AddChildAndReset(parentObj.gameObject, viewGo);

        // Re-parenting changes the panel hierarchy, so the first child panel is told its parent
        // has changed.
        var childPnl = viewGo.GetComponentInChildren<UIPanel>();
        if (childPnl != null)
            childPnl.ParentHasChanged();

        viewGo.transform.localPosition = localPos;

        var child = viewGo.GetComponent<GUIView>();
        child.viewId = viewId;
        parent.AddSubView(child);

        // The mediator type comes from the registered view info and is added at runtime, then
        // opened with the args passed to AddSubview.
        var mediator = viewGo.AddComponent(viewInfo.mediatorType) as IMediator;
        mediator.OnRegister();
        mediator.OnOpen(args);
        if (afterAdd != null)
            afterAdd.Invoke(child);

    }

    void RmvSubview(GUIView parent, GUIView childView)
    {
        App.TaskMgr.Exec(RmvSubviewCo(parent, childView));
    }

    /// <summary>
    /// Awaits the view's own BeforeRemove coroutine, detaches it from parent, and removes the
    /// mediators of the whole subtree, inactive ones included. Only then does it destroy the
    /// GameObject immediately and unload the view prefab, so the mediators are removed while their
    /// objects still exist.
    /// </summary>
    IEnumerator RmvSubviewCo(GUIView parent, GUIView childView)
    {
        yield return childView.BeforeRemove();

        parent.RmSubView(childView);
        
		var mediators = childView.GetComponentsInChildren<IMediator>(true);
		foreach (var mediator in mediators)
			App.Game.RemoveMediator((mediator as MonoBehaviour).gameObject);

        var viewInfo = _registeredViews[childView.viewId];
	
		NGUITools.DestroyImmediate(childView.gameObject);
        App.ResMgr.Unload(viewInfo.prefabName, typeof(GameObject));
    }
    /// <summary>
    /// Removes the first child whose viewId matches; does nothing when none does.
    /// </summary>
    public void RmvSubview(GUIView parent, GUIViewId childId) {
        GUIView child = parent.ChildrenViews.Find(c => { return c.viewId == childId; });
        if (child != null) {
            RmvSubview(parent, child);
        }
    }

    /// <summary>
    /// This removes every child view. The recursively flag is not
    /// read.
    /// </summary>
    public void RmvAllSubviews(GUIView parent, bool recursively=false) {
		// Works on a copy, so removals that detach children from ChildrenViews can't disturb the
		// loop.
		GUIView[] viewArray = parent.ChildrenViews.ToArray();
		foreach (GUIView v in viewArray) {
			RmvSubview(parent, v);
		}
	}

    /// <summary>
    /// Removes all children concurrently and completes when every removal coroutine has finished.
    /// </summary>
    public IEnumerator RmvAllSubviewsCoroutine(GUIView parent)
    {
		var task = new MultiTask();
        foreach (var childView in parent.ChildrenViews) {
			task.AddSubTask(RmvSubviewCo(parent, childView));
		}
		yield return task.Exec();
	}

    /// <summary>
    /// Calls OnRemove on every mediator under this object, inactive ones included; the GameObjects
    /// themselves are not destroyed.
    /// </summary>
    public void RmAllMediators()
    {
        var mediatorList = gameObject.GetComponentsInChildren<IMediator>(true);
        if (mediatorList != null)
        {
            foreach (IMediator mediator in mediatorList)
            {
                mediator.OnRemove();
            }
        }
    }

	#endregion

    #region dialog process

    /// <summary>
    /// Base sorting order for a normal dialog, 100 apart per open dialog, with topOfAll dialogs
    /// included in the count. Example: with none open this returns 1100. OpenDialogCo puts the mask
    /// at 1190 and the template at 1195, then adds the item and gives the dialog 1200.
    /// </summary>
    public int CurrentSortingOrder()
    {
        return (_openedDialogs.Count + 1) * 100 + 1000;
    }

    /// <summary>
    /// Same scheme for topOfAll dialogs, based at 5500 and counted only over top dialogs. The first
    /// one gets mask 5690, template 5695 and dialog 5700. With at most three open, they stay
    /// between the scene switcher's 5000 and the toasters' 6000.
    /// </summary>
    public int CurrentTopSortingOrder()
    {
        return (_topOpenedDialogs.Count + 1) * 100 + 5500;
    }

	public List<GUIDialogItem> GetDialogs()
	{
		return _openedDialogs;
	}

	/// <summary>
	/// The most recently opened dialog still open, or null when none is.
	/// </summary>
	public GUIDialogItem GetCurrentDialog()
	{
        if (_openedDialogs.Count > 0)
        {
			return _openedDialogs[_openedDialogs.Count - 1];
		}
        else
        {
			return null;
		}
	}

	/// <summary>
	/// First open dialog with this id, or null. If one id is opened twice, this lookup and
	/// CloseDialogCo act on the earlier instance.
	/// </summary>
	public GUIDialogItem GetDialog(GUIDialogId dialogId)
	{
		var dialog = _openedDialogs.Find(d => 
		                                 { 
			return d.dialogId == dialogId; 
		});
		
		return dialog;
	}

    public void RegisterDialogTemplate(GUIDialogTemplateInfo template) {
        _registeredTemplate.Add(template.templateId, template);
    }

    public void RegisterDialog(GUIDialogInfo dialog) {
        _registeredDialogs.Add(dialog.dialogId, dialog);
    }

    /// <summary>
    /// Opens a dialog according to its wait option: start now and take the lock, queue the request,
    /// or drop it. When it starts at once, the lock is set before the coroutine runs, and
    /// OpenDialogCo releases it or hands it on at its end. An unregistered dialogId throws from the
    /// registry indexer.
    /// </summary>
    public void OpenDialog(GUIDialogId dialogId, object param = null, IEnumerator beforeOpening = null, IEnumerator onClose = null, GUIDialogWaitOption waitOption = GUIDialogWaitOption.Inherited)
    {
        if (waitOption == GUIDialogWaitOption.Inherited)  // inherit wait option from dialog configuration
        {
	        waitOption = _registeredDialogs[dialogId].waitOption;
        }

        var request = new GUIDialogOpenRequest();
        request.dialogId = dialogId;
        request.param = param;
        request.beforeOpening = beforeOpening;
        request.afterClosing = onClose;
        request.waitOption = waitOption;

        switch (waitOption)
        {
            case GUIDialogWaitOption.IfFailIgnore:
                // Opens only when nothing is animating and all four queues are empty. Otherwise
                // the request is dropped without queuing, and its beforeOpening and onClose never
                // run.
                bool openImmediately = (!AnimLock && 
                                        _closeRequestsQueue.Count == 0 &&
                                        _firstlyOpenRequestsQueue.Count == 0 &&
                                        _openRequestsQueue.Count == 0 &&
                                        _waitForAllClosedRequestsQueue.Count == 0);
                if (openImmediately)
                {
                    AnimLock = true;
                    App.TaskMgr.Exec(OpenDialogCo(dialogId, param, beforeOpening, onClose));
                }
                break;

            case GUIDialogWaitOption.WaitForAnimLockOnly:
                // Waits only behind a running animation, pending closes and earlier requests of
                // this kind, so it overtakes queued WaitForEndOfQueue and WaitUntilAllClosed
                // requests.
                openImmediately = (!AnimLock && 
                                   _closeRequestsQueue.Count == 0 &&
                                   _firstlyOpenRequestsQueue.Count == 0);
                if (openImmediately)
                {
                    AnimLock = true;
                    App.TaskMgr.Exec(OpenDialogCo(dialogId, param, beforeOpening, onClose));
                }
                else
                    _firstlyOpenRequestsQueue.Enqueue(request);
                break;

            case GUIDialogWaitOption.WaitForEndOfQueue:
                openImmediately = (!AnimLock && 
                                   _closeRequestsQueue.Count == 0 &&
                                   _firstlyOpenRequestsQueue.Count == 0 &&
                                   _openRequestsQueue.Count == 0);
                if (openImmediately)
                {
                    AnimLock = true;
                    App.TaskMgr.Exec(OpenDialogCo(dialogId, param, beforeOpening, onClose));
                }
                else
                    _openRequestsQueue.Enqueue(request);
                break;

            case GUIDialogWaitOption.WaitUntilAllClosed:
                // The immediate-open test matches IfFailIgnore's, but a failing request goes to
                // the lowest-priority queue instead of being dropped.
                openImmediately = (!AnimLock && 
                                   _closeRequestsQueue.Count == 0 &&
                                   _firstlyOpenRequestsQueue.Count == 0 &&
                                   _openRequestsQueue.Count == 0 &&
                                   _waitForAllClosedRequestsQueue.Count == 0);
                if (openImmediately)
                {
                    AnimLock = true;
                    App.TaskMgr.Exec(OpenDialogCo(dialogId, param, beforeOpening, onClose));
                }
                else
                    _waitForAllClosedRequestsQueue.Enqueue(request);
                break;

            default:
                DebugLogger.LogError("Wait option must be specified when open dialog, " + dialogId);
                break;
        }
    }



    /// <summary>
    /// Default close: animated, and ignored while another dialog is opening or closing.
    /// </summary>
    public void CloseDialog(GUIDialogId dialogId)
    {
        GUIDialogCloseRequest request = new GUIDialogCloseRequest();
        request.dialogId = dialogId;
        CloseDialog(request);
    }

    /// <summary>
    /// While the lock is held, an IfFailIgnore request is dropped and a WaitForAnimLockOnly request
    /// is queued; other wait options are neither queued nor started. With the lock free, the close
    /// starts at once, and CloseDialogCo releases or hands on the lock when it finishes.
    /// </summary>
    public void CloseDialog(GUIDialogCloseRequest request)
    {
        if (AnimLock)
        {
            if (GUIDialogWaitOption.IfFailIgnore == request.waitOption)
                return;
            if (GUIDialogWaitOption.WaitForAnimLockOnly == request.waitOption)
                _closeRequestsQueue.Enqueue(request);
        }
        else
        {
            AnimLock = true;
            App.TaskMgr.Exec(CloseDialogCo(request));
        }
    }



    /// <summary>
    /// Closes whichever dialog is last in _openedDialogs, writing its id into the given or a
    /// default request; nothing happens when no dialog is open.
    /// </summary>
    void CloseCurrentDialog(GUIDialogCloseRequest request = null) {
        if (request == null) {
            request = new GUIDialogCloseRequest();
        }
        GUIDialogItem curDialogItem = GetCurrentDialog();
        if (curDialogItem == null) {
            return;
        }
        request.dialogId = curDialogItem.dialogId;
        CloseDialog(request);
    }



    /// <summary>
    /// Closes every open dialog at once, without animations, as parallel subtasks. It returns
    /// without doing anything, and without calling onComplete, if the lock is already held. Each
    /// subtask ends by draining the queues itself; once all have finished, the completion callback
    /// drains once more and then calls onComplete.
    /// </summary>
    public void CloseAllDialogs(Action onComplete = null) {
        if (AnimLock) {
            return;
        }
        AnimLock = true;
        MultiTask closeTasks = new MultiTask();
        for (int i = 0; i < _openedDialogs.Count; ++i) {
            GUIDialogCloseRequest request = new GUIDialogCloseRequest();
            request.dialogId = _openedDialogs[i].dialogId;
            request.waitOption = GUIDialogWaitOption.WaitForAnimLockOnly;
            request.playAnim = false;
            closeTasks.AddSubTask(CloseDialogCo(request));
        }
        App.TaskMgr.Exec(closeTasks.Exec(), () =>
        {
            TryToReleaseAnimLock();
            if (onComplete != null)
                onComplete.Invoke();
        });
    }





    /// <summary>
    /// Turns a plain callback into an IEnumerator so it can serve as a dialog's afterClosing
    /// coroutine. The action runs when the coroutine is first advanced, not when it is created; a
    /// null action gives an empty coroutine.
    /// </summary>
    IEnumerator CoroutineWrapper(Action doSomething) {
        if (doSomething != null)
            doSomething.Invoke();
        yield break;
    }

	/// <summary>
	/// Opens the Confirmation dialog with the message as its parameter and its registered wait
	/// option; callback runs after that dialog closes.
	/// </summary>
	public void OpenConfirmation(string message, Action callback = null)
    {
        OpenDialog(GUIDialogId.Confirmation, message, null, 
                   CoroutineWrapper(callback), GUIDialogWaitOption.Inherited);
	}

    IEnumerator OpenDialogCo(GUIDialogOpenRequest request)
    {
        yield return OpenDialogCo(request.dialogId, request.param, request.beforeOpening, request.afterClosing);
    }



    /// <summary>
    /// Builds and shows one dialog. It instantiates the DialogMask, loads the template and content
    /// prefabs, nests content inside template inside mask, and records the dialog item. It then
    /// attaches and opens the mediator, runs beforeOpening and the opening animation, and posts
    /// DialogOpened. It assumes the caller already set AnimLock, and every exit ends in
    /// TryToReleaseAnimLockCo.
    /// </summary>
    IEnumerator OpenDialogCo(GUIDialogId dialogId, object param, IEnumerator beforeOpening, IEnumerator afterClosing)
    {
        var dialogInfo = _registeredDialogs[dialogId];
        var templateInfo = _registeredTemplate[dialogInfo.templateId];

        // prepare dialog mask go
        var maskPrefab = App.ResMgr.LoadSync<GameObject>("DialogMask");
        Utils.Assert(maskPrefab != null, "DialogMask has not loaded");
        var maskGo = (GameObject)Instantiate(maskPrefab);
        // Sorting orders are read before the item joins the lists, so the mask (+90) and template
        // (+95) sit just below the dialog, which gets the next band once the item is added.
        int maskSortingOrder = 0;
        if (dialogInfo.topOfAll) {
            maskSortingOrder = CurrentTopSortingOrder() + 90;
        }
        else {
            maskSortingOrder = CurrentSortingOrder() + 90;
        }
        Utils.MatchSortingOrder(maskSortingOrder, maskGo);
        Utils.AddChildAndReset(uiContainer, maskGo, false);

        // The mask sprite is shown or hidden per dialog config. With closeWhenMaskClicked, a click
        // calls CloseCurrentDialog, which closes the most recently opened dialog.
        var sprMask = maskGo.GetComponentInChildren<GUIDialogMask>();
        if (sprMask != null)
        {
	        sprMask.gameObject.SetActive(dialogInfo.hasMask);

	        if (dialogInfo.closeWhenMaskClicked)
		        sprMask.hdlMaskClicked = () => CloseCurrentDialog();
        }

        // "synchronously" load template and dialog prefab
        var templateLoader = new GoLoader(templateInfo.prefabName);
        yield return templateLoader.Load();
        // If a prefab fails to load, the mask is destroyed and the lock taken by the caller is
        // handed on to the next queued request.
        if (templateLoader.state != GoLoader.State.LoadSuccess) {
            DebugLogger.LogError("OpenDialogCo " + dialogId.ToString() + " load " + templateInfo.prefabName + " " + templateLoader.state.ToString());
            Destroy(maskGo);
            yield return TryToReleaseAnimLockCo();
            yield break;
        }
        var dialogLoader = new GoLoader(dialogInfo.prefabName);
        yield return dialogLoader.Load();
        if (dialogLoader.state != GoLoader.State.LoadSuccess) {
            DebugLogger.LogError("OpenDialogCo " + dialogId.ToString() + " load " + dialogInfo.prefabName + " " + dialogLoader.state.ToString());
            Destroy(maskGo);
            yield return TryToReleaseAnimLockCo();
            yield break;
        }

		// Both prefabs are loaded before anything is instantiated, so a failed load leaves only
		// the mask to destroy.
		var templateGo = (GameObject)Instantiate(templateLoader.go);
		var template = templateGo.GetComponent<GUIDialogTemplate>();
		
		var dialogGo = (GameObject)Instantiate(dialogLoader.go);
		var dialog = dialogGo.GetComponent<GUIDialog>();
        if (!dialogInfo.hasCloseButton)
            template.HideCloseButton();

        if (dialogInfo.topOfAll) {
            template.SortingOrder = CurrentTopSortingOrder() + 95;
        }
        else {
            template.SortingOrder = CurrentSortingOrder() + 95;
        }
        
        // The template is styled from the dialog and parented under the mask between its
        // before-attach and after-attach hooks; only then does it receive the content object.
        template.UpdateStyle(dialog.style);
        template.BeforeAttachToUITree();
        Utils.AddChildAndReset(maskGo, templateGo, false);
        template.AfterAttachToUITree();
        template.AttachContent(dialogGo);

		dialog.dialogId = dialogId;

		var item = new GUIDialogItem();
        item.dialog = dialog;
        item.dialogId = dialogId;
        item.template = template;
        item.afterClosing = afterClosing;
		// From here the dialog counts in _openedDialogs, so GetCurrentDialog and mask clicks see
		// it, and the sorting order computed next is one band above the mask's.
		_openedDialogs.Add(item);
        if (dialogInfo.topOfAll) {
            _topOpenedDialogs.Add(item);
        }

        var pnl = dialog.GetComponent<UIPanel>();
		if (dialogInfo.topOfAll)
			dialog.SortingOrder = CurrentTopSortingOrder();
		else
			dialog.SortingOrder = CurrentSortingOrder();

        var mediator = dialogGo.AddComponent(dialogInfo.mediatorType) as IMediator;
        item.mediator = mediator;
        // The mediator is added now but registered and opened only after one frame has passed.
        yield return null;

        mediator.OnRegister();
        mediator.OnOpen(param);

        // beforeOpening runs after OnOpen and before the opening animation, while the lock is
        // still held.
        if (beforeOpening != null)
            yield return beforeOpening;

        yield return template.OpeningAnimation();
        mediator.OnOpened();

        App.EventMgr.Post(EventId.DialogOpened, dialogId);

        // Hands the lock to the next queued request, or releases it.
        yield return TryToReleaseAnimLockCo();
    }




    /// <summary>
    /// Tears down one dialog: notifies the game, optionally plays the closing animation, removes
    /// the mediator and destroys the mask object. It then drops the item from both lists, runs
    /// afterClosing unless suppressed, posts DialogClosed and unloads the three prefabs.
    /// afterClosed is invoked only after the lock hand-off coroutine finishes. Closing an id that
    /// isn't open just hands on the lock.
    /// </summary>
    IEnumerator CloseDialogCo(GUIDialogCloseRequest request)
    {
        var item = GetDialog(request.dialogId);
        if (item == null)
        {
            yield return TryToReleaseAnimLockCo();
            yield break;
        }

        App.Game.BeforeRemoveMediator(item.dialog.gameObject);

        if (request.playAnim)
        {
            yield return item.template.ClosingAnimation();
        }

        App.Game.RemoveMediator(item.dialog.gameObject);
        // The template was parented under the mask in OpenDialogCo, so its parent is the mask;
        // destroying that removes mask, template and content together.
        NGUITools.Destroy(item.template.transform.parent.gameObject);

        GUIDialogItem itemToClosed = _openedDialogs.Find(di => {
            return di.dialogId == request.dialogId;
        });

        if (_topOpenedDialogs.Contains(itemToClosed)) {
            _topOpenedDialogs.Remove(itemToClosed);
        }

        _openedDialogs.Remove(itemToClosed);
        if (!request.ignoreCloseCallback && item.afterClosing != null) {
            yield return item.afterClosing;
        }
        App.EventMgr.Post(EventId.DialogClosed, item.dialogId);
        
		// Releases the template, content and DialogMask prefabs that OpenDialogCo loaded for this
		// dialog.
		var dialogInfo = _registeredDialogs[request.dialogId];
		var templateInfo = _registeredTemplate[dialogInfo.templateId];

		App.ResMgr.Unload(templateInfo.prefabName, typeof(GameObject));
		App.ResMgr.Unload(dialogInfo.prefabName, typeof(GameObject));
        App.ResMgr.Unload("DialogMask", typeof(GameObject));

        yield return TryToReleaseAnimLockCo();

        if (request.afterClosed != null)
            request.afterClosed.Invoke();
    }
    #endregion

    #region Layout process
    /// <summary>
    /// UI-space screen size: the UIRoot's active height, with the width scaled by the screen aspect
    /// ratio. Example: a 1920x1080 screen with active height 640 gives about (1137.8, 640).
    /// </summary>
    public Vector2 ScreenSize{
		get{
            Vector2 screenSize = NGUITools.screenSize;
            float r = screenSize.x / screenSize.y;
            float h = uiroot.activeHeight;
            return new Vector2(h*r, h);
		}
	}

    public Vector2 ScreenPixelSize {
        get {
            return new Vector2(Screen.width, Screen.height);
        }
    }

    /// <summary>
    /// Converts UI units to pixels axis by axis. Example: with ScreenSize (1137.8, 640) on a
    /// 1920x1080 screen, (568.9, 320) maps to (960, 540).
    /// </summary>
    public Vector2 LogicPosToPixelPos(Vector2 logicPos) {
        float py = logicPos.y / ScreenSize.y * ScreenPixelSize.y;
        float px = logicPos.x / ScreenSize.x * ScreenPixelSize.x;
        return new Vector2(px, py);
    }

    /// <summary>
    /// Moves uiContainer half the screen left and up, so its origin is the top-left corner, while
    /// keeping its z. Its GUIAnchor size is kept equal to ScreenSize. Example: for (1137.8, 640)
    /// the container sits at (-568.9, 320).
    /// </summary>
    void AdaptContainer()
	{
		var currentSize = this.ScreenSize;
		uiContainer.transform.localPosition = new Vector3(-currentSize.x/2, currentSize.y/2, uiContainer.transform.localPosition.z);
		var anchor = uiContainer.GetOrAddComponent<GUIAnchor>();
		anchor.Size = currentSize;
	}
	#endregion

	#region MainChrome process
	/// <summary>
	/// Starts the switch and calls onCompleted when the coroutine ends. With preload set, the new
	/// chrome is built but not opened until ContinueLoadChrome is called.
	/// </summary>
	public void SwitchChrome(Chrome.ChromeType chromeType, Action onCompleted, bool preload = false)
	{
		App.TaskMgr.Exec(SwitchChromeCoroutine(chromeType, preload), onCompleted);
	}

    /// <summary>
    /// While true, SwitchChromeCoroutine waits frame by frame before opening the chrome;
    /// ContinueLoadChrome clears it.
    /// </summary>
    bool _preload = false;
    public void ContinueLoadChrome()
    {
        _preload = false;
    }

    /// <summary>
    /// Unloads and destroys the old chrome, then loads and instantiates the new one. It sizes the
    /// new layout to the container, sets sorting order 0, attaches and opens its mediator, and
    /// posts MainChromeLoaded. It may wait for ContinueLoadChrome, then opens the chrome. Asking
    /// for the type already shown ends at once. If the load fails, the old chrome has already been
    /// destroyed.
    /// </summary>
    IEnumerator SwitchChromeCoroutine(Chrome.ChromeType chromeType, bool preload)
    {
        _preload = preload;

        // don't reload chrome if current chrome is same
        if (chrome != null && chrome.type == chromeType)
            yield break;

		//destruct old chrome if necessary
		if (chrome != null){
			var prefabName = Chrome.GetPrefabName(chrome.type);
			App.ResMgr.Unload(prefabName, typeof(GameObject));
			App.Game.RemoveMediatorAndDestroy(chrome.gameObject);
		}

		var chromeLoader = new GoLoader(Chrome.GetPrefabName(chromeType));
		yield return chromeLoader.Load();
		if (chromeLoader.state != GoLoader.State.LoadSuccess)
			yield break;

		var chromeGo = (GameObject)Instantiate(chromeLoader.go);
		chrome = chromeGo.GetComponent<Chrome>();
        var layout = chrome.GetLayoutFromGUIView();
        // The size comes from the GUIAnchor that AdaptContainer keeps on uiContainer, so the
        // chrome matches the current screen.
        layout.Size = uiContainer.GetComponent<GUIAnchor>().Size;
        chrome.SortingOrder = 0;
		Utils.AddChildAndReset(uiContainer, chromeGo);
		var mediator = chromeGo.AddComponent(Chrome.GetMediatorType(chromeType)) as IMediator;
        
        // One frame passes before the chrome's init calls and mediator registration.
        yield return null;
		chrome.InitChrome();
		chrome.InitMenus();
		mediator.OnRegister();
		mediator.OnOpen(null);
        
		App.EventMgr.Post(EventId.MainChromeLoaded);

        while (_preload)
            yield return null;

    	yield return chrome.Open();
	}

    /// <summary>
    /// True while the city info menu is open or opening and not closing; requires the current
    /// chrome to be a MainChrome.
    /// </summary>
    public bool IsCityInfoOpen()
    {
        return (MainChrome.cityInfoMenu.Opened || MainChrome.cityInfoMenu.Opening) && !MainChrome.cityInfoMenu.Closing;
    }

    #endregion

    #region FTE Process
    GameObject FTEMask;
    /// <summary>
    /// Instantiates the FTEMask prefab under uiContainer, keeps it in FTEMask, and posts FTEInited
    /// with isTrigger.
    /// </summary>
    public void CreateFTE(bool isTrigger) 
    {
        var maskPrefab = App.ResMgr.LoadSync<GameObject>("FTEMask");
        FTEMask = (GameObject)Instantiate(maskPrefab);
        Utils.AddChildAndReset(uiContainer, FTEMask);

        App.EventMgr.Post(EventId.FTEInited, isTrigger);
    }

    /// <summary>
    /// Destroys the mask made by CreateFTE and unloads its prefab; does nothing when no mask was
    /// created.
    /// </summary>
    public void DestroyFTE()
    {
        if (FTEMask != null)
        {
            Destroy(FTEMask);
            App.ResMgr.Unload("FTEMask", typeof(GameObject));
        }
    }
    #endregion

    #region LoadingSwitcher
    /// <summary>
    /// Nesting counter for the full-screen loading overlay: the overlay appears on the step from 0
    /// to 1 and hides when the count returns to 0.
    /// </summary>
    private int _screenLoadingCount = 0;
    /// <summary>
    /// Example: show, show, hide leaves the count at 1 and the overlay visible, and one more hide
    /// brings it to 0 and hides it. A hide at 0 takes the count to -1 with no visible change, and
    /// the next call resets it to 0 first.
    /// </summary>
    public void ShowScreenLoading(bool show)
    {
        if (_screenLoadingCount < 0)
            _screenLoadingCount = 0;

        var oldValue = _screenLoadingCount;
        if (show)
            _screenLoadingCount++;
        else
            _screenLoadingCount--;


        if (oldValue == 0 && _screenLoadingCount > 0)
        {
            screenLoading.gameObject.SetActive(true);
			var pnl = screenLoading.GetComponent<UIPanel>();
	        // Order and depth 8000 put the overlay above the toaster (6000) and scene switcher
	        // (5000) orders used in this class.
	        pnl.sortingOrder = 8000;
	        pnl.depth = 8000;
		}
        else if (_screenLoadingCount == 0)
        {
            screenLoading.gameObject.SetActive(false);
        }
    }
    #endregion
    #region SceneSwitcher

	//current displaying instance
	private SceneSwitcher _currentInstance;
	/// <summary>
	/// Set when a show starts and cleared when its load and show sequence finishes;
	/// HideCurrentSceneSwitcherImmediatelyCo uses it to wait for an instance.
	/// </summary>
	private bool _sceneSwitcherShowing = false;
	/// <summary>
	/// Fade duration in seconds for the switcher panel's alpha, both in and out.
	/// </summary>
	private float _sceneSwitcherDur = 0.6f;

	/// <summary>
	/// 立即关闭动画黑白框。主要使用于动画未播放完，场景卡帧，注意调用时机。
	/// </summary>
	public void HideCurrentSceneSwitcherImmediately()
    {
		App.TaskMgr.Exec(HideCurrentSceneSwitcherImmediatelyCo());
	}
	/// <summary>
	/// If a show is under way, waits frame by frame while no switcher instance exists, then ends
	/// the animation of the current instance.
	/// </summary>
	IEnumerator HideCurrentSceneSwitcherImmediatelyCo()
    {
		if(_sceneSwitcherShowing){
			while(_currentInstance==null){
				yield return null;
			}
		}
		_currentInstance.EndAnim();
	}

	/// <summary>
	/// 注意该接口刚显示时当前场景未加载完，等待后续播放场景进入动画，再次调用hide动画。
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="fadeIn">If set to <c>true</c> fade in.</param>
	public void ShowSceneSwitcher(SceneSwitcher.SceneSwitcherType type, bool fadeIn = true)
    {
		// The flag is set before the coroutine starts, so a hide requested right away waits while
		// no instance exists yet.
		_sceneSwitcherShowing = true;
		App.TaskMgr.Exec(ShowSceneSwitcherCo(type, fadeIn));
    }

    /// <summary>
    /// Loads the switcher asynchronously through ResMgr callbacks, with no fade and no Show call;
    /// the showing flag clears as soon as the instance is created. A load error is only logged,
    /// which leaves the flag set and the container active.
    /// </summary>
    public void ShowSceneSwitcherWithoutYield(SceneSwitcher.SceneSwitcherType type, bool fadeIn = true)
    {
        using (new GameUtils.PerfTimer("ShowSceneSwitcherWithoutYield"))
        {

            _sceneSwitcherShowing = true;
            sceneSwitcher.gameObject.SetActive(true);
            

            if (_currentInstance != null)
            {
                string curSwitchPrefabName = SceneSwitcher.GetPrefabNameByType(_currentInstance.SwitcherType);
                App.ResMgr.Unload(curSwitchPrefabName, typeof(GameObject));
            }
            
			if (SceneTransitionManager.Instance != null)
			{
				SceneTransitionManager.Instance.SetInfo(string.Empty);
			}
            string prefabName = SceneSwitcher.GetPrefabNameByType(type);


            App.ResMgr.LoadAsync<GameObject>(this, prefabName, (obj) =>
            {
                if (SceneTransitionManager.Instance != null)
                {
                    SceneTransitionManager.Instance.Remove();
                }

                var switcherPnl = sceneSwitcher.GetComponent<UIPanel>();
                switcherPnl.sortingOrder = 5000;

                var switcherGo = (GameObject)Instantiate(obj);
                Utils.AddChildAndReset(sceneSwitcher, switcherGo);
                var switcher = switcherGo.GetComponent<SceneSwitcher>();
                _currentInstance = switcher;

                switcher.GetComponent<GUIAnchor>().SetDirty();
                switcher.Init();

                _sceneSwitcherShowing = false;
            },
            (error) =>
            {
                Debugger.LogError(error);
            });
        }
    }

	/// <summary>
	/// Activates the container, unloads the previous switcher's prefab, clears the transition info,
	/// and loads and instantiates the new switcher at sorting order 5000. It then fades the panel
	/// in over _sceneSwitcherDur, or sets alpha to 1, and passes HideSwitcherCo to the switcher's
	/// Show. A failed load ends with the showing flag still set.
	/// </summary>
	IEnumerator ShowSceneSwitcherCo(SceneSwitcher.SceneSwitcherType type, bool fadeIn = true)
    {
		sceneSwitcher.gameObject.SetActive(true);
        
		if (_currentInstance != null){
			string curSwitchPrefabName = SceneSwitcher.GetPrefabNameByType(_currentInstance.SwitcherType);
			App.ResMgr.Unload(curSwitchPrefabName, typeof(GameObject));
		}

		if (SceneTransitionManager.Instance != null)
		{
			SceneTransitionManager.Instance.SetInfo(string.Empty);
		}

		string prefabName = SceneSwitcher.GetPrefabNameByType(type);
		var loader = new GoLoader(prefabName);
		yield return loader.Load();
		if (loader.state != GoLoader.State.LoadSuccess)
			yield break;

        if (SceneTransitionManager.Instance != null)
		{
			SceneTransitionManager.Instance.Remove();
		}

		var switcherPnl = sceneSwitcher.GetComponent<UIPanel>();
		switcherPnl.sortingOrder = 5000;

		var switcherGo = (GameObject)Instantiate(loader.go);
		Utils.AddChildAndReset(sceneSwitcher, switcherGo);
		var switcher = switcherGo.GetComponent<SceneSwitcher>();

		_currentInstance=switcher;
		switcher.GetComponent<GUIAnchor>().SetDirty();
		switcher.Init();
        

		if (fadeIn)
			yield return new UIPanelAlphaAnimation(switcherPnl, 0, 1, _sceneSwitcherDur).DoAnimation();
		else
			switcherPnl.alpha = 1;
		
		yield return switcher.Show(HideSwitcherCo());
		
		_sceneSwitcherShowing = false;
	}

	/// <summary>
	/// Hides at once with no fade: deactivates the container, destroys every switcher instance
	/// under it, and posts SceneSwitchAnimationDone.
	/// </summary>
	public void HideSwitcher()
    {
        sceneSwitcher.gameObject.SetActive(false);
        Utils.DestroyAllChildren(sceneSwitcher);
		App.EventMgr.Post(EventId.SceneSwitchAnimationDone);
	}

	/// <summary>
	/// Fades the panel out over _sceneSwitcherDur, then tears down the same way HideSwitcher does.
	/// </summary>
	IEnumerator HideSwitcherCo()
    {
		var switcherPnl = sceneSwitcher.GetComponent<UIPanel>();
        yield return new UIPanelAlphaAnimation(switcherPnl, 1, 0, _sceneSwitcherDur).DoAnimation();

        sceneSwitcher.gameObject.SetActive(false);
        Utils.DestroyAllChildren(sceneSwitcher);
		App.EventMgr.Post(EventId.SceneSwitchAnimationDone);
	}
	#endregion

	#region Toaster
	/// <summary>
	/// Fade duration in seconds, used for both toaster containers.
	/// </summary>
	private float _toasterDur = 0.1f;
	/// <summary>
	/// Pending regular toasters, split by their blocked flag; HideToasterCo first looks in the
	/// queue that matches the toaster just shown.
	/// </summary>
	private Queue<Toaster.ToasterInfo> _blockedInfos = new Queue<Toaster.ToasterInfo>();
	private Queue<Toaster.ToasterInfo> _noneBlockedInfos = new Queue<Toaster.ToasterInfo>();
    /// <summary>
    /// Pending reward-style toasters, shown one at a time in toasterReword while
    /// questRewardToasterShow is true.
    /// </summary>
    private Queue<Toaster.ToasterInfo> questRewardToaster = new Queue<Toaster.ToasterInfo>();
    private bool questRewardToasterShow = false;
	/// <summary>
	/// True while a regular toaster is loading or on screen; a ShowToasterCo that finds it set
	/// leaves its info in the queue.
	/// </summary>
	private bool _toasterShowing = false;
	private Toaster.ToasterInfo _curInfo;
	/// <summary>
	/// Wraps the text in a TextToasterInfo and routes it through ShowToaster; duration is stored as
	/// showDur, -1 when not given.
	/// </summary>
	public void ShowTextToaster(string desc, float duration = -1)
    {
		TextToaster.TextToasterInfo info = new TextToaster.TextToasterInfo();
		info.desc = desc;
		info.showDur = duration;
		ShowToaster(info);
	}
	private object toasterLock = new object();

	/// <summary>
	/// Quest-reward, gain-general and mail-attachment toasters go to the separate reward queue; all
	/// other types are queued by their blocked flag.
	/// </summary>
	public void ShowToaster(Toaster.ToasterInfo info)
    {
        if (info.toasterType == Toaster.ToasterType.QuestReward || info.toasterType == Toaster.ToasterType.GainGeneral || info.toasterType == Toaster.ToasterType.MailAttachment)
        {
            ShowQuestRewardToaster(info);
            return;
        }
		lock (toasterLock)
		{
			if (info.blocked)
				_blockedInfos.Enqueue(info);
			else
				_noneBlockedInfos.Enqueue(info);
			// A coroutine is started for every toaster. When one is already showing, the new
			// coroutine exits and the info waits in its queue for HideToasterCo (or AbortToaster)
			// to pick it up.
			App.TaskMgr.Exec(ShowToasterCo(info.blocked, info.toasterType));
		}
    }
    /// <summary>
    /// Starts a reward toaster at once if none is running; otherwise queues it, and the running
    /// chain reaches it through NextQuestToasterCo.
    /// </summary>
    public void ShowQuestRewardToaster(Toaster.ToasterInfo info)
    {
        if (questRewardToasterShow) {
            questRewardToaster.Enqueue(info);
        }
        else {
            questRewardToasterShow = true;
            App.TaskMgr.Exec(ShowQuestToasterCo(info));
        }
    }

    /// <summary>
    /// Callback to run once the reward queue empties. It is set when a QuestReward toaster hides
    /// and cleared after one call.
    /// </summary>
    Action afterQueueEmptied = null;
    /// <summary>
    /// Blocks map and city gestures for as long as reward toasters are queued. They are turned back
    /// on in HideQuestToaster, or in AbortQuestToasterCo when a toaster cannot be shown.
    /// </summary>
    IEnumerator ShowQuestToasterCo(Toaster.ToasterInfo info) {
        toasterReword.SetActive(true);
        toasterRewordBlockedMask.SetActive(true);
        CityAndMapViewEnabled = false;

        string prefabName = Toaster.GetPrefabNameByType(info.toasterType);
        // On these early exits the reward container is hidden and the next queued reward toaster
        // is tried.
        if (prefabName == null)
        {
            yield return AbortQuestToasterCo();
            yield break;
        }

        var loader = new GoLoader(prefabName);
        yield return loader.Load();

        if (loader.state != GoLoader.State.LoadSuccess)
        {
            yield return AbortQuestToasterCo();
            yield break;
        }

        var toasterGo = ((GameObject)Instantiate(loader.go));
        Utils.AddChildAndReset(toasterReword, toasterGo);

        var toasterInstance = toasterGo.GetComponent<Toaster>();
        toasterInstance.GetComponent<GUIAnchor>().SetDirty();
        toasterInstance.Init(info);

		var toasterPnl = toasterReword.GetComponent<UIPanel>();
        toasterPnl.sortingOrder = 6000;
        
        yield return new UIPanelAlphaAnimation(toasterPnl, 0, 1, _toasterDur).DoAnimation();
        // Show receives two coroutines: the hide one, which fades out and moves to the next queued
        // reward, and the one that destroys this instance.
        yield return toasterInstance.Show(HideQuestToaster(toasterGo,info), DestroyQuestToaster(toasterGo));
    }

    /// <summary>
    /// Used when a reward toaster can't be loaded: hides the container, restores gestures and moves
    /// on, so the rest of the queue still gets shown.
    /// </summary>
    private IEnumerator AbortQuestToasterCo()
    {
        toasterReword.gameObject.SetActive(false);
        CityAndMapViewEnabled = true;
        yield return NextQuestToasterCo();
    }

    /// <summary>
    /// Shows the next queued reward toaster, or ends the run and calls afterQueueEmptied.
    /// </summary>
    private IEnumerator NextQuestToasterCo()
    {
        if (questRewardToaster.Count > 0)
        {
            Toaster.ToasterInfo toasterInfo = questRewardToaster.Dequeue();
            yield return ShowQuestToasterCo(toasterInfo);
        }
        else
        {
            questRewardToasterShow = false;
            if (afterQueueEmptied != null)
            {
                afterQueueEmptied.Invoke();
                afterQueueEmptied = null;
            }
        }
    }

    /// <summary>
    /// Destroys a reward toaster instance; unlike DestroyToasterCo, it does not unload the prefab.
    /// </summary>
    IEnumerator DestroyQuestToaster(GameObject toasterGo)
    {
        NGUITools.Destroy(toasterGo);
		yield break;
	}

    /// <summary>
    /// Fades the reward container out, hides the instance and container, and restores gestures. For
    /// QuestReward it checks the alliance guide and schedules the level-unlock FTE check for when
    /// the queue empties, then shows the next reward. Example: two QuestReward toasters back to
    /// back run the alliance check twice but the FTE check once, after the second.
    /// </summary>
    IEnumerator HideQuestToaster(GameObject toasterInst,Toaster.ToasterInfo info)
    {
        var toasterPnl = toasterReword.GetComponent<UIPanel>();
        yield return new UIPanelAlphaAnimation(toasterPnl, 1, 0, _toasterDur).DoAnimation();
        toasterInst.SetActive(false);
        toasterReword.gameObject.SetActive(false);

        CityAndMapViewEnabled = true;
        if (info.toasterType == Toaster.ToasterType.QuestReward)
        {
            App.ProxyMgr.AllianceProxy.checkAllianceGuideWhenLevelup();
        }
        if (info.toasterType == Toaster.ToasterType.QuestReward)
        {
            afterQueueEmptied = FTETriggerCondition.CheckForLevelUnlockFTE;
        }

        yield return NextQuestToasterCo();
    }


	/// <summary>
	/// Shows the next regular toaster from the queue chosen by blocked, after destroying old
	/// instances kept in deprecatedToasters. toasterType belongs to the request that started this
	/// run and is passed through to the hide step; the toaster actually shown is whatever info the
	/// queue yields.
	/// </summary>
	IEnumerator ShowToasterCo(bool blocked, Toaster.ToasterType toasterType)
    {
		if (_toasterShowing)
		{
			// If the toaster on screen is the network-disconnected one, HideToaster is posted for
			// it; either way this run ends and its info stays queued.
			if (_curInfo.toasterType == Toaster.ToasterType.NetworkDisconnected)
			{
				App.EventMgr.Post(EventId.HideToaster,_curInfo.toasterType);
			}
			yield break;
		}

		foreach (var old in deprecatedToasters)
			NGUITools.Destroy(old);

		lock (toasterLock)
		{
			_toasterShowing = true;
	        if (blocked)
	            _curInfo = _blockedInfos.Dequeue();
	        else
	            _curInfo = _noneBlockedInfos.Dequeue();

	        toaster.SetActive(true);
	        toasterBlockedMask.SetActive(blocked);
			// A blocked toaster shows its mask and turns map and city gestures off until the
			// toaster is hidden.
			CityAndMapViewEnabled = !blocked;

			string prefabName = Toaster.GetPrefabNameByType(_curInfo.toasterType);
			if (prefabName == null)
			{
				AbortToaster(toasterType);
				yield break;
			}

			var loader = new GoLoader(prefabName);
			yield return loader.Load();

			if (loader.state != GoLoader.State.LoadSuccess)
			{
				AbortToaster(toasterType);
				yield break;
			}

			var toasterGo = ((GameObject)Instantiate(loader.go));
			Utils.AddChildAndReset(toaster, toasterGo);

			var toasterInstance = toasterGo.GetComponent<Toaster>();
			toasterInstance.GetComponent<GUIAnchor>().SetDirty();
			toasterInstance.Init(_curInfo);

			var toasterPnl = toaster.GetComponent<UIPanel>();
			toasterPnl.sortingOrder = 6000;

			yield return new UIPanelAlphaAnimation(toasterPnl, 0, 1, _toasterDur).DoAnimation();
			// Show receives two coroutines. The hide one chains to the next queued toaster. The
			// destroy one unloads the prefab and leaves the instance for the next ShowToasterCo to
			// destroy.
			yield return toasterInstance.Show(HideToasterCo(toasterGo, blocked, toasterType), DestroyToasterCo(toasterGo, prefabName));
        }
	}

    /// <summary>
    /// Skips a toaster whose prefab is unknown or failed to load. It starts the next one,
    /// preferring blocked infos; if none is left, it hides the container and restores gestures.
    /// </summary>
    private void AbortToaster(Toaster.ToasterType toasterType)
    {
        _toasterShowing = false;
        if (_blockedInfos.Count > 0 || _noneBlockedInfos.Count > 0)
            App.TaskMgr.Exec(ShowToasterCo(_blockedInfos.Count > 0, toasterType));
        else
        {
            toaster.gameObject.SetActive(false);
            CityAndMapViewEnabled = true;
        }
    }

    /// <summary>
    /// Toaster instances waiting to be destroyed; DestroyToasterCo adds them and the next
    /// ShowToasterCo destroys them.
    /// </summary>
    private List<GameObject> deprecatedToasters = new List<GameObject>();
	IEnumerator DestroyToasterCo(GameObject toasterInst, string prefabName)
    {
        deprecatedToasters.Add(toasterInst);
        App.ResMgr.Unload(prefabName, typeof(GameObject));
		yield break;
	}

	/// <summary>
	/// Fades out, hides the instance, clears the showing flag and picks the next toaster. After a
	/// blocked toaster, blocked infos come first; after a non-blocked one, non-blocked infos come
	/// first. When both queues are empty, the container is hidden and gestures are restored.
	/// </summary>
	IEnumerator HideToasterCo(GameObject toasterInst, bool blocked, Toaster.ToasterType toasterType)
    {
		var toasterPnl = toaster.GetComponent<UIPanel>();
		yield return new UIPanelAlphaAnimation(toasterPnl, 1, 0, _toasterDur).DoAnimation();
		toasterInst.SetActive(false);
        _toasterShowing = false;
        if (_blockedInfos.Count > 0 || _noneBlockedInfos.Count > 0)
        {
            if (blocked)
            {
                if (_blockedInfos.Count > 0)
                    yield return ShowToasterCo(true, toasterType);
                else if (_noneBlockedInfos.Count > 0)
                    yield return ShowToasterCo(false, toasterType);
            }
            else
            {
                if (_noneBlockedInfos.Count > 0)
                    yield return ShowToasterCo(false, toasterType);
                else if (_blockedInfos.Count > 0)
                    yield return ShowToasterCo(true, toasterType);
            }
        }
        else
        {
            toaster.gameObject.SetActive(false);
			CityAndMapViewEnabled = true;
			// For a QuestReward run, the alliance guide check and the level-unlock FTE check run
			// at once here, once both queues are empty.
			if(toasterType == Toaster.ToasterType.QuestReward)
			{

                App.ProxyMgr.AllianceProxy.checkAllianceGuideWhenLevelup();
				FTETriggerCondition.CheckForLevelUnlockFTE();
			}

		}
        

    }
    #endregion

    #region Mouse Enabled
    /// <summary>
    /// Global input switch: disables or enables the NGUI camera so the UI stops or resumes taking
    /// input, toggles map gestures and informs the city view. Use HoldMouseEnabled and
    /// ReleaseMouseEnabled for nested disabling.
    /// </summary>
    public bool MouseEnabled
    {
        get
        {
            return _mouseEnabled;
        }
        set
        {
            _mouseEnabled = value;
            currentCamera.enabled = value;
			if(MapView.Current != null)
			{
				MapView.Current.GestureEnabled = value;
			}
			App.EventMgr.Post(EventId.CityViewInteractiveGestureEnabled, value);
        }
    }

	/// <summary>
	/// Write-only. Toggles map gestures and city gesture handling without touching the UI camera,
	/// so UI input stays as MouseEnabled left it.
	/// </summary>
	private bool CityAndMapViewEnabled
	{
		set
		{
			if(MapView.Current != null)
			{
				MapView.Current.GestureEnabled = value;
			}
			App.EventMgr.Post(EventId.CityViewInteractiveGestureEnabled, value);
		}
	}


    private bool _mouseEnabled = true;
    /// <summary>
    /// Saved MouseEnabled values, one for each HoldMouseEnabled not yet released.
    /// </summary>
    private Stack<bool> _mouseFlagStack = new Stack<bool>();

    /// <summary>
    /// Each hold needs exactly one matching release, which restores the value from before that
    /// hold. Example: starting from true, hold, hold, release, release gives false, false, false,
    /// true. A release without a hold throws, as Stack.Pop does on an empty stack.
    /// </summary>
    public void HoldMouseEnabled()
    {
        _mouseFlagStack.Push(_mouseEnabled);
        MouseEnabled = false;
    }

    public void ReleaseMouseEnabled()
    {
        MouseEnabled = _mouseFlagStack.Pop();
    }

    /// <summary>
    /// Disables input for the duration of task and restores it when the task ends, through
    /// Task.Append.
    /// </summary>
    public IEnumerator ExecMouseDisabledTask(IEnumerator task)
    {
        HoldMouseEnabled();
        yield return Task.Append(task, () => ReleaseMouseEnabled());
    }
    #endregion

    #region Custom cursor
    public GameObject cursorRoot;
    bool _bUsingCustomCursor = false;

    /// <summary>
    /// Maps the mouse to viewport coordinates clamped to 0..1, converts them to a world point
    /// through the UI camera, then forces local z to -100. Example: on a 1920x1080 screen, a mouse
    /// at (960, 270) becomes viewport (0.5, 0.25).
    /// </summary>
    void AdaptCustomCursor() {
        Vector3 mousePos = Input.mousePosition;
        Camera cam = currentCamera.cachedCamera;
        mousePos.x = Mathf.Clamp01(mousePos.x / Screen.width);
        mousePos.y = Mathf.Clamp01(mousePos.y / Screen.height);
        cursorRoot.transform.position = cam.ViewportToWorldPoint(mousePos);
        cursorRoot.transform.localPosition = new Vector3(cursorRoot.transform.localPosition.x,
                                                         cursorRoot.transform.localPosition.y, -100f);
    }


    /// <summary>
    /// Replaces any current cursor with go, parented under cursorRoot; Update then moves it every
    /// frame.
    /// </summary>
    public void SetCustomCursor(GameObject go)
    {
        ClearCustomCursor();
        Utils.AddChildAndReset(cursorRoot, go);
        _bUsingCustomCursor = true;
    }

    /// <summary>
    /// Stops cursor tracking and destroys whatever hangs under cursorRoot.
    /// </summary>
    public void ClearCustomCursor() {
        _bUsingCustomCursor = false;
        if (cursorRoot != null && cursorRoot.transform != null) {
            Utils.DestroyAllChildren(cursorRoot);
        }
    }
    #endregion

    #region Drag controlling
    /// <summary>
    /// One drag-drop controller per drag type. Every method below does nothing for a type that was
    /// never registered.
    /// </summary>
    Dictionary<DragDropController.DragType, DragDropController> _dragControllers = new Dictionary<DragDropController.DragType, DragDropController>();

    /// <summary>
    /// Dictionary.Add throws if this drag type is already registered.
    /// </summary>
    public void RegisterDragController(DragDropController.DragType dragType, DragDropController controller)
    {
        _dragControllers.Add(dragType, controller);
    }

    public void AddDraggable(DragDropController.DragType dragType, IDraggable draggable)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].AddDraggable(draggable);
    }

    public void RmvDraggable(DragDropController.DragType dragType, IDraggable draggable)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].RmvDraggable(draggable);
    }

    public void AddDropable(DragDropController.DragType dragType, IDroppable droppable)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].AddDroppable(droppable);
    }

    public void RmvDropable(DragDropController.DragType dragType, IDroppable droppable)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].RmvDroppable(droppable);
    }

    public void AddDragListener(DragDropController.DragType dragType, DragDropController.NotifyDraggedHandler hdl)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].notifyDraggedHdl += hdl;
    }

    public void RmvDragListener(DragDropController.DragType dragType, DragDropController.NotifyDraggedHandler hdl)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].notifyDraggedHdl -= hdl;
    }

    public void AddDropListener(DragDropController.DragType dragType, DragDropController.NotifyDroppedHandler hdl)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].notifyDroppedHdl += hdl;
    }

    public void RmvDropListener(DragDropController.DragType dragType, DragDropController.NotifyDroppedHandler hdl)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].notifyDroppedHdl -= hdl;
    }
    public void AddLockListener(DragDropController.DragType dragType, DragDropController.NotifyLockHandler hdl)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].notifyLockHdl += hdl;
    }
    public void RmvLockListener(DragDropController.DragType dragType, DragDropController.NotifyLockHandler hdl)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].notifyLockHdl -= hdl;
    }

    public void ClearDragController(DragDropController.DragType dragType)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].Clear();
    }

    public void LockDragController(DragDropController.DragType dragType)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].Lock();
    }

    public void UnlockDragController(DragDropController.DragType dragType)
    {
        if (_dragControllers.ContainsKey(dragType))
            _dragControllers[dragType].Unlock();
    }
    #endregion

    #region BattleUI stuffs

    /// <summary>
    /// Loads the BattleUI prefab, places it under uiContainer, and attaches a BattleUIMediator,
    /// registered and opened with no parameter; a failed load ends quietly.
    /// </summary>
    public IEnumerator InitBattleUI()
    {
        var loader = new GoLoader("BattleUI");
        yield return loader.Load();

        if (loader.state != GoLoader.State.LoadSuccess)
            yield break;

        var battleUI = (GameObject)Instantiate(loader.go);
        Utils.AddChildAndReset(uiContainer, battleUI);

        var mediator = battleUI.AddComponent(typeof(BattleUIMediator)) as IMediator;

        mediator.OnRegister();
        mediator.OnOpen(null);
    }

	/// <summary>
	/// Forwards to the first BattleUIMediator under uiContainer, so InitBattleUI must have
	/// completed first.
	/// </summary>
	public void UpdateBattleUI()
	{
		BattleUIMediator m = uiContainer.GetComponentInChildren<BattleUIMediator>();
		m.UpdateBattleUI();
	}

    #endregion

    #region HUD stuffs
    /// <summary>
    /// Same flow as InitBattleUI, using the HUD prefab and HUDMediator.
    /// </summary>
    public IEnumerator InitHUD()
    {
        var loader = new GoLoader("HUD");
        yield return loader.Load();

        if (loader.state != GoLoader.State.LoadSuccess)
            yield break;

        var HUD = (GameObject)Instantiate(loader.go);
        HUDView HUDView = HUD.GetComponent<HUDView>();
        Utils.AddChildAndReset(uiContainer, HUD);

        var mediator = HUD.AddComponent(typeof(HUDMediator)) as IMediator;

        mediator.OnRegister();
        mediator.OnOpen(null);
    }
    #endregion

	#region Single Click
	/// <summary>
	/// Action kinds debounced by TriggerSingleClick; each kind has its own cooldown.
	/// </summary>
	public enum SingleClickTriggerType{
		ClickMap,
        TrainTroop,
        SpendGold,
        BuildingMenuClicked,
        EventMenuItemClicked,
    }

    /// <summary>
    /// Cooldown in seconds, used when TriggerSingleClick receives a negative cdTime.
    /// </summary>
    float _commonCDTime = 0.1f;
    List<SingleClickTriggerType> _clickCDList = new List<SingleClickTriggerType>();
    object _clickCDListLock = new object();

    /// <summary>
    /// Runs triggerAction only if this trigger type is not cooling down, then blocks the type for
    /// cdTime seconds. Example: two ClickMap calls 0.05 s apart with the default 0.1 s cooldown run
    /// the action once.
    /// </summary>
    public void TriggerSingleClick(SingleClickTriggerType triggerType, Action triggerAction, float cdTime = -1)
    {
        lock (_clickCDListLock)
        {
            if (_clickCDList.Contains(triggerType))
		        return;

            _clickCDList.Add(triggerType);
            triggerAction();
            if (cdTime < 0)
                App.TaskMgr.Exec(ClickCDCountDown(triggerType, _commonCDTime));
            else
                App.TaskMgr.Exec(ClickCDCountDown(triggerType, cdTime));
        }
    }

    /// <summary>
    /// Unblocks the trigger type once cdTime seconds have passed.
    /// </summary>
    IEnumerator ClickCDCountDown(SingleClickTriggerType triggerType, float cdTime)
    {
	    yield return Task.Wait(cdTime);
        lock (_clickCDListLock)
        {
            if (_clickCDList.Contains(triggerType))
                _clickCDList.Remove(triggerType);
        }
    }
    #endregion

    #region Control click condition

    /// <summary>
    /// Passes the interval straight to UICamera.clickIntervalTime.
    /// </summary>
    public void SetClickFrequencyLimitation(float intervalTime)
    {
        UICamera.clickIntervalTime = intervalTime;
    }

    #endregion

    #region StreamDoubleConfirm
	/// <summary>
	/// The single double-confirm panel, kept so that later opens refresh it rather than build
	/// another.
	/// </summary>
	private StreamDoubleConfirmMediator	mStreamDoubleConfirm;

	public void OpenStreamDoubleConfirm(object param)
	{
		if (mStreamDoubleConfirm != null)
			mStreamDoubleConfirm.RefreshInfo(param);
		else
		{
			var confirm = App.ResMgr.LoadSync<GameObject>("StreamDoubleConfirm");
			var mGo = (GameObject)Instantiate(confirm);
			mStreamDoubleConfirm = mGo.AddComponent<StreamDoubleConfirmMediator>();
           
			Utils.AddChildAndReset(uiContainer, mGo, false);

            var anchor = mStreamDoubleConfirm.GetComponent<GUIAnchor>();
            anchor.SetDirty();

			mStreamDoubleConfirm.OnRegister();
			mStreamDoubleConfirm.OnOpen(param);
		}
	}

	/// <summary>
	/// Calls OnRemove, destroys the panel and clears the reference, so the next open builds a new
	/// one.
	/// </summary>
	public void DestoryStreamDoubleConfirm()
	{
		if (mStreamDoubleConfirm != null)
		{
			mStreamDoubleConfirm.OnRemove();
			GameObject.Destroy(mStreamDoubleConfirm.gameObject);
			mStreamDoubleConfirm = null;
		}
	}
	#endregion

	#region StreamConfirm
	private StreamConfirmMediator	mStreamConfirm;
   
    
    /// <summary>
    /// Packs the message and callback into a Tupple as the mediator parameter. A live panel is
    /// refreshed through RefreshInfo; otherwise StreamConfirm is loaded synchronously and built the
    /// same way as the double-confirm panel.
    /// </summary>
    public void OpenStreamConfirm(string message, Action callback = null)
    {
        var param = new Tupple<string, Action> ();
        param.Item1 = message;
        param.Item2 = callback;
		if (mStreamConfirm != null)
        {
			mStreamConfirm.RefreshInfo(param);
        }
		else
		{
			var confirm = App.ResMgr.LoadSync<GameObject>("StreamConfirm");
			var mGo = (GameObject)Instantiate(confirm);
			mStreamConfirm = mGo.AddComponent<StreamConfirmMediator>();
           
			Utils.AddChildAndReset(uiContainer, mGo, false);

            var anchor = mStreamConfirm.GetComponent<GUIAnchor>();
            anchor.SetDirty();

			mStreamConfirm.OnRegister();
			mStreamConfirm.OnOpen(param);
		}
    }


    public void DestoryStreamConfirm()
    {
		if (mStreamConfirm != null)
		{
			mStreamConfirm.OnRemove();
			GameObject.Destroy(mStreamConfirm.gameObject);
			mStreamConfirm = null;
		}
	}
	#endregion

	#region Login
	private LoginMediator	mLoginMediator;
	/// <summary>
	/// Calls OnRemove and immediately destroys the login view opened by OpenLoginView.
	/// </summary>
	public void DestoryLoginView()
	{
		if (mLoginMediator != null)
		{
			mLoginMediator.OnRemove();
            DestroyImmediate(mLoginMediator.gameObject);
			mLoginMediator = null;
		}
	}
	/// <summary>
	/// Each call builds a new login view, parents it under the sceneSwitcher container rather than
	/// uiContainer, and stores its mediator in mLoginMediator.
	/// </summary>
	public void OpenLoginView()
	{
        GameObject goPrefab = App.ResMgr.LoadSync<GameObject>("LoginView");
        var confirm = (GameObject)Instantiate(goPrefab);
        mLoginMediator = confirm.AddComponent<LoginMediator>();
        Utils.AddChildAndReset(sceneSwitcher, confirm, false);
        mLoginMediator.OnRegister();
        mLoginMediator.OnOpen(null);
    }
	#endregion

    #region blurring
    UnityStandardAssets.ImageEffects.BlurOptimized GetBlurComp() {
        UnityStandardAssets.ImageEffects.BlurOptimized blurComp = 
        currentCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        return blurComp;
    }

    /// <summary>
    /// Gives onComplete, which takes a RenderTexture, to the blur component on the UI camera; does
    /// nothing if the camera has no blur component.
    /// </summary>
    public void CaptureScreenShot(Action<RenderTexture> onComplete) {
        UnityStandardAssets.ImageEffects.BlurOptimized blurComp = GetBlurComp();
        if (blurComp != null) {
            blurComp.ScreenShotHandler = onComplete;
        }
    }

    /// <summary>
    /// Write-only toggle of the UI camera's blur effect; ignored when that component is absent.
    /// </summary>
    public bool BlurEnabled {
        set {
            UnityStandardAssets.ImageEffects.BlurOptimized blurComp = GetBlurComp();
            if (blurComp != null) {
                blurComp.enabled = value;
            }
        }
    }
    #endregion
}
