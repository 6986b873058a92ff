/*
 * One row in the realm list. SetData fills the name, status colour, new and last-login flags and
 * player count. Choose toggles the highlight by comparing ids, and a click passes the stored realm
 * to clickHandler.
 */
using UnityEngine;
using System;
using proto_structs;

public class RealmItem : MonoBehaviour
{
	public Color[] statColors;
	public GameObject newFlag;
	public UISprite sprStat;
	public UILabel lblRealmName;
	public GameObject lastLoginFlag;
	public GameObject goPlayerCount;
	public UILabel lblPlayerCount;
	public GameObject goChoosen;
	public UILabel lblLastLogin;
	public Action<Realm> clickHandler;

	private Realm _realm;

	void Start()
	{
		InitString();
	}

	void InitString()
	{
		lblLastLogin.text = DI18n.T("dialog.severselect.lastlogin");
	}

	public void SetData(Realm realm, bool lastlogin, Realm lastSelected = null)
	{
		_realm = realm;
		lblRealmName.text = realm.name;
		sprStat.color = statColors[(int)realm.status - 1];
		newFlag.SetActive(IsNew());
		// The last-login flag needs both the caller's flag and at least one player in this realm.
		lastLoginFlag.SetActive(lastlogin && realm.playerList.Count > 0);
		goPlayerCount.SetActive(realm.playerList.Count > 0);
		lblPlayerCount.text = realm.playerList.Count.ToString();
        
		if (lastSelected != null)
		{
			Choose(lastSelected);
		}
	}

	public bool IsNew()
	{
		var curTick = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
		// The difference is treated as TimeSpan ticks. A gap of six days and twenty hours gives
		// Days 6, so the realm counts as new; a negative gap also counts as new.
		var timeSpan = new TimeSpan((long)(curTick - _realm.openAt));
		return timeSpan.Days < 7;
	}

	public bool Choose(Realm realm)
	{
		var chosen = _realm.id == realm.id;
		goChoosen.SetActive(chosen);
		return chosen;
	}

	public void OnClick()
	{
		clickHandler(_realm);
	}
}
