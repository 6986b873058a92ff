/*
 * Mediates the battle report subview. The view's replay clicks are forwarded with a battle index
 * to hdlAttackReplay, which the parent report mediator assigns, and clicks on a player open an
 * info dialog.
 */
using proto_structs;
using System;
using UnityEngine;

public class BattleReportMediator : ShowHideMediator<BattleReportView>
{
    public Action<int> hdlAttackReplay;

    public override void OnRegister()
    {
        base.OnRegister();

        this.View.hdlBtnReplayClicked = this.Replay;
        this.View.reportList.hdlOnPlayerClicked = this.OnPlayerClicked;
        this.View.Init();
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
    }

    public override void OnRemove()
    {
        // The handler is dropped on removal, so a late replay click reaches no parent.
        hdlAttackReplay = null;
        base.OnRemove();
    }

	/// <summary>
	/// Does nothing when no handler is set, for example after OnRemove has cleared it.
	/// </summary>
	private void Replay(int battleIndex)
    {
        if (hdlAttackReplay != null)
        {
            hdlAttackReplay(battleIndex);
        }
    }

    public void SetData(MailVo mailVO)
    {
        View.SetData(mailVO);
    }

    public void SetCoordModel(GameObject coordModel)
    {
        View.SetCoordModel(coordModel);
    }

    public void OnPlayerClicked(string playerId)
    {
        // Opens the self-info dialog when the clicked id equals the local player's id, and
        // otherwise the other-player dialog, passing the id as the parameter.
        App.GUIMgr.OpenDialog(
                    (App.ProxyMgr.PlayerProxy.playerId == playerId) ? GUIDialogId.PlayerInfoSelf : GUIDialogId.PlayerInfoOther,
                    playerId, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
    }
}
