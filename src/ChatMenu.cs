/*
 * Compact chat panel in the main chrome. It slides in and out and shows one-line summaries in a
 * ListView whose row objects are pooled. msgs holds messages oldest first, while the list asks for
 * them by index from the newest end.
 */
using UnityEngine;
using System.Collections.Generic;
using S = proto_structs;


public class ChatMenu : ChromeIconsMenu {

    public GameObject simpleMsgItemTemplate;
    public ListView msgList;
    public UIButton btnSetting;
    public UIButton btnScale;
    public UILabel lblFilter;

    public List<SimpleMsgVO> msgs = new List<SimpleMsgVO>();
    private Queue<GameObject> mPool = new Queue<GameObject>();
    private int mItemHeight = 34;



    // Public
    public override void InitMenu (Chrome chrome) {
        base.InitMenu(chrome);

        GUIAnchor thisAnchor = GetComponent<GUIAnchor>();
        // Both slides use the anchor's position and height at InitMenu time: opening moves from
        // (x, height) to (x, -y), and closing does the reverse.
        openingAnim = new GUIAnchorSlideAnimation(
            thisAnchor,
            new Vector2(thisAnchor.position.x, thisAnchor.height),
            new Vector2(thisAnchor.position.x, -thisAnchor.position.y),
            openDuration
        );
        closingAnim = new GUIAnchorSlideAnimation(
            thisAnchor,
            new Vector2(thisAnchor.position.x, -thisAnchor.position.y),
            new Vector2(thisAnchor.position.x, thisAnchor.height),
            closeDuration
        );
    }

    public void Init () {
        UILabel t = simpleMsgItemTemplate.GetComponent<SimpleMsgItem>().msg;
        // The template's label is shared through ChatUtil and its text processed.
        // ChatMenuMediator.OnOpen calls Init before loading any messages.
        ChatUtil.simpleMsgLable = t;
        ChatUtil.simpleMsgLable.ProcessText();

        lblFilter.text = DI18n.T("button.filter");
        InitListView();
    }

    private void InitListView () {
        msgList.getItemHandler = GetItem;
        msgList.returnItemHandler = ReturnItem;
        msgList.getItemCountHandler = GetItemCount;
        msgList.getItemHeightHandler = GetItemHeight;
        msgList.updateItemDataHandler = UpdateItemData;
    }

    public void InitChatMsg (Dictionary<int, S.RpChatMessage> allMsg) {
        msgs.Clear();
        List<KeyValuePair<int, S.RpChatMessage>> msgsList = new List<KeyValuePair<int, S.RpChatMessage>>(allMsg);
        // A stable sort by sendAt keeps messages with equal times in the order the dictionary
        // listed them.
        Utils.StableSort(msgsList, (a, b) => (int)(a.Value.sendAt - b.Value.sendAt));
        foreach (KeyValuePair<int, S.RpChatMessage> m in msgsList) {
            msgs.Add(new SimpleMsgVO(ChatUtil.GetSimpleMsg(m.Value)));
        }
        msgList.ReloadData();
    }

    public void AddMsg (S.RpChatMessage msg) {
        msgs.Add(new SimpleMsgVO(ChatUtil.GetSimpleMsg(msg)));
        msgList.ReloadData();
        // ResetPosition after each addition brings the newest message into view.
        msgList.ResetPosition();
    }



    // Custom ListView Function
    private GameObject GetItem (int index) {
        GameObject go = null;
        // Reuses rows handed back by ReturnItem before instantiating a new copy of the template.
        if (mPool.Count > 0) {
            go = mPool.Dequeue();
        } else {
            go = Instantiate(simpleMsgItemTemplate) as GameObject;
        }
        go.SetActive(true);
        return go;
    }

    private void ReturnItem (GameObject item, int index) {
        item.SetActive(false);
        mPool.Enqueue(item);
    }

    private int GetItemCount () {
        return msgs == null ? 0 : msgs.Count;
    }

    private float GetItemHeight (int index) {
        // Index 0 is the newest message: with 5 messages it maps to msgs[4]. Each wrapped line
        // adds mItemHeight, so 2 lines give 68.
        return msgs[msgs.Count - 1 - index].lines * mItemHeight;
    }

    private void UpdateItemData (GameObject item, int index) {
        SimpleMsgItem smsgItem = item.GetComponent<SimpleMsgItem>();
        smsgItem.SetData(msgs[msgs.Count - 1 - index].msg);
    }

    private static int Compare (KeyValuePair<int, S.RpChatMessage> a, KeyValuePair<int, S.RpChatMessage> b) {
        return (int) (a.Value.sendAt - b.Value.sendAt);
    }
}
