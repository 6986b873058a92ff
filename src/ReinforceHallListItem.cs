/*
 * One row of the reinforcement list, filled from an RpReinforceTeam. SetData copies the player's
 * icon, name and level into the widgets, then the march team's power and battle state. The player
 * and march team ids are kept so that the icon click and the repatriate button can report them
 * through the two handler callbacks. AddListener must be called once to hook the icon click.
 */
using UnityEngine;
using System;
using proto_structs;

public class ReinforceHallListItem : MonoBehaviour
{
	public UISprite sprBg;
    public LoadTexture texPlayerIcon;
    public UILabel lblPlayerName;
    public UILabel lblFixPower;
    public UILabel lblPower;
    public UILabel lblPlayerLevel;
    public UILabel lblRepatriate;
    public UIButton btnRepatriate;
    public GameObject objBattle;
    public GameObject objGarrison;
    public UILabel lblState;
    public GameObject unitGroupTarget;
	public Color colorBgBattle;
	public Color colorBgGarrison;

    public ReinforceUnitGroup unitGroupTemplate;

    public Action<string> hdlRepatriateBtnClicked;
    public Action<string> hdlPlayerClicked;

    private string mMarchTeamId;
    private string mPlayerId;

    private ReinforceUnitGroup mReinforceUnitGroup;

	public void AddListener()
	{
		UIEventListener.Get(texPlayerIcon.gameObject).onClick = OnPlayerClicked;
	}
    
    public void SetData(RpReinforceTeam reinforceTeam)
    {
        UpdatePlayerInfo(reinforceTeam.player);
        UpdateMarchTeam(reinforceTeam.team);
    }

    void UpdatePlayerInfo(RpPlayerInfo playerInfo)
    {
        mPlayerId = playerInfo.playerId;
        texPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Middle, playerInfo.playerIcon);
        lblPlayerName.text = playerInfo.playerName;
		lblPlayerName.GetComponent<GUIAnchor>().SetDirty();
        lblPlayerLevel.text = playerInfo.playerLevel.ToString();
        lblRepatriate.text = DI18n.T("button.repatriate");
		lblRepatriate.GetComponent<GUIAnchor>().SetDirty();
    }

    void UpdateMarchTeam(MarchTeam marchTeam)
    {
        mMarchTeamId = marchTeam.marchTeamId;
		lblFixPower.text = DI18n.T("common.team_power");
		lblFixPower.GetComponent<GUIAnchor>().SetDirty();
		lblPower.text = marchTeam.power.ToString();
		lblPower.GetComponent<GUIAnchor>().SetDirty();

		// One flag drives the row: while battling, objBattle shows, the repatriate button is
		// disabled, and the battle label and background colour apply; otherwise the garrison
		// versions apply.
		bool isTeamBattling = MarchTeamProxy.IsTeamInBattle(marchTeam.status);
		Utils.SetActive(objBattle, isTeamBattling);
		Utils.SetActive(objGarrison, !isTeamBattling);
		btnRepatriate.isEnabled = !isTeamBattling;
		lblState.text = DI18n.T(isTeamBattling ? "dialog.march.battling" : "dialog.march.reinforcing");
		sprBg.color = isTeamBattling ? colorBgBattle : colorBgGarrison;

        // Created on the first call and reused afterwards, so a row keeps one unit group however
        // often SetData runs.
        if (mReinforceUnitGroup == null)
        {
            mReinforceUnitGroup = GameObject.Instantiate(unitGroupTemplate.gameObject).GetComponent<ReinforceUnitGroup>();
            Utils.AddChildAndReset(unitGroupTarget, mReinforceUnitGroup.gameObject);    
			Utils.SetActive(mReinforceUnitGroup.gameObject, true);
        }
        mReinforceUnitGroup.SetData(marchTeam);
    }

    public void OnRepatriateBtnClicked()
    {
        // Handlers are optional; with none set, clicks do nothing.
        if (hdlRepatriateBtnClicked != null)
        {
            hdlRepatriateBtnClicked(mMarchTeamId);
        }
    }

	private void OnPlayerClicked(GameObject obj)
	{
        if (hdlPlayerClicked != null)
        {
            hdlPlayerClicked(mPlayerId);
        }
    }
}
