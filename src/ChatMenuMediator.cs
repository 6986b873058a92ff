/*
 * Controls the compact chat panel. It filters messages by the channels ChatProxy allows, switches
 * the panel between AHeight and BHeight, and opens the full chat when the list is clicked. A
 * message arrival, filter change or re-login rebuilds the list from ChatProxy's full store, and
 * system messages are always kept. During FTE the panel is hidden until FTEFinish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using S = proto_structs;

public class ChatMenuMediator : Mediator<ChatMenu> {

    /// <summary>
    /// Small and large panel heights used by the two scale animations.
    /// </summary>
    public int AHeight = 230;
    public int BHeight = 610;

    private int channelsFilter = -1;

    float scaleDuration = 0.1f;
    private BaseAnimation scale2Large;
    private BaseAnimation scale2Small;
    private bool isLargeScale = false;
    /// <summary>
    /// Set while a scale animation runs, so OnScale ignores clicks until completeHandler clears it.
    /// </summary>
    private bool isScaling = false;


    public ChatMenuMediator() {}


    public override void OnRegister() {
        base.OnRegister();
        AddListeners();
    }


    public override void OnOpen(object param) {
        InitAnimation();

        View.Init();

        OnChatFilterUpdated(null);

        // The list's DragContent child is raised to depth 300 and opens the full chat on click.
        GameObject clickProxy = View.msgList.transform.FindChild("DragContent").gameObject;
        clickProxy.GetComponent<UIWidget>().depth = 300;
        UIEventListener.Get(clickProxy).onClick += OpenFullChat;

        if (AppEnv.IsFTE) {
            OnFteInit(false);
        }
    }

    private void InitAnimation () {
        GUIAnchor anchor = GetComponent<GUIAnchor>();
        scale2Large = new GUIAnchorScaleAnimation(anchor, new Vector2(anchor.Width, AHeight), new Vector2(anchor.Width, BHeight), scaleDuration);
        scale2Small = new GUIAnchorScaleAnimation(anchor, new Vector2(anchor.Width, BHeight), new Vector2(anchor.Width, AHeight), scaleDuration);
        scale2Large.easeType = GoEaseType.Linear;
        scale2Small.easeType = GoEaseType.Linear;
        // After resizing, the list reloads for the new height and the BoxCollider is matched to
        // the anchor, centered down and right of its top-left corner. A 400 by 610 anchor gives a
        // center of (200, -305).
        scale2Large.completeHandler = () => {
            isScaling = false;
            View.msgList.ReloadData();

            GetComponent<BoxCollider>().size = new Vector3(anchor.width, anchor.height);
            GetComponent<BoxCollider>().center = new Vector3(anchor.width / 2.0f, anchor.height / -2.0f);
        };
        scale2Small.completeHandler = () => {
            isScaling = false;
            View.msgList.ReloadData();

            GetComponent<BoxCollider>().size = new Vector3(anchor.width, anchor.height);
            GetComponent<BoxCollider>().center = new Vector3(anchor.width / 2.0f, anchor.height / -2.0f);
        };
    }

    private void AddListeners() {
        AddListener(EventId.ChatMsgReceived, OnChatMsgReceived);
        AddListener(EventId.ChatFilterUpdated, OnChatFilterUpdated);
        AddListener(EventId.ReloginSuccess, OnChatFilterUpdated);
        AddListener(EventId.FTEInited, OnFteInit);
        AddListener(EventId.FTEFinish, OnFteFinish);

        UIEventListener.Get(View.btnSetting.gameObject).onClick += OpenSetting;
        UIEventListener.Get(View.btnScale.gameObject).onClick += OnScale;
    }

    private void OpenSetting(GameObject go) {
        App.GUIMgr.OpenDialog(GUIDialogId.ChatSetting);
    }

    private void OpenFullChat (GameObject go) {
        // The full chat does not open while the event menu is active.
        if (!App.GUIMgr.MainChrome.eventMenu.Activated) {
            App.TaskMgr.Exec(App.GUIMgr.MainChrome.chatFullMenu.Open());
        }
    }

    private void OnScale (GameObject go) {
        if (isScaling) {
            return;
        }
        isScaling = true;
        if (isLargeScale) {
            App.TaskMgr.Exec(scale2Small.DoAnimation());
        } else {
            App.TaskMgr.Exec(scale2Large.DoAnimation());
        }
        // The flag flips as the animation starts, so it names the target size.
        isLargeScale = !isLargeScale;
    }

    private void OnChatMsgReceived (object param) {
        Tupple<int, S.RpChatMessage> t = param as Tupple<int, S.RpChatMessage>;
        if (t.Item2.chatChannelType == S.ChatChannelType.CH_SYSTEM) {
            View.AddMsg(t.Item2);
            return;
        }
        // ChannelSave member names must match ChatChannelType names for Enum.Parse.
        // IsChannelFiltered returning true means the channel is shown.
        ChatProxy.ChannelSave channelSave = (ChatProxy.ChannelSave)Enum.Parse(typeof(ChatProxy.ChannelSave), t.Item2.chatChannelType.ToString());
        if (App.ProxyMgr.ChatProxy.IsChannelFiltered(channelSave)) {
            View.AddMsg(t.Item2);
        }
        // The list is then rebuilt from every stored message.
        OnChatFilterUpdated(null);
    }

    private void OnChatFilterUpdated (object param) {
        ChatProxy cp = App.ProxyMgr.ChatProxy;
        int newChannelsFilter = cp.GetChannelFilter();
        channelsFilter = newChannelsFilter;

        Dictionary<int, S.RpChatMessage> allMsg = App.ProxyMgr.ChatProxy.GetAllMsg();
        Dictionary<int, S.RpChatMessage> finalMsg = new Dictionary<int, S.RpChatMessage>();
        foreach (KeyValuePair<int, S.RpChatMessage> p in allMsg) {
            if (p.Value.chatChannelType == S.ChatChannelType.CH_SYSTEM) {
                finalMsg.Add(p.Key, p.Value);
                continue;
            }
            ChatProxy.ChannelSave channelSave = (ChatProxy.ChannelSave)Enum.Parse(typeof(ChatProxy.ChannelSave), p.Value.chatChannelType.ToString());
            if (cp.IsChannelFiltered(channelSave)) {
                finalMsg.Add(p.Key, p.Value);
            }
        }
        View.InitChatMsg(finalMsg);
    }

    private void OnFteFinish (object param) {
        Utils.SetActive(gameObject, true);
    }

    private void OnFteInit (object param) {
        // param must be a bool; OnOpen passes false.
        bool initLoading = (bool) param;
        // when ftemenu exist active chat menu, or it will be double scaled
        if (!initLoading) {
            Utils.SetActive(gameObject, false);
        }
    }

}
