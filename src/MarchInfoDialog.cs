/*
 * Fills a small popup about one march: the marching player's name, icon, alliance and camp, the
 * destination name and coordinate, and the Recall and Speedup buttons. Init does all of the setup
 * from a MarchVO and can be run again to refresh it. SetDestinationName lets the caller replace
 * the destination text later, and clicks on the player icon are forwarded through
 * hdlPlayerClicked.
 */
using System;
using proto_structs;
using UnityEngine;

public class MarchInfoDialog : GUIDialog
{
	public DummyBg dummyBg;

	public UILabel playerName;
	public CircleSprite sprPlayerIcon;
	public UILabel alliance;
	public UILabel destination;
	public UILabel time;
	public UILabel coord;
	public UISprite player;
	public UISprite allianceCrest;
	public UISprite camp;
	public UIButton btnRecall;
	public UIButton btnSpeedup;
	public GUIAnchor bottomArrow;

	public UILabel lblDestination;
	public UILabel lblTime;
	public UILabel lblRecall;
	public UILabel lblSpeedup;

	public Vector2 largeSize = new Vector2(750, 380);
	public Vector2 smallSize = new Vector2(750, 310);

	public Action hdlPlayerClicked;

	public void Init(MarchVO vo, bool isMine)
	{
		// The handler is assigned rather than added, so repeated Init calls don't stack click
		// handlers.
		UIEventListener.Get(sprPlayerIcon.gameObject).onClick = OnPlayerIconClicked;

		InitStrings();

		lblDestination.text = vo.GetOrientationDesc() + ":";

		playerName.text = vo.MarchInfo.playerInfo.rpPlayerInfo.playerName;
		bool hasAlliance = AllianceProxy.HasAlliance(vo.MarchInfo.playerInfo.rpPlayerInfo.allianceId);
		Utils.SetActive(alliance.gameObject, hasAlliance);
		if (hasAlliance)
		{
			alliance.text = "[" + vo.MarchInfo.playerInfo.rpPlayerInfo.allianceTag + "]" + vo.MarchInfo.playerInfo.rpPlayerInfo.allianceName;
		}

		sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, vo.MarchInfo.playerInfo.rpPlayerInfo.playerIcon);

		coord.text = vo.dst.ToString();

		SetDestinationName(vo.GetDestinationName());

		string campSprite = PlayerInfoProxy.GetCampSmallIcon(vo.MarchInfo.playerInfo.rpPlayerInfo.camp);
		// An empty camp sprite name hides the camp icon instead of showing a blank sprite.
		if (campSprite != string.Empty)
		{
			camp.gameObject.SetActive(true); 
			camp.spriteName = campSprite;
		}
		else
		{
			camp.gameObject.SetActive(false);
		}
		if (isMine)
		{
			btnSpeedup.gameObject.SetActive(vo.IsMarching());
			btnRecall.gameObject.SetActive(vo.CanCallBack());

		    // The grid is asked to reposition because either of the two buttons may have just been
		    // shown or hidden.
		    btnSpeedup.transform.parent.GetComponent<UIGrid>().repositionNow = true;
            // When Speedup is visible, the dialog grows to largeSize and the arrow moves to y -10;
            // otherwise it uses smallSize with the arrow at 10.
            if (btnSpeedup.gameObject.activeSelf)
            {
                gameObject.GetComponent<GUIAnchor>().Size = largeSize;
                bottomArrow.Position = new Vector2(bottomArrow.Position.x, -10);
            }
            else
            {
                gameObject.GetComponent<GUIAnchor>().Size = smallSize;
                bottomArrow.Position = new Vector2(bottomArrow.Position.x, 10);
            }
		}
		else
		{
            // For another player's march, the whole button row is hidden.
            btnRecall.transform.parent.gameObject.SetActive(false);
			gameObject.GetComponent<GUIAnchor>().Size = smallSize;
		}
	}

	public void SetDestinationName(String destinationName)
	{
		destination.text = destinationName;
	}

	private void InitStrings()
	{
		lblTime.text = DI18n.T("dialog.march.arrive_in") + ":";
		lblRecall.text = DI18n.T("button.recall");
		lblSpeedup.text = DI18n.T("button.speedup");
	}

	void OnPlayerIconClicked(GameObject obj)
	{
	    if (hdlPlayerClicked != null)
			hdlPlayerClicked();
	}
}
