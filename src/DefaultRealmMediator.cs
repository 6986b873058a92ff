/*
 * Shows the first realm from the login proxy's realm list and offers two actions. Play closes the
 * dialog and posts the play event at once. Show more posts its event only after the dialog has
 * closed. Bot logins trigger play after one second.
 */
using common;
using proto_structs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefaultRealmMediator : Mediator<DefaultRealmDialog>
{
    public DefaultRealmMediator()
    {
    }

    List<Realm> _realms = new List<Realm>();

    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnOpen(object param)
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DefaultRealmShow, string.Empty);
        RpRealmList realmListRp = param as RpRealmList;

        // Clearing first keeps a reopened dialog from stacking a second copy of the list.
        _realms.Clear();
        _realms.AddRange(App.ProxyMgr.LoginProxy.realmList);

        View.showMoreHandler = ShowMore;
        View.startGameHandler = StartGame;

        // Needs at least one realm; an empty list throws ArgumentOutOfRangeException here.
        View.SetData(_realms[0]);

        if (AppEnv.LoginBot)
        {
            App.TaskMgr.Exec(StartGameBot());
        }
    }

    private IEnumerator StartGameBot()
    {
        yield return new WaitForSeconds(1.0f);
        StartGame();
    }

    public void ShowMore()
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DefaultRealmClickMore, string.Empty);
        GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
        request.dialogId = GUIDialogId.DefaultRealm;
        request.afterClosed = () =>
        {
            App.EventMgr.Post(EventId.OnDefaultRealmClickMore, null);
        };

        App.GUIMgr.CloseDialog(request);
    }

    public void StartGame()
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DefaultRealmClickLogin, string.Empty);
        // The play event is posted right after the close request, not from an afterClosed callback
        // as in ShowMore.
        App.GUIMgr.CloseDialog(GUIDialogId.DefaultRealm);
        App.EventMgr.Post(EventId.OnDefaultRealmClickPlay, null);
    }
}
