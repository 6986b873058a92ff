/*
 * Shows a single-style notice dialog for either an announcement or a failed realm validation. Both
 * public SetData overloads pick a title key and pass into the private SetData, and the confirm
 * button calls whatever callback the owner assigned.
 */
using UnityEngine;
using proto_structs;

public class AnnouncementDialog : GUIDialog
{
	public UILabel lblBtnConfirm;
	public UILabel lblDialogTitle;
	public GameObject[] objStyleList;
	public UILabel lblStyle1Title;
	public UILabel lblStyle1Content;
	public UILabel lblStyle1End;
	public System.Action hdlBtnConfirmClicked;

	public AnnouncementDialog ()
	{

	}

	/// <summary>
	/// The owner must call this to localize the confirm button, because nothing else sets that
	/// label.
	/// </summary>
	public void Init()
	{
		lblBtnConfirm.text = DI18n.T("button.confirm");
	}

	void SetData(string content, string btnName, string title)
	{
		// Index 0 turns on the first style object and turns off every other entry in objStyleList.
		ShowAndHideOther(0);
		lblStyle1Title.text = DI18n.T("dialog.notice.desc_name") + ":";
		lblStyle1Content.text = "  "+ content;
		// Marks the anchor dirty so the layout is recomputed for the new text.
		lblStyle1Content.GetComponent<GUIAnchor>().SetDirty();
		lblStyle1End.text = DI18n.T("dialog.notice.desc_team");
		lblStyle1End.GetComponent<GUIAnchor>().SetDirty();
		lblDialogTitle.text = title;
	}

	public void SetData(RpRealmValidateFailed failData)
	{
		SetData(failData.content, DI18n.T("button.comfirm"), DI18n.T("dialog.notice.realm_title"));
	}

	public void SetData(Announcement announceData)
	{
		SetData(announceData.content, DI18n.T("button.comfirm"), DI18n.T("dialog.notice.title"));
	}

	private void ShowAndHideOther(int index)
	{
		for (int i = 0; i < objStyleList.Length; i++)
		{
			Utils.SetActive(objStyleList[i], i == index);
		}	
	}

	public void OnBtnConfirmClicked()
	{
		if (hdlBtnConfirmClicked != null)
		{
			hdlBtnConfirmClicked();
		}
	}
}
