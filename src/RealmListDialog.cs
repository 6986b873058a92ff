/*
 * Server selection dialog built on a recycling ListView. InitListView installs handlers that take
 * row objects from a pool, bind them to realms and return them. SetData stores the realms, finds
 * the last-login row and reloads the list. ChooseRealmItem highlights the chosen realm and fills
 * the player panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using proto_structs;

public class RealmListDialog : GUIDialog
{
	public ListView lvRealms;
	public GameObject realmItemTemplate;
	public GameObject goCreateNew;
	public GameObject goPlayer;
	public UILabel lblSelectPlayerTitle;
	public UILabel lblCreateNewTitle;
	public UILabel lblPlayerName;
	public UILabel lblTitle;
	public UISprite sprPlayer;
	public UILabel lblPlayerLevel;
	public UISprite sprCamp;
	public Action<Realm> createNewHandler;
	public Action<Realm> loginHandler;

	/// <summary>
	/// Rows handed back through returnItemHandler wait here, inactive, until getItemHandler reuses
	/// them.
	/// </summary>
	private Queue<GameObject> _pool = new Queue<GameObject>();
	private List<Realm> _realms;
	private List<RealmItem> _currentItems = new List<RealmItem>();
	private int _lastLoginIndex;
	private Realm _currentChosenRealm; 

	void Start()
	{
		InitString();
	}

	void InitString()
	{
		lblTitle.text = DI18n.T("dialog.severselect.title");
		lblSelectPlayerTitle.text = DI18n.T("dialog.severselect.oldplayertip");
		lblCreateNewTitle.text = DI18n.T("dialog.severselect.newplayertip");
	}

	/// <summary>
	/// Must run before SetData, because SetData reloads the list and the handlers come from here.
	/// </summary>
	public void InitListView(Action<Realm> itemClickHandler)
	{
		lvRealms.getItemCountHandler = () =>
		{
			return _realms.Count;
		};
		lvRealms.getItemHeightHandler = (index) =>
		{
			return 94.0f;
		};
		lvRealms.getItemHandler = (index) =>
		{
			GameObject newItem = null;
			if (_pool.Count > 0) 
			{
				newItem = _pool.Dequeue();	
			}
			else
			{
				newItem = GameObject.Instantiate(realmItemTemplate) as GameObject;	
			}
			var newRealmItem = newItem.GetComponent<RealmItem>();
			_currentItems.Add(newRealmItem);	
			return newItem;
		};
		lvRealms.updateItemDataHandler = (item, index) =>
		{
			var realmItem = item.GetComponent<RealmItem>();
			realmItem.clickHandler = itemClickHandler;
			// Passing the current choice lets a newly bound or recycled row show the highlight
			// without another ChooseRealmItem call.
			realmItem.SetData(_realms[index], index == _lastLoginIndex, _currentChosenRealm);
			item.SetActive(true);
		};
		lvRealms.returnItemHandler = (item, index) =>
		{
			item.SetActive(false);
			var realmItem = item.GetComponent<RealmItem>();
			_currentItems.Remove(realmItem);
			_pool.Enqueue(item);
		};
		lvRealms.afterAddItemHandler = (item, index) =>
		{
		};
	}

	public void SetData(List<Realm> realms)
	{
		// Row tracking is reset here; getItemHandler refills it as rows are requested after the
		// reload.
		_currentItems.Clear();
		_realms = realms;
		PlayerInRealm lastLoginReference = null;
		for (var i = 0; i < _realms.Count; i++)
		{
			var realm = _realms[i];
			if (realm.playerList.Count == 0) 
			{
				continue;
			}
			var playerInfo = realm.playerList[0];
			// Picks the realm whose first player logged in most recently, and on a tie the earlier
			// index is kept. If no realm has players, the old index stays, but RealmItem shows no
			// flag for a realm with no players.
			if (lastLoginReference == null || playerInfo.lastLoginAt > lastLoginReference.lastLoginAt)
			{
				_lastLoginIndex = i;
				lastLoginReference = playerInfo;
			}
		}
		lvRealms.ReloadData();
	}

	public void ChooseRealmItem(Realm realm)
	{
		// Stored first so that rows bound later also pick up the highlight.
		_currentChosenRealm = realm;
		foreach (var item in _currentItems)
		{
			if (item.Choose(realm))
			{
				// The player panel refreshes only when a tracked row matches; otherwise it keeps
				// its previous contents.
				RefreshPlayerInfo(realm);
			}
		}
	}

	private void RefreshPlayerInfo(Realm realm)
	{
		goPlayer.SetActive(realm.hasPlayer);
		goCreateNew.SetActive(!realm.hasPlayer);
		if (realm.playerList.Count > 0)
		{
			var player = realm.playerList[0];
			lblPlayerName.text = player.playerName;
			var iconName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, player.playerIcon);
			if (iconName.StartsWith("Defalut"))
			{
				iconName = iconName.Replace("Defalut", "pla_Icon");
			}
			sprPlayer.spriteName = iconName;
			sprCamp.spriteName = PlayerInfoProxy.GetCampSmallIcon(player.camp);
			lblPlayerLevel.text = player.playerLevel.ToString();
		}
	}

	public void CreateNew()
	{
		if (_currentChosenRealm != null)
		{
			createNewHandler(_currentChosenRealm);
		}
	}

	public void Login()
	{
        // Login needs an existing player in the chosen realm, while CreateNew only needs a chosen
        // realm.
        if (_currentChosenRealm != null && _currentChosenRealm.hasPlayer)
		{
			loginHandler(_currentChosenRealm);
		}
	}

}
