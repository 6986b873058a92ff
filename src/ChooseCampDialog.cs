/*
 * Camp selection dialog whose own code only localizes the title when Start runs.
 */
using UnityEngine;

public class ChooseCampDialog : GUIDialog
{
	public GUIAnchor centerAnchor;
	public GameObject campItemTemplate;
	public UILabel lblTitle;
	public RandomChooseCampView randomChooseCampView;

	void Start()
	{
		InitString();
	}

	void InitString()
	{
		lblTitle.text = DI18n.T("dialog.campselect.title");
	}
}
