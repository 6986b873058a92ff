/*
 * Drives the dialog that breaks owned generals and fragments down into growth points. OnRegister
 * wires the dialog's buttons and grid clicks to handlers, and OnOpen fills the grid from the
 * fragment proxy's decomposable units. Each change to the chosen set (a click, Cancel or
 * auto-select) rebuilds the chosen name sets and asks the proxy to predict the gain, which is
 * cached in mCurGainGrowthPoint and shown. Decompose sends the chosen names to the proxy, going
 * through a confirmation dialog when a pick has quality above 2, and rebuilds the view when the
 * proxy calls back.
 */
using System;
using System.Collections.Generic;

using Callback = System.Action;

public class FragmentDecomposeMediator : Mediator<FragmentDecomposeDialog>
{
    public FragmentDecomposeMediator() { }

    /// <summary>
    /// Last gain predicted by RefreshResultPoint; OnDecompose puts it into the toaster text, so the
    /// toaster shows the selection's value at the moment Decompose was pressed.
    /// </summary>
    int mCurGainGrowthPoint;

    public override void OnRegister()
    {
        base.OnRegister();
        View.autoSelHandler    = OnAutoSelect;
        View.decomposeHandler  = OnDecompose;
        View.cancelHandler     = OnCancel;
        View.unitGrid.InitGridView(OnUnitClick);
    }

    void RefreshResultPoint()
    {
        // Names go into sets, so a name chosen twice counts once in the prediction; each unit's
        // para is read as a fragment state or a General according to isFragment.
        var selectedGnr = new HashSet<string>();
        var selectedFrg = new HashSet<string>();
        foreach (var vo in View.unitGrid.unitsList)
        {
            if (vo.chosen)
            {
                if (vo.isFragment)  selectedFrg.Add((vo.para as GDSKit.general_fragment_state).general_fragment_name);
                else                selectedGnr.Add((vo.para as proto_structs.General).name);
            }
        }
        mCurGainGrowthPoint = App.ProxyMgr.GeneralFragmentProxy.PredictDecompose(selectedGnr, selectedFrg);
        View.SetResultPoint(mCurGainGrowthPoint);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        RefreshView();
    }

    void RefreshView()
    {
        var units = App.ProxyMgr.GeneralFragmentProxy.GetDecomposableUnits();
        // With no units, the grid and result area are hidden, the no-fragments label is shown and
        // every UIButton under buttonGroup is disabled.
        if (units.Count > 0)
        {
            View.unitGrid.SetData(units);

            View.decomposableUnits.SetActive(true);
            View.lblNoFragments.gameObject.SetActive(false);

            View.decomposeResult.SetActive(true);
            RefreshResultPoint();
        }
        else
        {
            View.decomposableUnits.SetActive(false);
            View.lblNoFragments.gameObject.SetActive(true);

            View.decomposeResult.SetActive(false);
            foreach (UIButton btn in View.buttonGroup.GetComponentsInChildren<UIButton>())
            {
                btn.isEnabled = false;
            }
        }
    }

    void OnUnitClick(GeneralFragmentProxy.DecomposableUnitVO unitVO)
    {
        RefreshResultPoint();
    }

    void OnCancel()
    {
        foreach (var vo in View.unitGrid.unitsList)
        {
            vo.chosen = false;
        }
        // Reload the grid so the cleared marks are drawn, then re-predict for the now empty
        // selection.
        View.unitGrid.gridView.ReloadData();
        RefreshResultPoint();
    }

    void OnAutoSelect()
    {
        // Marks each unit whose general (for a fragment, the general it matches) has quality below
        // 3 and leaves other marks as they are; e.g. qualities 1, 2 and 4 choose the first two.
        // This is the complement of OnDecompose's confirmation test, so auto-selection alone never
        // leads to the confirm dialog.
        foreach (var vo in View.unitGrid.unitsList)
        {
            if (vo.isFragment)
            {
                var fragment = vo.para as GDSKit.general_fragment_state;
                var gnr = GDSKit.general_stats.GetInstance(fragment.fragment_matching_general);
                if (gnr.general_quality < 3)
                    vo.chosen = true;
            }
            else
            {
                var gnr = vo.para as proto_structs.General;
                var gds = GDSKit.general_stats.GetInstance(gnr.name);
                if (gds.general_quality < 3)
                    vo.chosen = true;
            }
        }
        View.unitGrid.gridView.ReloadData();
        RefreshResultPoint();
    }

    void OnDecompose()
    {
        var gnrs = new HashSet<string>();
        var frgs = new HashSet<string>();
        // Set when any chosen unit's general has quality above 2; e.g. one fragment of a quality 3
        // general sends the request through the DoubleConfirm dialog, which is handed the
        // Decompose call as its callback.
        var confirmOption = false;
        foreach (var vo in View.unitGrid.unitsList)
        {
            if (vo.chosen)
            {
                if (vo.isFragment)
                {
                    var gd = vo.para as GDSKit.general_fragment_state;
                    frgs.Add(gd.general_fragment_name);
                    if (GDSKit.general_stats.GetInstance(gd.fragment_matching_general).general_quality > 2)
                        confirmOption = true;
                }
                else
                {
                    var gn = vo.para as proto_structs.General;
                    gnrs.Add(gn.name);
                    if (GDSKit.general_stats.GetInstance(gn.name).general_quality > 2)
                        confirmOption = true;
                }
            }
        }

        // Built before the request, so the toaster uses the predicted gain rather than a value
        // from the response.
        var replacements = new Dictionary<string, object>();
        replacements.Add("growth_value", mCurGainGrowthPoint);

        if (confirmOption)
            App.GUIMgr.OpenDialog(
                GUIDialogId.DoubleConfirm,
                new Tupple<string, Callback>(
                    DI18n.T("popup.general.decompose.confirm"),
                    () => App.ProxyMgr.GeneralFragmentProxy.Decompose(gnrs, frgs, () =>
                    {
                        // After the proxy finishes, the grid is rebuilt from fresh decomposable
                        // units, which also re-predicts the gain.
                        RefreshView();
                        App.GUIMgr.ShowTextToaster(DI18n.T("toaster.general.decompose.get", replacements));
                    })
                ));
        else
            App.ProxyMgr.GeneralFragmentProxy.Decompose(gnrs, frgs, () =>
            {
                RefreshView();
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.general.decompose.get", replacements));
            });
    }
}
