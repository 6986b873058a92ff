/*
 * Intro video overlay: ShowTips reveals a localized skip hint, and a click runs the action
 * registered through SetOnClickFunc, if there is one.
 */
using System;
using UnityEngine;

public class IntroVideoDialog : GUIDialog
{
	public GameObject VideoMgr;
	public GameObject TipsLabel;

	private Action mFunc;

	public IntroVideoDialog ()
	{

	}

	void Start()
	{
	}

	public void ShowTips()
	{
		TipsLabel.GetComponent<UILabel>().text = DI18n.T("cg.skip_intro");
		TipsLabel.gameObject.SetActive (true);
	}

	public void SetOnClickFunc(Action func)
	{
		mFunc = func;
	}

	public void OnClick()
	{
		if (mFunc != null)
		{
			mFunc();
		}
	}
}
