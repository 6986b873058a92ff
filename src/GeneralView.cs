/*
 * Top-level general screen with a generals tab and a fragments tab. Init sets the localized texts,
 * starts loading the two sub-views in a coroutine, shows the decompose button only from a set
 * player level and wires the upgrade hint checks. generalManageView and FragmentManageView are
 * filled by the sub-view callbacks, so they stay null until the coroutine reaches them. The view
 * joins the event menu with an empty menu and no footer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneralView : GUIView,IEventMenuView
{
	public GameObject swapButtons;
	public UILabel lblToggleGeneral;
	public UILabel lblToggleGeneral2;
	public UILabel lblTogglePiece;
	public UILabel lblTogglePiece2;
	public UILabel lblDecompose;
	public GameObject generalManageViewContainer;
	public GameObject FragmentManageViewContainer;
	public UIToggle tglGenerals;
	public UpgradeHintFlag generalHint;
	public UIToggle tglFragments;
	public UpgradeHintFlag fragmentHint;
	public UIButton btnDecompose;

    public GeneralManageView generalManageView;
    public FragmentManageView FragmentManageView;

	public Action onToggleChangedHandler;

	public void Init()
	{
		InitString ();
		InitSubViews ();

		uint playerLevel = App.ProxyMgr.PlayerProxy.player.level;
		long playerLimitLevel = App.GDSMgr.Getfunction_unlock("general_enhance").player_level;
		// E.g. an unlock level of 10 shows the button to a level 10 player and hides it at level
		// 9.
		btnDecompose.gameObject.SetActive( playerLevel>= playerLimitLevel );

		// Each hint flag calls its function to decide whether its tab shows an upgrade mark.
		generalHint.hdlActive = UpgradeHintFunc.HasUpgradableGeneral;
		fragmentHint.hdlActive = UpgradeHintFunc.HasComposableGeneralFragments;
	}

	public void InitString()
	{
		lblToggleGeneral.text = DI18n.T("button.generals");
		lblToggleGeneral2.text = DI18n.T("button.generals");
		lblTogglePiece.text = DI18n.T("button.pieces");
		lblTogglePiece2.text = DI18n.T("button.pieces");
		lblDecompose.text = DI18n.T("button.disenchant");
	}

	public void OnDecomposeClick()
	{
		App.GUIMgr.OpenDialog(GUIDialogId.FragmentDecompose);
		
	}

	public void InitSubViews()
	{
		App.TaskMgr.Exec ( InitSubViewsCo() );
	}

	IEnumerator InitSubViewsCo()
	{
		// The sub-views load one after the other; the fragments view is added only after the
		// generals view's coroutine finishes.
		yield return App.GUIMgr.AddSubviewCoroutine(this, this.generalManageViewContainer, GUIViewId.GeneralManageView, Vector3.zero, delegate (GUIView child) {
			this.generalManageView = child.GetComponent<GeneralManageView>();
		});

		yield return App.GUIMgr.AddSubviewCoroutine(this, this.FragmentManageViewContainer, GUIViewId.FragmentManageView, Vector3.zero, delegate (GUIView child) {
			this.FragmentManageView = child.GetComponent<FragmentManageView>();
		});
	}

	/// <summary>
	/// Forwards tab changes to the owner when it has set onToggleChangedHandler.
	/// </summary>
	public void OnToggleChanged()
	{
		if (onToggleChangedHandler != null)
		{
			onToggleChangedHandler();
		}
	}

	#region IEventMenuView implementation

	public List<EventMenuClick.EventMenuItemInfo> GetMenuInfos ()
	{
		// The view offers no event menu entries.
		return new List<EventMenuClick.EventMenuItemInfo> ();
	}
	public void SetFooterHandler (Action<EventMenuFooter.FooterInfo> setFooterHdl)
	{
	}

	public void AfterAttach ()
    {

    }

	public bool HasFooter ()
	{
		return false;
	}

	#endregion
}
