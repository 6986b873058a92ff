/*
 * Runs the two-tab daily dialog: one tab for daily activity and one for daily kingdom quests, each
 * backed by its own sub view. InitAllSubView wires the hint flags, initializes both views, picks
 * the starting tab from the type string and sets up the lock button. After that, OnToggleChange
 * shows only the selected view, and UpdateSubView and HeartBeatUpdate pass refreshes on only to
 * the visible tab.
 */
using System.Collections.Generic;
using EventKit;
using UnityEngine;
using proto_structs;
using GDSKit;

public class DailyActivityDialog : GUIDialog 
{
	public UIToggle tglactive;
	public UILabel	lblactive;
	public UISprite	sprIconActive;
	public UpgradeHintFlag activeUpgradHint;

	public UIToggle	tglquest;
	public UILabel	lblquest;
	public UISprite	sprIconQuest;
	public UpgradeHintFlag questUpgradHint;

	public UIButton btnLock;

	public DailyActiveView	activeView;
	public DailyQuestView	questView;
		
	public void InitAllSubView(string type)
	{
		activeUpgradHint.hdlActive = () =>{
			return App.ProxyMgr.DailyActivityProxy.CanClaimReward();
		};

		questUpgradHint.hdlActive = () =>{
			return App.ProxyMgr.DailyKingdomQuestProxy.IsKingdomQuestHaveCanClaimed();
		};

		// The hint handlers are called once here, right after they are assigned.
		activeUpgradHint.hdlActive();
		questUpgradHint.hdlActive();

		activeView.hdlCloseDialog = CloseDialog; 
		activeView.InitView();
		questView.InitView();

		lblactive.text = DI18n.T("button.activity");
		lblquest.text = DI18n.T("button.daily_quest");

		// Only "kingdom" opens on the quest tab; "active", null or any other value opens the
		// activity tab.
		if(type == "active")
		{
			tglactive.value = true;
			tglquest.value = false;
		}
		else if(type == "kingdom")
		{
			tglactive.value = false;
			tglquest.value = true;
		}
		else
		{
			tglactive.value = true;
			tglquest.value = false;
		}

		// The lock button covers the quest tab while kingdom quests are still locked. Clicking it
		// shows the player level needed from the daily_quest unlock row.
		btnLock.gameObject.SetActive(!App.ProxyMgr.DailyKingdomQuestProxy.IsKingdomQuestUnlock());
		UIEventListener.Get(btnLock.gameObject).onClick = go => 
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			var gds = function_unlock.GetInstance("daily_quest");
			param.Add("player_level", gds.player_level);
			App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, DI18n.T("popup.daily_quest_unlock_tips", param));
		};

		OnToggleChange();
	}

	public void RegisterEvent()
	{
		activeView.RegisterEvent();
		questView.RegisterEvent();
	}

	public void OnToggleChange()
	{
		// Both views are hidden and both icons tinted first, so exactly one tab ends up visible
		// and white.
		activeView.gameObject.SetActive(false);
		questView.gameObject.SetActive(false);

		sprIconActive.color = new Color(199.0f / 255f,149.0f / 255f,94.0f / 255f);
		sprIconQuest.color = new Color(199.0f / 255f,149.0f / 255f,94.0f / 255f);

		if(tglactive.value)
		{
			sprIconActive.color = Color.white;
			activeView.gameObject.SetActive(true);
			activeView.InitView();
		}
		else if(tglquest.value)
		{
			sprIconQuest.color = Color.white;
			questView.gameObject.SetActive(true);
			questView.InitView();
			// The prepared kingdom quest tutorial is started only when the quest tab becomes the
			// visible one.
			FTETriggerCondition.StartPreparedFTE(TriggerFTE.KingdomQuest);
		}
	}

	public void UpdateSubView()
	{
		if(tglactive.value)
		{
			activeView.UpdateView();
		}
		else if(tglquest.value)
		{
			questView.UpdateView();
		}
	}

	public void HeartBeatUpdate()
	{
		if(tglquest.value)
		{
			// Heartbeats reach only the quest view, and only while its tab is selected.
			questView.HeartBeatUpdate();
		}
	}

	private void CloseDialog()
	{
		CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
	}
	
}
