using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hero or fragment stack that can be broken down; a click toggles its choice.
/// </summary>
public class DecomposableUnitItem : MonoBehaviour
{
    public UISprite sprIcon;
    public UILabel lblCount;
    public GameObject chosenMark;

    public Action<GeneralFragmentProxy.DecomposableUnitVO> hdlClick;

    private GeneralFragmentProxy.DecomposableUnitVO mVO;

    public void SetData(GeneralFragmentProxy.DecomposableUnitVO vo)
    {
        mVO = vo;
        sprIcon.spriteName = vo.ico;
        // Heroes have no count; a fragment stack shows how many are held.
        Utils.SetActive(lblCount.gameObject, vo.isFragment);
        lblCount.text = "x" + vo.count;
        Utils.SetActive(chosenMark, vo.chosen);
    }

    void OnClick()
    {
        if (mVO == null)
            return;
        mVO.chosen = !mVO.chosen;
        Utils.SetActive(chosenMark, mVO.chosen);
        if (hdlClick != null)
            hdlClick(mVO);
    }
}

/// <summary>
/// Pooled grid of the decomposable heroes and fragments.
/// </summary>
public class DecomposableUnitGrid : MonoBehaviour
{
    public GridView gridView;
    public GameObject itemTemplate;

    [HideInInspector]
    public List<GeneralFragmentProxy.DecomposableUnitVO> unitsList = new List<GeneralFragmentProxy.DecomposableUnitVO>();

    private Queue<GameObject> _pool = new Queue<GameObject>();

    public void InitGridView(Action<GeneralFragmentProxy.DecomposableUnitVO> onUnitClick)
    {
        gridView.getItemCountHandler = () => unitsList.Count;
        gridView.getItemHandler = (row, col) =>
        {
            GameObject item = _pool.Count > 0 ? _pool.Dequeue() : (GameObject)Instantiate(itemTemplate);
            item.GetComponent<DecomposableUnitItem>().hdlClick = onUnitClick;
            item.SetActive(true);
            return item;
        };
        gridView.updateItemDataHandler = (item, row, col) =>
        {
            item.GetComponent<DecomposableUnitItem>().SetData(unitsList[gridView.RowColToIndex(row, col)]);
        };
        gridView.returnItemHandler = (item, row, col) =>
        {
            item.SetActive(false);
            _pool.Enqueue(item);
        };
    }

    public void SetData(List<GeneralFragmentProxy.DecomposableUnitVO> units)
    {
        unitsList = units;
        gridView.ReloadData();
    }
}

/// <summary>
/// Dialog for breaking heroes and fragments down into growth points: the unit grid, the predicted
/// points and the auto-select, decompose and cancel buttons.
/// </summary>
public class FragmentDecomposeDialog : GUIDialog
{
    public DecomposableUnitGrid unitGrid;
    public GameObject decomposableUnits;
    public UILabel lblNoFragments;
    public GameObject decomposeResult;
    public UILabel lblResultPoint;
    public GameObject buttonGroup;

    public Action autoSelHandler;
    public Action decomposeHandler;
    public Action cancelHandler;

    public void SetResultPoint(int growthPoint)
    {
        lblResultPoint.text = growthPoint.ToString();
    }

    public void OnAutoSelectClicked()
    {
        if (autoSelHandler != null)
            autoSelHandler();
    }

    public void OnDecomposeClicked()
    {
        if (decomposeHandler != null)
            decomposeHandler();
    }

    public void OnCancelClicked()
    {
        if (cancelHandler != null)
            cancelHandler();
    }
}
