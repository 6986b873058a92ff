/*
 * Shows the default realm's name and status colour, and passes "show more" and "start game" clicks
 * to handlers the owner assigns.
 */
using UnityEngine;
using proto_structs;

public class DefaultRealmDialog : GUIDialog
{
	public Color[] statColors;
	public UISprite sprStat;
	public UILabel lblRealmName;
	public UILabel lblBtnStartGame;
	public System.Action showMoreHandler;
	public System.Action startGameHandler;

	private Realm _realm;

	void Start()
	{
		InitStrings();
	}

	void InitStrings()
	{
		lblBtnStartGame.text = DI18n.T("button.startgame");
	}

	public void SetData(Realm realm)
	{
		_realm = realm;

		lblRealmName.text = _realm.name;
		// Status values start at 1: status 1 uses statColors[0] and status 3 uses statColors[2],
		// so the array needs one entry per status.
		sprStat.color = statColors[(int)_realm.status - 1];
	}

	public void OnShowMore()
	{
		showMoreHandler();
	}

	public void OnStartGame()
	{
		startGameHandler();
	}
}
