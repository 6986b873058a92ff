/*
 * A chrome icon menu that shows an alliance help button with a pending count and passes button
 * clicks to whatever handler has been assigned. InitMenu builds the slide animations, and the
 * mediator calls SetData to update the button whenever the count changes.
 */
using UnityEngine;
using System;

public class AllianceHelpMenu : ChromeIconsMenu 
{
	public UILabel 		 lblHelp;
	public UILabel		 lblCount;
	public GameObject 	 btnAllianceHelp;

    public Action hdlBtnAllianceClicked;

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        var anchor = GetComponent<GUIAnchor>();
        // Opening slides from the anchor height down to its resting position. Closing slides to
        // the anchor height starting from its resting position.
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), 
            new Vector2(anchor.position.x, anchor.height), new Vector2(anchor.position.x, anchor.position.y), openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), 
            new Vector2(anchor.position.x, anchor.position.y), new Vector2(anchor.position.x, anchor.height), closeDuration);
    }

    public void OnAllianceHelpClick() {
        if (null != hdlBtnAllianceClicked) {
            hdlBtnAllianceClicked();
        }
    }

	/// <summary>
	/// A count of zero or less hides the button and leaves the labels as they were. A count of 3
	/// shows the button with the localized help text and the count text "3".
	/// </summary>
	public void SetData(int allianceHelpCnt)
	{
		if (allianceHelpCnt > 0) {
			btnAllianceHelp.SetActive(true);
			lblHelp.text = DI18n.T("common.help");
			lblCount.text = "" + allianceHelpCnt;
		} else {
			btnAllianceHelp.SetActive(false);
		}
	}

}
