using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pop-up menu of the tapped building or map tile: it attaches the info view named by args[0]
/// (the whole args reach its mediator), builds one CityInfoMenuItem per menu info under the view's
/// menu object, and fades in. A new open or close interrupts the one running.
/// </summary>
public class CityInfoMenu : ChromeIconsMenu
{
    /// <summary>
    /// One button of the menu: label key, icon, click action and the optional FTE trigger name,
    /// disabled state, cost and hint.
    /// </summary>
    public class CityInfoMenuItemInfo
    {
        public string name;
        public string icon;
        public Action clickHandler;
        public string triggerName;
        public bool isEnabled;
        public bool showCost;
        public Func<int> getCostHdl;
        public string hint;
        // Owner of the item, so a later SetCost can find it.
        public object menuPara;

        public CityInfoMenuItemInfo(string name, string icon, Action clickHandler, string triggerName = null,
            bool isEnabled = true, Func<int> getCostHdl = null, string hint = null)
        {
            this.name = name;
            this.icon = icon;
            this.clickHandler = clickHandler;
            this.triggerName = triggerName;
            this.isEnabled = isEnabled;
            this.getCostHdl = getCostHdl;
            this.showCost = getCostHdl != null;
            this.hint = hint;
        }
    }

    public GameObject viewRoot;
    public float menuInterval = 10f;

    private GUIView _curView;
    private ICityInfoView _curInfoView;
    private List<CityInfoMenuItem> _items = new List<CityInfoMenuItem>();
    private BaseAnimation _curAnim;
    // Bumped by every open, close and interrupt; a coroutine whose number is stale stops.
    private int _version = 0;

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        if (viewRoot == null)
        {
            viewRoot = gameObject;
        }
        GetComponent<UIPanel>().alpha = 0f;
    }

    public IEnumerator Open(UIAnimTask animTask, params object[] args)
    {
        int version = ++_version;
        _opening = true;
        _closing = false;

        // An open menu first drops its current view.
        if (_curView != null)
        {
            App.EventMgr.Post(EventId.CityInfoViewBeforeRemove, null);
        }
        yield return RemoveCurrentView();
        if (version != _version)
        {
            yield break;
        }

        GUIViewId viewId = (GUIViewId)args[0];
        GUIView loaded = null;
        yield return App.GUIMgr.AddSubviewCoroutine(this, viewRoot, viewId, Vector3.zero, (GUIView v) => { loaded = v; }, args);
        if (version != _version)
        {
            if (loaded != null)
            {
                App.GUIMgr.RmvSubview(this, loaded.viewId);
            }
            yield break;
        }
        if (loaded == null)
        {
            _opening = false;
            yield break;
        }

        _curView = loaded;
        _curInfoView = loaded.GetComponent<ICityInfoView>();
        if (_curInfoView != null)
        {
            yield return _curInfoView.LoadSubBuildingInfoViewCor();
            if (version != _version)
            {
                yield break;
            }
            BuildMenuItems(_curInfoView.GetMenuInfos());
        }

        _curAnim = new UIPanelAlphaAnimation(GetComponent<UIPanel>(), 0f, 1f, openDuration);
        if (animTask != null)
        {
            animTask.anims.Add(_curAnim);
        }
        yield return _curAnim.DoAnimation();
        if (version != _version)
        {
            yield break;
        }

        _opening = false;
        _opened = true;
        OpenAnimComplete();
    }

    public IEnumerator Close(UIAnimTask animTask)
    {
        int version = ++_version;
        _closing = true;
        _opening = false;

        App.EventMgr.Post(EventId.CityInfoViewBeforeRemove, null);

        _curAnim = new UIPanelAlphaAnimation(GetComponent<UIPanel>(), GetComponent<UIPanel>().alpha, 0f, closeDuration);
        if (animTask != null)
        {
            animTask.anims.Add(_curAnim);
        }
        yield return _curAnim.DoAnimation();
        if (version != _version)
        {
            yield break;
        }

        yield return RemoveCurrentView();
        _closing = false;
        _opened = false;
        CloseAnimComplete();
    }

    /// <summary>
    /// Ends an open cut short by a newer request: the half-open view is dropped at once.
    /// </summary>
    public IEnumerator InterruptOpenCo()
    {
        ++_version;
        if (_curView != null)
        {
            App.EventMgr.Post(EventId.CityInfoViewBeforeRemove, null);
        }
        yield return RemoveCurrentView();
        GetComponent<UIPanel>().alpha = 0f;
        _opening = false;
        _opened = false;
    }

    public IEnumerator InterruptCloseCo()
    {
        ++_version;
        yield return RemoveCurrentView();
        GetComponent<UIPanel>().alpha = 0f;
        _closing = false;
        _opened = false;
    }

    /// <summary>
    /// Rebuilds the buttons of the open view from new infos.
    /// </summary>
    public IEnumerator UpdateAllMenuItems(List<CityInfoMenuItemInfo> menuInfos)
    {
        if (_curInfoView != null)
        {
            BuildMenuItems(menuInfos);
        }
        yield break;
    }

    /// <summary>
    /// Shows a cost that arrived later on the items owned by menuPara.
    /// </summary>
    public void SetCost(object menuPara, int cost)
    {
        foreach (var item in _items)
        {
            if (item != null && item.Info != null && item.Info.menuPara == menuPara)
            {
                item.SetCost(cost);
            }
        }
    }

    private void BuildMenuItems(List<CityInfoMenuItemInfo> menuInfos)
    {
        ClearMenuItems();
        if (menuInfos == null)
        {
            return;
        }

        Component template = _curInfoView.GetMenuItemTemplate() as Component;
        GameObject menuGo = _curInfoView.GetMenuGo();
        if (template == null || menuGo == null)
        {
            return;
        }

        float itemHeight = template.GetComponent<GUIAnchor>().Height;
        for (int i = 0; i < menuInfos.Count; i++)
        {
            GameObject go = (GameObject)Instantiate(template.gameObject);
            Utils.AddChildAndReset(menuGo, go);
            go.transform.localPosition = new Vector3(0f, -i * (itemHeight + menuInterval), 0f);
            Utils.SetActive(go, true);
            CityInfoMenuItem item = go.GetComponent<CityInfoMenuItem>();
            item.SetData(menuInfos[i]);
            _items.Add(item);
        }

        _curInfoView.AfterOpening(menuGo.GetComponent<GUIAnchor>(), menuInfos.Count);
    }

    private void ClearMenuItems()
    {
        foreach (var item in _items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        _items.Clear();
    }

    private IEnumerator RemoveCurrentView()
    {
        ClearMenuItems();
        _curInfoView = null;
        if (_curView != null)
        {
            _curView = null;
            yield return App.GUIMgr.RmvAllSubviewsCoroutine(this);
        }
    }
}
