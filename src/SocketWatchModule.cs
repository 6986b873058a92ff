/*
 * Reacts to RpErrorReceived and Timeout events by showing dialogs. A kick-off or missing-user
 * error, and any timeout, opens a confirmation dialog whose close enumerator restarts the app. A
 * lack of gold opens the shop, a posting ban shows a localized notice, and any other error shows
 * its message if it has one.
 */
using EventKit;
using UnityEngine;

public class SocketWatchModule : Module
{
    private bool reconnect = true;

    public SocketWatchModule()
    {
    }
//--------------------------------------------

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.RpErrorReceived, OnRpErrorReceived);
        AddListener(EventId.Timeout, OnConnectTimeOut);
    }

    private void OnRpErrorReceived(object param)
    {
        var error = param as proto_structs.RpError;
        // Posted before the switch, so this happens for every error code.
        App.EventMgr.Post(EventId.OnShowRestartDialog, null);

        switch ((common.ErrorId)error.errorId) {
            case common.ErrorId.E_USER_NOT_EXIST_FOR_ID: // 玩家强制重启(服务端被重启会下发)
            case common.ErrorId.E_KICK_OFF_BY_ANOTHER_DEV:
                reconnect = false;
                App.EventMgr.Post(EventId.OnShowRestartDialog, null);
                App.GUIMgr.OpenDialog(
                    GUIDialogId.Confirmation,
                    param: error.message,
                    onClose: ForceRestartGame(),
                    waitOption: GUIMgr.GUIDialogWaitOption.Inherited);
                break;
            case common.ErrorId.E_GOLD_NOT_SATISFIED:
                var opObj = new ItemOperationRequest();
                opObj.opType = ItemOperationType.VisitShop;
                App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, opObj, null, null,
                        GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                break;
            case common.ErrorId.E_BAN_TO_POST:
                App.GUIMgr.OpenStreamConfirm(DI18n.T("dialog.ban_to_post"));
                break;
            default:
                // An error with an empty message shows nothing.
                if(!string.IsNullOrEmpty(error.message)){
                    App.GUIMgr.OpenStreamConfirm(error.message);
                }
                break;
        }
    }

    private void OnConnectTimeOut(object param)
    {

        App.EventMgr.Post(EventId.OnShowRestartDialog, null);
        App.GUIMgr.OpenDialog(
                GUIDialogId.Confirmation,
                param: DI18n.T("popup.poor_connection"),
                onClose: ForceRestartGame(),
                waitOption: GUIMgr.GUIDialogWaitOption.Inherited);
    }

    private void PromptPoolConnectionDialog()
    {
        var content = DI18n.T("popup.poor_connection");

        App.EventMgr.Post(EventId.OnShowRestartDialog, null);
        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        // Unity's bool conversion is false for a missing or destroyed FTEMask, so the flag is only
        // set when one exists.
        if(fteMask){
            fteMask.forceNoTrigger = true;
        }

        App.GUIMgr.OpenDialog(
                GUIDialogId.Confirmation,
                param: content,
                onClose: ForceRestartGame(), 
                waitOption: GUIMgr.GUIDialogWaitOption.Inherited);
    }      

    /// <summary>
    /// The body runs on the first MoveNext: it calls App.Restart, then ends the enumeration.
    /// </summary>
    System.Collections.IEnumerator ForceRestartGame()
    {
        App.Restart();
        yield break;
    }
}
