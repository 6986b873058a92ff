/*
 * Builds and drives the alliance window. It decides which function menus the player may see, loads
 * each menu's sub-view together with its show/hide mediator, and switches the visible sub-view
 * when a menu is picked. OnOpen clears the proxy caches, requests fresh alliance data and calls
 * showFuncView. That method counts the sub-views still missing, loads them as coroutines and
 * builds the menu only after the last one reports back. Later events refresh the badge counts or,
 * when the player's alliance title changes, rebuild the menus, and leaving the alliance passes
 * through two chained confirmation dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceMediator : Mediator<AllianceView>
{
    /// <summary>
    /// Compared in onChangeShowView, so reselecting the view already shown does nothing; it starts
    /// at the enum's default value.
    /// </summary>
    private GUIViewId mCurShowViewId;                            // 当前显示的视图
    /// <summary>
    /// Filled as sub-views finish loading; each arrival lowers mNeedLoadedViewCount, and the menu
    /// is built when it reaches zero.
    /// </summary>
    private Dictionary<GUIViewId, IShowHideMediator> mMediatorDic = new Dictionary<GUIViewId, IShowHideMediator>(); // 已打开的View对应的mediator
    /// <summary>
    /// Maps each menu to the sub-view it shows; Join and Quite map to None because they trigger
    /// actions instead of views. Every id used with the indexer in showFuncView and
    /// onSelectShowView must be present, or the lookup throws.
    /// </summary>
    private Dictionary<AllianceFuncMenuId, GUIViewId> mMenuViewMap = new Dictionary<AllianceFuncMenuId, GUIViewId>();
    /// <summary>
    /// Title snapshot taken by showFuncView; onPlayerInfoUpdate rebuilds the menus only when the
    /// live title differs from it.
    /// </summary>
    private proto_structs.AllianceTitle mCurTitle;               // 进入时的公会职务缓存
    /// <summary>
    /// Membership snapshot from showFuncView; if it no longer matches in onPlayerInfoUpdate, cached
    /// alliance data is cleared and requested again.
    /// </summary>
    private bool mCurHasAlliance;                                // 进入时是否拥有联盟
    /// <summary>
    /// Reset and recounted on every showFuncView call.
    /// </summary>
    private int mNeedLoadedViewCount;                            // 需要预加载的View数量
    /// <summary>
    /// Set by the first quit dialog's confirm action and read by afterConfirmOnce to decide whether
    /// the second dialog appears.
    /// </summary>
    private bool mDisbandFirstResult;                            // 第一次问确认结果

    public AllianceMediator()
    {

    }

    public override void OnRegister()
    {
        base.OnRegister();

        // Menu clicks in the view are routed to onSelectShowView.
        View.hdlChangeMenu = onSelectShowView;
        AddListener(EventId.AllianceRaidCount, onUpdateRaidCount);
        AddListener(EventId.AllianceInfoReceived, OnAllianceInfoUpdate);
        AddListener(EventId.PlayerUpdate, onPlayerInfoUpdate);
        
        mMenuViewMap.Add(AllianceFuncMenuId.Join, GUIViewId.None);
        mMenuViewMap.Add(AllianceFuncMenuId.Recommend, GUIViewId.AllianceRecommendView);
        mMenuViewMap.Add(AllianceFuncMenuId.Board, GUIViewId.AllianceBoardView);
        mMenuViewMap.Add(AllianceFuncMenuId.Search, GUIViewId.AllianceSearchView);
        mMenuViewMap.Add(AllianceFuncMenuId.Create, GUIViewId.AllianceCreateView);
        mMenuViewMap.Add(AllianceFuncMenuId.Info, GUIViewId.AllianceInfoView);
        mMenuViewMap.Add(AllianceFuncMenuId.Management, GUIViewId.AllianceManagementView);
        mMenuViewMap.Add(AllianceFuncMenuId.Members, GUIViewId.AllianceMembersView);
        mMenuViewMap.Add(AllianceFuncMenuId.BattleReport, GUIViewId.AllianceBattleReportView);
        mMenuViewMap.Add(AllianceFuncMenuId.Contribute, GUIViewId.AllianceContributionView);
        mMenuViewMap.Add(AllianceFuncMenuId.Quite, GUIViewId.None);

        // Both toggles share one handler, which checks which of them is on.
        EventDelegate.Add(View.tglJoin.onChange, OnToggleChange);
        EventDelegate.Add(View.tglCreate.onChange, OnToggleChange);
        View.InitToggleLabel();

        // Both toggles start hidden; setFuncMenu later only sets their values.
        View.tglJoin.gameObject.SetActive(false);
        View.tglCreate.gameObject.SetActive(false);
    }

    public override void OnRemove()
    {
        // Loaded sub-view mediators are removed along with this one, before the base cleanup runs.
        foreach (var pair in mMediatorDic)
        {
            pair.Value.OnRemove();
        }

        base.OnRemove();
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // param is expected to be an object array; element 3, when present, picks the starting
        // menu. For example, a four-element array ending in AllianceFuncMenuId.Members opens
        // Members if the player's menu set contains it; otherwise showFuncView falls back to the
        // default.
        object[] paramArr = param as object[];
        var selectSubViewIndex = AllianceFuncMenuId.Info;  // 默认打开信息
        // Cached alliance data is cleared and new requests are sent before the menus are built.
        ClearDataAndRequest();
        if (paramArr.Length > 3)
        {
            selectSubViewIndex = (AllianceFuncMenuId)paramArr[3];
        }
        showFuncView(selectSubViewIndex);
    }

    private void ClearDataAndRequest()
    {
        // 清除公会相关缓存数据，确保请求到服务器数据重新加载
        App.ProxyMgr.AllianceProxy.ClearCacheData();
        App.ProxyMgr.AllianceProxy.GetAllianceInfo();
        App.ProxyMgr.AllianceProxy.GetRaidList();
    }

    public void OnToggleChange()
    {
        // Only the toggle that is currently on acts: the join side shows the menu list and the
        // create side hides it.
        if (View.tglJoin.value)
        {
            View.onFuncMenuSelect(AllianceFuncMenuId.Join);
            View.menuListView.gameObject.SetActive(true);
        }
        else if (View.tglCreate.value)
        {
            View.onFuncMenuSelect(AllianceFuncMenuId.Create);
            View.menuListView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Works out the allowed menus, picks the selection, then builds the menu at once or after
    /// every missing sub-view has loaded. Views already in mMediatorDic from earlier calls are
    /// reused, not loaded again.
    /// </summary>
    private void showFuncView(AllianceFuncMenuId selectMenuId)
    {
        AllianceFuncMenuId defaultMenu = AllianceFuncMenuId.None;
        HashSet<AllianceFuncMenuId> menuIdSet = new HashSet<AllianceFuncMenuId>();
        mCurTitle = App.ProxyMgr.PlayerProxy.player.allianceTitle;
        mCurHasAlliance = App.ProxyMgr.AllianceProxy.HasAlliance();
        // With an alliance, Info, Members, BattleReport and Contribute are always offered.
        // Management needs any one of four purviews, and Quite is offered to everyone except the
        // leader.
        if (mCurHasAlliance)      // 并且有联盟
        {
            menuIdSet.Add(AllianceFuncMenuId.Info);

            // 首领、元老、副首领、百夫长
            if (App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.dismiss_alliance) ||
                App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.join_set) ||
                App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.require_level_set) ||
                App.ProxyMgr.AllianceProxy.isPlayerHasPurView(AlliancePurview.deal_application))
            {
                menuIdSet.Add(AllianceFuncMenuId.Management);
            }
            
            menuIdSet.Add(AllianceFuncMenuId.Members);
            menuIdSet.Add(AllianceFuncMenuId.BattleReport);
            menuIdSet.Add(AllianceFuncMenuId.Contribute);
            if (App.ProxyMgr.PlayerProxy.player.allianceTitle != proto_structs.AllianceTitle.ALLIANCE_TITLE_LEADER)
            {
            	menuIdSet.Add(AllianceFuncMenuId.Quite);
            }
            defaultMenu = AllianceFuncMenuId.Info;
        }
        else                                // 没有联盟
        {
            // Without an alliance, the four join-side menus are offered, with Recommend as the
            // default.
            menuIdSet.Add(AllianceFuncMenuId.Recommend);
            menuIdSet.Add(AllianceFuncMenuId.Board);
            menuIdSet.Add(AllianceFuncMenuId.Search);
            menuIdSet.Add(AllianceFuncMenuId.Create);
            defaultMenu = AllianceFuncMenuId.Recommend;
        }

        // An unavailable selection falls back to the default; for example, a player without an
        // alliance opened with Info gets Recommend. AllianceFuncMenuId.None, passed by
        // onPlayerInfoUpdate, always falls back.
        if (!menuIdSet.Contains(selectMenuId))
        {
            selectMenuId = defaultMenu;
        }

        View.UpdateToggleAndMenuItem(selectMenuId);

        // 统计需要额外加载的View
        mNeedLoadedViewCount = 0;
        // Counts the menus whose view is real and not yet in mMediatorDic. For example, a first
        // open as an ordinary member gives Info, Members, BattleReport and Contribute, so 4; Quite
        // is not counted because it maps to None.
        foreach (var menuId in menuIdSet)
        {
            if (mMenuViewMap[menuId] != GUIViewId.None && !mMediatorDic.ContainsKey(mMenuViewMap[menuId]))
            {
                ++mNeedLoadedViewCount;
            }
        }

        // Each loaded sub-view registers its IShowHideMediator under its view id and starts hidden
        // until onChangeShowView shows it. The closure keeps this call's menuIdSet and the final
        // selectMenuId.
        Action<GUIView> onLoadedFinish = (funcView) =>
        {
            mMediatorDic.Add(funcView.viewId, funcView.GetComponent<IShowHideMediator>());
            Utils.SetActive(funcView.gameObject, false);
            // Counts down the views still to load, so the menu is built once, after the last
            // new view arrives.
            if (--mNeedLoadedViewCount == 0)
            {
                setFuncMenu(menuIdSet, selectMenuId);
            }
        };

        // When nothing needs loading, the menu is built synchronously.
        if (mNeedLoadedViewCount == 0)
        {
            setFuncMenu(menuIdSet, selectMenuId);
        }
        else
        {
            // Uses the same filter as the counting loop, so the number of loads started equals
            // mNeedLoadedViewCount.
            foreach (var menuId in menuIdSet)
            {
                if (mMenuViewMap[menuId] == GUIViewId.None || mMediatorDic.ContainsKey(mMenuViewMap[menuId]))
                {
                    continue;
                }

                App.TaskMgr.Exec(addFuncView(mMenuViewMap[menuId], onLoadedFinish));
            }
        }
        
    }

    /// <summary>
    /// Coroutine that adds one sub-view under View.subViewParentObj through the GUI manager,
    /// passing onLoadedFinish along.
    /// </summary>
    private IEnumerator addFuncView(GUIViewId viewId, Action<GUIView> onLoadedFinish)
    {
        var localPos = Vector3.zero;
        // The create and banner views get a fixed horizontal offset; all others sit at the
        // parent's origin.
        if (viewId == GUIViewId.AllianceCreateView || viewId == GUIViewId.AllianceBannerView)
        {
            localPos.x = -379f;
        }
        yield return App.GUIMgr.AddSubviewCoroutine(View, View.subViewParentObj, viewId, localPos, onLoadedFinish);
    }

    /// <summary>
    /// Turns on the toggle that matches the selected menu's group (alliance menus set neither),
    /// then loads the menu list with unread counts and marks the selection.
    /// </summary>
    private void setFuncMenu(HashSet<AllianceFuncMenuId> menuIdSet, AllianceFuncMenuId selectMenuId)
    {
        if (selectMenuId == AllianceFuncMenuId.Create)
        {
            View.tglCreate.value = true;
        }
        else if (selectMenuId == AllianceFuncMenuId.Join || selectMenuId == AllianceFuncMenuId.Recommend || selectMenuId == AllianceFuncMenuId.Search || selectMenuId == AllianceFuncMenuId.Board)
        {
            View.tglJoin.value = true;
        }

        View.LoadFuncMenu(menuIdSet, GetUnReadCount());
        View.SetShowMenu(selectMenuId);
    }

    /// <summary>
    /// Returns null for views never loaded and for None; callers skip null.
    /// </summary>
    private IShowHideMediator getMediator(GUIViewId viewId)
    {
        if (mMediatorDic.ContainsKey(viewId))
        {
            return mMediatorDic[viewId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The BattleReport badge always comes from raidCount; the Management badge appears only once
    /// allianceInfo has arrived.
    /// </summary>
    private Dictionary<AllianceFuncMenuId, uint> GetUnReadCount()
    {
        var unReadCountDic = new Dictionary<AllianceFuncMenuId, uint>();

        unReadCountDic.Add(AllianceFuncMenuId.BattleReport, App.ProxyMgr.AllianceProxy.raidCount);
        if (App.ProxyMgr.AllianceProxy.allianceInfo != null)
        {   
            unReadCountDic.Add(AllianceFuncMenuId.Management, App.ProxyMgr.AllianceProxy.allianceInfo.applicationCount);
        }

        return unReadCountDic;
    }

    /// <summary>
    /// Rebuilds the menus using param as the requested menu id; the cast throws if param is not
    /// that enum.
    /// </summary>
    private void onRefreshReceived(object param)
    {
        AllianceFuncMenuId menuId = (AllianceFuncMenuId)param;
        showFuncView(menuId);
    }

    /// <summary>
    /// Each of these event handlers refreshes one badge from the current proxy value.
    /// </summary>
    private void onUpdateRaidCount(object param)
    {
        View.updateFuncMenu(AllianceFuncMenuId.BattleReport, App.ProxyMgr.AllianceProxy.raidCount);
    }

    private void OnAllianceInfoUpdate(object param)
    {
        View.updateFuncMenu(AllianceFuncMenuId.Management, App.ProxyMgr.AllianceProxy.allianceInfo.applicationCount);
    }

    private void onPlayerInfoUpdate(object param)
    {
        // Only a title change triggers a rebuild; other player updates are ignored.
        if (mCurTitle == App.ProxyMgr.PlayerProxy.player.allianceTitle)
        {
            return;
        }

        if (mCurHasAlliance != App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            ClearDataAndRequest();
        }

        // None is never in the menu set, so the rebuild selects the default menu.
        showFuncView(AllianceFuncMenuId.None);
    }

    private void onSelectShowView(AllianceFuncMenuId menuId)
    {
        // Menus that have a sub-view just switch view; the ones mapped to None perform the actions
        // below.
        if (mMenuViewMap[menuId] != GUIViewId.None)
        {
            onChangeShowView(mMenuViewMap[menuId]);
            return;
        }

        switch (menuId)
        {
            case AllianceFuncMenuId.Quite:
            onBtnQuitClicked();
            break;

            case AllianceFuncMenuId.Join:
            // Join has no view of its own and redirects to Recommend.
            View.SetShowMenu(AllianceFuncMenuId.Recommend);
            break;
        }
    }

    /// <summary>
    /// Hides the current sub-view, then shows the new one. mCurShowViewId is updated even when the
    /// new view's mediator has not loaded yet.
    /// </summary>
    private void onChangeShowView(GUIViewId viewId)
    {
        if (mCurShowViewId == viewId)
        {
            return;
        }

        var mediator = getMediator(mCurShowViewId);
        if (mediator != null)
        {
            mediator.Hide();
        }

        mCurShowViewId = viewId;
        var preMediator = getMediator(mCurShowViewId);
        if (preMediator != null)
        {
            preMediator.Show();
        }
    }

    private void onBtnQuitClicked()
    {
        // Reset so that a confirmation from an earlier attempt cannot carry into this one.
        mDisbandFirstResult = false;
        // The message key depends on IsAbsolvedFromSanction.
        var disbandStr = App.ProxyMgr.PlayerProxy.IsAbsolvedFromSanction() ? DI18n.T("popup.confirm_to_leave_alliance_3") : DI18n.T("popup.confirm_to_leave_alliance_1");
        // First confirmation: its confirm action only sets the flag, and the afterConfirmOnce()
        // iterator is handed to the dialog call.
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(disbandStr, () =>
        {
            mDisbandFirstResult = true;
        }), null, afterConfirmOnce(), GUIMgr.GUIDialogWaitOption.Inherited);
    }

    /// <summary>
    /// An iterator body does not run until it is enumerated, so the flag is read when the GUI
    /// manager runs it, not when onBtnQuitClicked creates it. If the first dialog was not
    /// confirmed, it stops here.
    /// </summary>
    private IEnumerator afterConfirmOnce()
    {
        if (!mDisbandFirstResult)
        {
            yield break;
        }
        
        var disbandStr = App.ProxyMgr.PlayerProxy.IsAbsolvedFromSanction() ? DI18n.T("popup.confirm_to_leave_alliance_4") : DI18n.T("popup.confirm_to_leave_alliance_2");
        // The second confirmation is the one that calls QuiteAlliance.
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(disbandStr, () =>
        {
            App.ProxyMgr.AllianceProxy.QuiteAlliance();
        }), null, null, GUIMgr.GUIDialogWaitOption.WaitForEndOfQueue);
        yield break;
    }

}
