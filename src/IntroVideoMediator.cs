/*
 * Plays the intro video and lets the player end it early: the first tap shows a tip and the second
 * ends the video. Three flags make each step happen once. The scene-preload event is posted on
 * whichever comes first of the first tap, the video's end or removal. The end sequence stops the
 * player and closes the dialog one second later.
 */
using System;
using UnityEngine;
using proto_structs;
using common;

public class IntroVideoMediator : Mediator<IntroVideoDialog>
{
    private MediaPlayerCtrl mPlayer;
    private bool mMsgShown;
    private bool mWinClosed;
    private bool mHasPreload;

    public IntroVideoMediator()
    {
    }

    public override void OnOpen(object param)
    {
        mPlayer = View.VideoMgr.GetComponent<MediaPlayerCtrl>();
        mPlayer.OnEnd += OnVideoEnd;
        View.SetOnClickFunc(OnClick);

        System.Action[] callbacks = (System.Action[])param;
    }

    public override void OnRemove()
    {
        base.OnRemove();
        // Removal before any tap or video end still posts the preload event, ahead of the close
        // event.
        ProcPreload();

        App.EventMgr.Post(EventId.IntroVideoClose, null);
    }

    private void ProcPreload()
    {
        if (mHasPreload)
        {
            return;
        }

        mHasPreload = true;
        App.EventMgr.Post(EventId.IntroVideoPreloadLoadScene, null);
    }

    private void OnVideoEnd()
    {
        if (mWinClosed)
        {
            return;
        }

        mWinClosed = true;
        mPlayer.Stop();
        ProcPreload();
        // Invoke finds ProcClose by name, so renaming that method breaks the delayed close.
        Invoke("ProcClose", 1.0f);
    }

    private void ProcClose()
    {
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }

    private void OnClick()
    {
        if (mWinClosed)
        {
            return;
        }

        if (!mMsgShown)
        {
            View.ShowTips();
            mMsgShown = true;
            ProcPreload();
        }
        else
        {
            OnVideoEnd();
        }
    }
}
