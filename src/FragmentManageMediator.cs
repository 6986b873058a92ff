/*
 * Runs the fragment management view: listing owned fragments, showing the selected fragment's
 * composite state and composing a general from fragments. RefreshData rebuilds the sorted grid
 * from the proxy's FragmentDict on open and on each GeneralFragmentUpdated event, then reselects.
 * A composite request sets isGetGener, and its success callback stores the composed entry, starts
 * the effect and chains ShowDisplay and then a reselect or hide through timed Invoke calls. The
 * compose animation's end posts GeneralComposeAnimDone with the name of the general being
 * composed.
 */
using System;
using System.Collections.Generic;

using Callback = System.Action;

public class FragmentManageMediator : Mediator<FragmentManageView>
{
    /// <summary>
    /// Sorted grid rows; SelectGridItem falls back to the first entry and does nothing while the
    /// list is empty.
    /// </summary>
    List<FragmentGridItem.FragmentVO> _vos;
    string _currentComposingGnrName;
    /// <summary>
    /// Composite being shown after a successful request; StartShow and ShowDisplay return early
    /// while it is null, and ShowDisplay clears it.
    /// </summary>
    FragmentComposite.CompositeVO newCompsiteVO;
    private string selectedFragmentName = string.Empty;
    /// <summary>
    /// True from a composite request until ShowDisplay; while set, SelectGridItem skips
    /// SetDisplayData so the newly composed general stays on screen.
    /// </summary>
    bool isGetGener;

