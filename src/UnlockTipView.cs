/*
 * Builds one row per unlock tip under the scroll view, spaced ItemHeight apart, then hides the row
 * template and the title label.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockTipView : MonoBehaviour {

    public UILabel lblTitle;
    public UIScrollView scrollView;
    public UnlockTipViewItem ItemTmp;
    public float ItemHeight = 50f;

    public void SetData(List<UnlockTipVO> tips)
    {

        int index = 0;
        foreach (UnlockTipVO ds in tips)
        {
            UnlockTipViewItem tmp = Instantiate(ItemTmp);
            Utils.AddChildAndReset(scrollView.gameObject, tmp.gameObject);
            tmp.transform.localPosition = new Vector3(0, -ItemHeight * index);
            tmp.SetData(ds);
            index++;
        }

        ItemTmp.gameObject.SetActive(false);
        lblTitle.gameObject.SetActive(false);
        
    }

}
