using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

/// <summary>
/// Connects the rename dialog to the player proxy: name checks go to the server, and the server's
/// check replies come back to the view.
/// </summary>
public class PlayerRenameMediator : Mediator<PlayerRenameDialog>
{
    public override void OnRegister()
    {
		base.OnRegister();

        //Register the callback of rename
        View.hdlRenameBtnClicked = OnRenameBtnClicked;

        //Check the player name
        View.hdlCheckName = OnCheckPlayerName;

		//Register the callback of return button;
        View.hdlReturnBtnClicked = OnReturnBtnClicked;
        // Server check results arrive as an event, not through a direct callback, so the view only
        // changes when a PlayerNameCheck event is posted.
        AddListener(EventId.PlayerNameCheck, OnPlayerNameCheckReceived);
	}
	
	public override void OnOpen(object param)
    {
		base.OnOpen(param);

        // Init runs on every open, so the input state left over from an earlier rename is reset.
        View.Init();
	}

    //Callback of checking player name received
    public void OnPlayerNameCheckReceived(object param)
    {
        RpCheckPlayerName vo = param as RpCheckPlayerName;

        View.SetCheckResult(vo);
    }

    //Callback of rename button clicked
    public void OnRenameBtnClicked(string name)
    {
        // A paid rename the player cannot afford sends them to the shop instead of asking for
        // confirmation. A free rename, where HasRename() is false, never checks gold.
        if (App.ProxyMgr.PlayerProxy.HasRename() && App.ProxyMgr.PlayerProxy.player.gold < PlayerInfoProxy.ReanmeCostGold)
        {
            //Open the gold buy page of shop
            ItemOperationRequest req = new ItemOperationRequest();
            req.opType = ItemOperationType.VisitShop;

            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, req);
        }
        else
        {
            //Popup a new dialog for confirming the renaming
            App.GUIMgr.OpenDialog(
                GUIDialogId.DoubleConfirm,
                new Tupple<string, Action>(DI18n.T("dialog.rename.ask"), () =>
                {
                    //Send request to change name
                    SocketMgr.SuccessCallback hdlOkAct = delegate () { 
                        //Return
                        OnReturnBtnClicked();

                        //Popup a toaster of changing successful
                        Dictionary<string, object> param = new Dictionary<string, object>();
                        param.Add("player_name", App.ProxyMgr.PlayerProxy.player.name);

                        App.GUIMgr.ShowTextToaster( DI18n.T("toaster.rename.success", param));
                    };
                         
                    App.ProxyMgr.PlayerInfoProxy.Rename(name, hdlOkAct);
                }),
                null, null, GUIMgr.GUIDialogWaitOption.WaitForEndOfQueue
            );
        }
    }

    //Callback of check player name
    public void OnCheckPlayerName(string name)
    {
        App.ProxyMgr.PlayerInfoProxy.CheckName(name);
    }

    //Callback of return button clicked
    public void OnReturnBtnClicked()
    {
        GUIMgr.GUIDialogCloseRequest req = new GUIMgr.GUIDialogCloseRequest();
        req.dialogId = GUIDialogId.PlayerRename;
        req.waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly;

        App.GUIMgr.CloseDialog(req);
    }
}