    public FragmentManageMediator() { }

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.GeneralFragmentUpdated, OnFragmentUpdated);
        View.composeAnimatorObserver.onAnimationEnd = OnAnimationEnd;
    }

    public override void OnOpen(object param)
    {
        // Handlers are assigned on every open before data is loaded, because RefreshData calls
        // SelectGridItem, which fills the composite panel.
        View.Init();
        View.fragmentGrid.hdlGridItemClick = SelectGridItem;
        View.fragmentComposite.hdlCompositeClick = RequestComposite;
        View.fragmentComposite.hdlFragmentClick = OnFragmentClick;
        RefreshData();
    }

    private void OnAnimationEnd(string clipName)
    {
        if (clipName == "ComposeAnimation")
        {
            App.EventMgr.Post(EventId.GeneralComposeAnimDone, _currentComposingGnrName);
        }
    }

    public void OnFragmentUpdated(object param)
    {
        RefreshData();
    }

    void RefreshData()
    {
        _vos = ConstructGridVOList();
        View.SetGridData(_vos, isGetGener);
        if (_vos.Count > 0)
        {
            // Keeps the previous selection if that fragment is still listed, e.g. after a count
            // update; otherwise the first row is selected.
            if (_vos.Find((f) => { return f.fragmentGDS.general_fragment_name == selectedFragmentName; }) != null)
            {
                SelectGridItem(selectedFragmentName);
            }
            else
            {
                SelectGridItem(_vos[0].fragmentGDS.general_fragment_name);
            }
        }
    }

    private List<FragmentGridItem.FragmentVO> ConstructGridVOList()
    {
        var result = new List<FragmentGridItem.FragmentVO>();
        foreach (var kvp in App.ProxyMgr.GeneralFragmentProxy.FragmentDict)
        {
            var fragmentName = kvp.Key;
            var fragmentNum = kvp.Value;
            var vo = new FragmentGridItem.FragmentVO();
            vo.fragmentGDS = GDSKit.general_fragment_state.GetInstance(fragmentName);
            vo.fragmentNumber = fragmentNum;
            // Rows come from the proxy's dictionary keys, so each fragment appears once, with its
            // owned count.
            vo.generalGDS = GDSKit.general_stats.GetInstance(vo.fragmentGDS.fragment_matching_general);
            result.Add(vo);
        }
        result.Sort(FragmentVOComparer);
        return result;
    }

    private FragmentComposite.CompositeVO ConstructCompositeVO(string fragmentName)
    {
        var vo = new FragmentComposite.CompositeVO();
        vo.fragmentGDS = GDSKit.general_fragment_state.GetInstance(fragmentName);
        vo.generalGDS = GDSKit.general_stats.GetInstance(vo.fragmentGDS.fragment_matching_general);
        vo.currentNumber = App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumber(fragmentName);
        vo.demandNumber = vo.fragmentGDS.generl_exchange_fragment;
        // E.g. 30 owned against a demand of 50 gives false; with 50 owned, canComposite is still
        // false if the player already has the general.
        vo.enoughFragmentNumber = vo.currentNumber >= vo.demandNumber;
        vo.generalAlreadyExist = App.ProxyMgr.GeneralProxy.GetGeneralByName(vo.fragmentGDS.fragment_matching_general) != null;
        vo.canComposite = vo.enoughFragmentNumber && !vo.generalAlreadyExist;
        return vo;
    }

    /// <summary>
    /// Higher quality comes first, then general_name via string CompareTo; e.g. quality 4 against 2
    /// returns -1, putting the quality 4 entry ahead.
    /// </summary>
    private static int FragmentVOComparer(FragmentGridItem.FragmentVO lhr, FragmentGridItem.FragmentVO rhr)
    {
        int result = 0;
        if (lhr.generalGDS.general_quality != rhr.generalGDS.general_quality)
        {
            result = lhr.generalGDS.general_quality > rhr.generalGDS.general_quality ? -1 : 1;
        }
        else
        {
            var lhrName = lhr.generalGDS.general_name;
            var rhrName = rhr.generalGDS.general_name;
            result = lhrName.CompareTo(rhrName);
        }
        return result;
    }

    private void SelectGridItem(string fragmentName)
    {
        // A null or empty name falls back to the first row; the name is stored as the selection
        // before the lookup, so the next RefreshData tries it again.
        if (_vos.Count <= 0) return;

        if (string.IsNullOrEmpty(fragmentName))
        {
            fragmentName = _vos[0].fragmentGDS.general_fragment_name;
        }

        selectedFragmentName = fragmentName;
        var prev = _vos.Find((obj) => { return obj.fragmentGDS.general_fragment_name == selectedFragmentName; });
        if (prev == null)
        {
            fragmentName = _vos[0].fragmentGDS.general_fragment_name;
            prev = _vos[0];
        }

        if (prev == null) return;
        var compositeVO = ConstructCompositeVO(selectedFragmentName);
        if (!isGetGener)
        {
            View.SetDisplayData(prev.generalGDS, compositeVO);
        }
        View.SetCompositeData(compositeVO);
        View.fragmentGrid.SetSelection(fragmentName);
    }

    private void RequestComposite(FragmentComposite.CompositeVO vo)
    {
        // Set before the request, so a RefreshData triggered by a fragment update meanwhile does
        // not call SetDisplayData.
        isGetGener = true;
        App.ProxyMgr.GeneralFragmentProxy.Composite(vo.fragmentGDS.general_fragment_name,
            0,
            () =>
            {
                // Runs on success: records the composed general for the animation-end event,
                // rebuilds the panel for the selected fragment from the proxy's current count, and
                // starts the show.
                _currentComposingGnrName = vo.fragmentGDS.fragment_matching_general;
                newCompsiteVO = vo;
                var compositeVO = ConstructCompositeVO(selectedFragmentName);
                View.SetCompositeData(compositeVO);
                StartShow();
            }
            );
    }

    private void OnFragmentClick(FragmentComposite.CompositeVO vo)
    {
        var para = new ItemInfoMediator.ItemInfoVM();
        para.name = vo.generalGDS.general_name;
        para.type = DropItemVO.DropType.FRAGMENT;
        App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, para);
    }

    void StartShow()
    {
        if (newCompsiteVO == null) return;
        View.displayRoot.SetActive(true);
        View.PlayCompositeEffect(Utils.getQualityColor(newCompsiteVO.generalGDS.general_quality));
        // The scheduled methods are named by string, so renaming ShowDisplay, HideDisplayRoot or
        // SetSelectDisplay means changing these literals; the delays are 1.5 here and then 3.
        Invoke("ShowDisplay", 1.5f);
    }

    void ShowDisplay()
    {
        if (newCompsiteVO == null) return;
        var compositeVO = ConstructCompositeVO(selectedFragmentName);
        View.SetDisplayData(newCompsiteVO.generalGDS, compositeVO);
        var para = new Dictionary<string, object>();
        para.Add("general_name", DI18n.T("general." + newCompsiteVO.fragmentGDS.fragment_matching_general + ".name"));
        App.GUIMgr.ShowTextToaster(DI18n.T("toaster.general.composite.get", para), 3);
        newCompsiteVO = null;
        isGetGener = false;
        // When no fragments remain and the display is up, the panels are hidden after the delay;
        // otherwise the selection is redrawn, now including the display panel, since isGetGener
        // was cleared.
        if (_vos.Count <= 0 && View.displayRoot.activeSelf)
            Invoke("HideDisplayRoot", 3);
        else
        {
            Invoke("SetSelectDisplay", 3);
        }
    }

    void HideDisplayRoot()
    {
        Utils.SetActive(View.displayRoot, false);
        Utils.SetActive(View.fragmentComposite.gameObject, false);
    }

    void SetSelectDisplay()
    {
        SelectGridItem(selectedFragmentName);
    }
}
