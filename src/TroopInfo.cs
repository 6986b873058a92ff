/*
 * Shows a troop count as "current/max" in two colors and, when given a general's name, a small
 * clickable general portrait that reports this slot's teamPos.
 */
using UnityEngine;
using System;

public class TroopInfo : MonoBehaviour {
	public GameObject generalParent;
	public Color curCountCol;
	public Color maxCountCol;
	public UILabel label;
	public GameObject generalItemTemplate;

    public Action<int> hdlGeneralClicked = null;
    public int teamPos = -1;

	private GeneralItem mGeneralItem;

	public void setData(string generalName, UInt64 curTroopCount, UInt64 maxTroopCount) {
		// The label is hidden when the maximum is 0, but its text is still updated.
		Utils.SetActive(label.gameObject, maxTroopCount != 0);

        label.text = Utils.ToHtmlColor(curCountCol) + curTroopCount.ToString() + Utils.ToHtmlColor(maxCountCol) + "/" + maxTroopCount.ToString();

        // A null name leaves any portrait from an earlier call unchanged.
        if (generalName == null)
        {
            return;
        }

		// The portrait is created once, scaled to 0.68, and given its click handler once. teamPos
		// is read at click time, so later changes to it take effect.
		if (mGeneralItem == null) {
			var tpl = Instantiate(generalItemTemplate) as GameObject;
			Utils.AddChildAndReset(generalParent, tpl);
			tpl.transform.localScale = new Vector3(0.68f, 0.68f, 1f);
			mGeneralItem = tpl.GetComponent<GeneralItem>() as GeneralItem;

            UIEventListener.Get(tpl).onClick = (go) =>
            {
                if (hdlGeneralClicked != null)
                {
                    hdlGeneralClicked(teamPos);
                }
            };
        } 

		// The general is looked up by name on every call.
		var general = App.ProxyMgr.GeneralProxy.GetGeneralByName(generalName);

        mGeneralItem.SetData(general, true);
		mGeneralItem.generalStyle = GeneralItem.GeneralStyle.LevelScale;
		mGeneralItem.SetShowStars(false);

	}//~func
}
