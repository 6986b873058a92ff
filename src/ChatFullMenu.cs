/*
 * Hosts the full-screen chat panel as a slide-in chrome menu, and feeds a recycling ListView from
 * a list of chat messages. The ListView asks this class, through the handlers wired in
 * InitListView, for item counts, heights, pooled item objects and per-row data. Rows are shown
 * newest first, so row index 0 is the last message added. Init must run before the list first asks
 * for rows, and the drag and click handlers must be assigned before rows are created or dragged.
 */
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

public class ChatFullMenu : ChromeIconsMenu
{
    public GameObject chatItemTemplate;
    public UIInput chatInput;
    public UILabel wordsLimit;
    public ListView chatList;
    public UIButton btnMore;
    public UIButton btnReturn;
    public GameObject btnLockScreen;
    public GameObject inputArea;
    public GameObject cannotInputArea;
    public UIPlayTween[] lockTween;
    public GameObject newMsgTipPanel;
    public GameObject newMsgTip;
    public UILabel newMsgCount;

    public List<UIToggle> channels = new List<UIToggle>();
    public System.Action dragAwayFromStartHandler;
    public System.Action dragToStartHandler;
    public System.Action<string> playerClickedHandler;
    public UIEventListener.VoidDelegate resendHandler;

    /// <summary>
    /// Kept in arrival order, oldest first; GetMsgVOByIndex reverses it for the list.
    /// </summary>
    public List<ChatMsgVO> msgs = new List<ChatMsgVO>();
    /// <summary>
    /// Recycled row objects. ReturnItem deactivates a row and queues it, and GetItem reuses queued
    /// rows before creating new ones.
    /// </summary>
    private Queue<GameObject> mPool = new Queue<GameObject>();
    /// <summary>
    /// Row height in pixels for a one-line message; each extra line adds 30 in GetItemHeight.
    /// </summary>
    private int mItemHeight = 135;

    public UILabel lblCannotInput;
    public UILabel lblLockScreen;
    public UILabel lblUnlockScreen;
    public UILabel lblRealmC1;
    public UILabel lblCampC1;
    public UILabel lblAllianceC1;
    public UILabel lblRealmC2;
    public UILabel lblCampC2;
    public UILabel lblAllianceC2;

