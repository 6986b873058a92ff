/*
 * Feeds the pay menu the player's gold, cast to int, on register and on each player update. It
 * opens the payment dialog when the More button is clicked, through its UIEventListener.
 */
using UnityEngine;
using EventKit;
using proto_structs;

public class PayMenuMediator : Mediator<PayMenu>
{
    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.PlayerUpdate, OnPlayerUpdate);
        UIEventListener.Get(View.btnMore.gameObject).onClick = OnClickMoreBtn; 

        Refresh();
    }

    void OnPlayerUpdate(object param)
    {
        Refresh();
    }

    void Refresh()
    {
        RpPlayer player = App.ProxyMgr.PlayerProxy.player;
        View.SetData((int)player.gold);
    }

    private void OnClickMoreBtn(GameObject button)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.Payment);
    }
}
