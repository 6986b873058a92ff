/*
 * Confirmation dialog for joining one camp. SetData attaches an NPC spine under that camp's own
 * child transform and fills the name, the description and the embedded CampItem. The loaded spine
 * is released when the dialog is destroyed.
 */
using UnityEngine;
using proto_structs;

public class CampConfirmDialog : GUIDialog
{
	public CampItem campItem;
	public UILabel lblTitle;
	public UILabel lblCampName;
	public UILabel lblCampDesc;
	public UILabel lblBtnConfirm;
	public Transform trNPCSpineRoot;
	public System.Action confirmHandler;
	public System.Action returnHandler;

	private string mSpineName = string.Empty;

	public CampConfirmDialog()
	{
	}

	void Start()
	{
		InitString();
	}

	void InitString()
	{
		lblTitle.text = DI18n.T("dialog.campselect.title");
		lblBtnConfirm.text = DI18n.T("button.joincamp");
	}

	public void SetData(CampStatus campStat)
	{
		string npcSpineName = "npc_fte_0_" + (int)campStat.campType;
		// For campType 2, this loads "npc_fte_0_2" under the child "trCamp_2".
		Utils.AttachSpine(this, trNPCSpineRoot.FindChild("trCamp_" + (int)campStat.campType), npcSpineName, (GameObject obj) =>
		{
			if (obj != null)
			{
				// The name is recorded only when the load succeeds, so UnLoadPrefab releases only
				// what was actually loaded.
				mSpineName = npcSpineName;
			}
		}, true);
		lblCampName.text = DI18n.T("common.camp" + (int)campStat.campType);
		lblCampDesc.text = DI18n.T("dialog.campselect.campdesc" + (int)campStat.campType);
		campItem.SetData(campStat, true);
	}

	void UnLoadPrefab()
	{
		if (string.IsNullOrEmpty(mSpineName))
		{
			return;
		}
		App.ResMgr.Unload(mSpineName, typeof(GameObject));
		mSpineName = string.Empty;
	}

	void OnDestroy()
	{
		UnLoadPrefab();
	}

	/// <summary>
	/// Both handlers are called without a null check, so the owner must assign them before either
	/// button is used.
	/// </summary>
	public void OnConfirm()
	{
		confirmHandler();
	}

	public void OnReturn()
	{
		returnHandler();
	}
}