    /// <summary>
    /// Opening slides the menu from its anchored x to x = 0, and closing slides it back, each over
    /// 0.2 seconds. The y position is negated in both to match the layout's coordinates.
    /// </summary>
    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        GUIAnchor anchor = GetComponent<GUIAnchor>();
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(anchor.position.x, -anchor.position.y), new Vector2(0, -anchor.position.y), 0.2f);

        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(0, -anchor.position.y),
            new Vector2(anchor.position.x, -anchor.position.y), 0.2f);

        openingAnim.easeType = GoEaseType.BackOut;
        closingAnim.easeType = GoEaseType.BackIn;
    }

    protected override void CloseAnimComplete()
    {
        base.CloseAnimComplete();
        FiniChatMsg();
    }

    /// <summary>
    /// The opened event is posted from a coroutine that waits two frames, after the expand sound
    /// has started.
    /// </summary>
    protected override void OpenAnimComplete()
    {
        //播放特效
        App.SoundMgr.Play("se_other_chatfullmenu_expand", null);

        App.TaskMgr.Exec(LatePostOpenEvent());
    }

    IEnumerator LatePostOpenEvent()
    {
        yield return null;
        yield return null;
        App.EventMgr.Post(EventId.ChatFullMenuOpened, null);
    }

    /// <summary>
    /// Caches the lock button's tweens, localizes fixed labels, limits chat input to one line and
    /// shows the lock label. It then hooks the list handlers.
    /// </summary>
    public void Init()
    {
        lockTween = btnLockScreen.GetComponents<UIPlayTween>();
        InitStaticLabels();
        var chatItem = chatItemTemplate.GetComponent<ChatItem>();
        // The template row's chat and system labels are handed to ChatUtil, and ProcessText is
        // called on each.
        ChatUtil.chatLable = chatItem.msg_chat;
        ChatUtil.chatLable.ProcessText();
        ChatUtil.systemLable = chatItem.msg_system;
        ChatUtil.systemLable.ProcessText();
        chatInput.label.maxLineCount = 1;
        lblUnlockScreen.gameObject.SetActive(false);
        lblLockScreen.gameObject.SetActive(true);
        InitListView();
    }
    private void InitStaticLabels()
    {
        lblCannotInput.text = DI18n.T("chat.send_message_block");
        lblLockScreen.text = DI18n.T("chat.screenlock");
        lblUnlockScreen.text = DI18n.T("common.unlock");
        lblRealmC1.text = lblRealmC2.text = DI18n.T("dialog.chat.channel.ch_realm");
        lblCampC1.text = lblCampC2.text = DI18n.T("dialog.chat.channel.ch_camp");
        lblAllianceC1.text = lblAllianceC2.text = DI18n.T("dialog.chat.channel.ch_alliance");
    }
    private void InitListView()
    {
        chatList.getItemHandler = GetItem;
        chatList.returnItemHandler = ReturnItem;
        chatList.getItemCountHandler = GetItemCount;
        chatList.getItemHeightHandler = GetItemHeight;
        chatList.updateItemDataHandler = UpdateItemData;

        chatList.dragAwayFromStartHandler = DragAwayFromStart;
        chatList.dragToStartHandler = DragToStart;
    }

    /// <summary>
    /// Maps list rows to messages newest first: with 3 messages, row 0 gives msgs[2] and row 2
    /// gives msgs[0]. Row 3 or higher returns null.
    /// </summary>
    private ChatMsgVO GetMsgVOByIndex(int index)
    {
        if (index > msgs.Count - 1)
        {
            return null;
        }
        return msgs[msgs.Count - 1 - index];
    }

    //清除所有聊天
    public void FiniChatMsg()
    {
        msgs.Clear();
        chatList.ReloadData();
        chatList.ResetPosition();
    }

    //初始化聊天
    public void InitChatMsg(List<RpChatMessage> allMsg)
    {
        msgs.Clear();
        foreach (var it in allMsg)
        {
            msgs.Add(new ChatMsgVO(it, true));
        }
        chatList.ReloadData();
        chatList.ResetPosition();
    }
    //增加聊天
    public void AddMsg(RpChatMessage msg, bool isSuccess)
    {
        // Appends without resetting the scroll position. KeepCurItemPos can then shift the view by
        // the new newest row's height.
        msgs.Add(new ChatMsgVO(msg, isSuccess));
        chatList.ReloadData();
    }

    public void ShowInputArea(bool isShow)
    {
        inputArea.SetActive(isShow);
        cannotInputArea.SetActive(!isShow);
    }

    //显示最新信息
    public void ShowNewMsgTip(int msgCount)
    {
        newMsgTipPanel.SetActive(true);
        var dict = new Dictionary<string, object>();
        dict.Add("newMsgCount", msgCount);
        newMsgCount.text = DI18n.T("chat.newmessage", dict);
    }

    //隐藏最新信息
    public void HideNewMsgTip()
    {
        newMsgTipPanel.SetActive(false);
    }

    //保持当前位置
    public void KeepCurItemPos()
    {
        // Row 0 is the newest message, so scrolling by its height keeps the rows the user is
        // reading in place after AddMsg.
        float itemHeight = chatList.getItemHeightHandler(0);
        chatList.MoveScrollView(new Vector3(0, itemHeight));
    }
    #region Handles

    /// <summary>
    /// Click and resend listeners are attached only when a row is first created. Pooled rows keep
    /// them, so the handlers must be assigned before the first row is requested. Delegates are
    /// immutable, so later reassignment does not reach existing rows.
    /// </summary>
    GameObject GetItem(int index)
    {
        GameObject goItem = null;
        if (mPool.Count > 0)
        {
            goItem = mPool.Dequeue();
        }
        else
        {
            goItem = GameObject.Instantiate(chatItemTemplate) as GameObject;
            ChatItem item = goItem.GetComponent<ChatItem>();
            item.AddListeners(playerClickedHandler);
            UIEventListener.Get(item.btnResend.gameObject).onClick += resendHandler;
        }
        goItem.SetActive(true);
        return goItem;
    }

    void ReturnItem(GameObject item, int index)
    {
        item.SetActive(false);
        mPool.Enqueue(item);
    }

    int GetItemCount()
    {
        if (msgs != null)
            return msgs.Count;
        else
            return 0;
    }
    /// <summary>
    /// Unknown rows get the base height. A 3-line message gives (3 - 1) * 30 + 135 = 195.
    /// </summary>
    float GetItemHeight(int index)
    {
        var vo = GetMsgVOByIndex(index);
        if (vo == null)
        {
            return mItemHeight;
        }

        return (vo.lines - 1) * 30 + (mItemHeight);
    }

    void UpdateItemData(GameObject item, int index)
    {
        ChatItem chatItem = item.GetComponent<ChatItem>();
        chatItem.SetData(GetMsgVOByIndex(index));
    }

    /// <summary>
    /// Both drag callbacks are invoked directly, so the owner must assign them before the list
    /// reports a drag.
    /// </summary>
    void DragAwayFromStart()
    {
        dragAwayFromStartHandler();
    }

    void DragToStart()
    {
        dragToStartHandler();
    }

    #endregion
}
