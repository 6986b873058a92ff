/*
 * Lays out one row of the full chat list from a ChatMsgVO, either as a system notice or as a
 * player bubble with head, camp flag, VIP level, alliance banner and timestamp. Player rows are
 * mirrored: the local player's messages anchor to the right with their own colors and arrow, while
 * others anchor to the left. Rows are reused, so SetData resets the parts it toggles. The camp
 * flag's anchor type records which orientation a row already has. Clicking the head calls the
 * handler given to AddListeners with the sender's id.
 */
using System;
using UnityEngine;
using S = proto_structs;


public class ChatItem : MonoBehaviour {

    public GameObject chatContent;
    public GameObject systemContent;
    public GameObject rootAnchor;
    public UILabel senderName;
    public UILabel msg_chat;
    public UISprite campFlag;
    public UISprite senderHead;
    public UILabel timestamp_chat;
    public GUIAnchor textBg_chat;
    public GameObject textBgArrow_chat_my;
    public GameObject textBgArrow_chat_nomy;
    public UIButton btnResend;
    public GameObject allianceBannerAnchor;
    public UILabel lblVIPlevel;
    public UISprite sprVIP;
    public UISprite sprGloryIcon;
    public GameObject senderNameBasePos;
    public GameObject senderNameOffsetPos;

    public UILabel msg_system;
    public UILabel timestamp_system;
    public GUIAnchor textBg_system;

    /// <summary>
    /// Bubble text and background colors for the local player's messages; the general pair is used
    /// for everyone else.
    /// </summary>
    public Color myTextColor;
    public Color myMsgColor;
    public Color generalTextColor;
    public Color generalMsgColor;
    /// <summary>
    /// Made from bannerTemplate the first time this row needs a banner, then reused.
    /// </summary>
    private AllianceBanner banner;
    public AllianceBanner bannerTemplate;

    /// <summary>
    /// Exposed through vo so the mediator's resend can find the message behind a clicked row.
    /// </summary>
    private ChatMsgVO mVO;
    private Action<string> mPlayerClickedHandler;
    /// <summary>
    /// Sender of the last player message set on this row, passed to the click handler.
    /// </summary>
    private string mPlayerId;



    // Property
    public ChatMsgVO vo {
        get {
            return mVO;
        }
    }



    // Public
    public void AddListeners (Action<string> playerClickHandler) {
        mPlayerClickedHandler = playerClickHandler;

        // Assigned with = rather than +=, so calling again replaces the handler instead of
        // stacking it.
        UIEventListener.Get(senderHead.gameObject).onClick = OnPlayerIconClicked;
    }

    public void SetData (ChatMsgVO chatMsgVO) {
        // Hidden first because only the other-player branch turns it back on, so a reused row does
        // not keep an earlier glory icon.
        sprGloryIcon.gameObject.SetActive(false);

        mVO = chatMsgVO;
        S.RpChatMessage vo = chatMsgVO.vo;
        GUIAnchor thisAnchor = GetComponent<GUIAnchor>();

        if (ChatUtil.IsSystem(vo)) {
            chatContent.SetActive(false);
            systemContent.SetActive(true);

            msg_system.text = ChatUtil.GetSimpleMsg(vo);
            timestamp_system.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(vo.sendAt));

            // The background is the printed text width plus 20, and the row is the label height
            // plus 20. For example, text 300 wide and 40 high gives a 320-wide background in a
            // 60-high row.
            textBg_system.Width = msg_system.printedSize.x + 20;
            thisAnchor.Size = new Vector2(thisAnchor.Width, msg_system.height + 20);
        } else {
            mPlayerId = vo.playerId;
			lblVIPlevel.text = App.ProxyMgr.VIPProxy.VIPLevel(vo.playerInfo.vipExperience).ToString();
            // Failed sends show the resend button.
            btnResend.gameObject.SetActive(!chatMsgVO.isSuccess);
            chatContent.SetActive(true);
            systemContent.SetActive(false);

            msg_chat.text = vo.chatMessage;

            // The camp enum value indexes the CampIcon array.
            campFlag.spriteName = RankListProxy.CampIcon[(int)vo.playerInfo.camp];
            senderHead.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, vo.playerInfo.playerIcon);

            timestamp_chat.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(vo.sendAt));

            // Banner visibility set here can change below: own messages hide it, and other rows
            // use it to place the sender name.
            if (!string.IsNullOrEmpty(vo.playerInfo.allianceId)) {
                allianceBannerAnchor.SetActive(true);
                // The banner prefab is added at most once per row; later calls only update its
                // flag.
                if (banner == null) {
                    Utils.AddPrefab(bannerTemplate.gameObject, allianceBannerAnchor, Vector3.zero);
                    banner = allianceBannerAnchor.GetComponentInChildren<AllianceBanner>();
                }
                if (banner != null) {
                    banner.SetFlagStr(vo.playerInfo.allianceFlag);
                }
            } else {
                allianceBannerAnchor.SetActive(false);
            }

            // Single-line bubbles fit the text plus 20, while wrapped messages use a fixed 550
            // width. lines comes from ChatMsgVO's wrapping.
            if (chatMsgVO.lines == 1) {
                textBg_chat.Width = msg_chat.printedSize.x + 20;
            } else {
                textBg_chat.Width = 550;
            }

            // Row height is the message height plus 85, so text 40 high gives a 125-high row.
            thisAnchor.Size = new Vector2(thisAnchor.Width, msg_chat.height + 85);

            if (ChatUtil.IsMine(vo)) {
                // Own messages show no name or banner.
                senderName.text = string.Empty;
                allianceBannerAnchor.SetActive(false);

                GUIAnchor senderNameAnchor = senderName.GetComponent<GUIAnchor>();
                senderNameAnchor.Position = Vector2.zero;

                GUIAnchor msgAnchor = msg_chat.GetComponent<GUIAnchor>();
                msgAnchor.anchorType = GUIAnchor.AnchorType.RightTop;
                // A single line is right-aligned with its background pinned right. Wrapped text
                // stays left-aligned inside the fixed-width bubble.
                if (chatMsgVO.lines == 1) {
                    msg_chat.alignment = NGUIText.Alignment.Right;
                    textBg_chat.anchorType = GUIAnchor.AnchorType.RightTop;
                    textBg_chat.Position = new Vector2(10, textBg_chat.Position.y);
                } else {
                    msg_chat.alignment = NGUIText.Alignment.Left;
                }

                GUIAnchor flagAnchor = campFlag.GetComponent<GUIAnchor>();
                // Rows are reused, so if the anchors are already right-aligned the one-off mirror
                // layout below is skipped; the layouts are still forced before this early return.
                if (flagAnchor.anchorType == GUIAnchor.AnchorType.RightTop) {
                    thisAnchor.ForceUpdateLayouts(false);
                    return;
                }
                // Each offset below mirrors the other-player branch: head -15 against 15, root
                // -168 against 168, timestamp -5 against 5, background 10 against -10, and banner
                // -148 against 198.
                flagAnchor.anchorType = GUIAnchor.AnchorType.RightTop;
                senderHead.GetComponent<GUIAnchor>().anchorType = GUIAnchor.AnchorType.RightTop;
                senderHead.GetComponent<GUIAnchor>().Position = new Vector2(-15, 0);

                GUIAnchor thisAnchorRoot = rootAnchor.GetComponent<GUIAnchor>();
                thisAnchorRoot.anchorType = GUIAnchor.AnchorType.RightTop;
                thisAnchorRoot.Position = new Vector2(-168, thisAnchorRoot.Position.y);

                senderName.alignment = NGUIText.Alignment.Right;

                GUIAnchor timestampAnchorChat = timestamp_chat.GetComponent<GUIAnchor>();
                timestampAnchorChat.anchorType = GUIAnchor.AnchorType.LeftBottom;
                timestampAnchorChat.Position = new Vector2(-5, 30);
                timestamp_chat.pivot = UIWidget.Pivot.TopRight;

                GUIAnchor bannerAnchor = allianceBannerAnchor.GetComponent<GUIAnchor>();
                bannerAnchor.anchorType = GUIAnchor.AnchorType.RightTop;
                bannerAnchor.Position = new Vector2(-148, bannerAnchor.position.y);

                // Colors and arrows are set only when the orientation changes; rows that return
                // early keep what they had.
                msg_chat.color = myTextColor;
                textBg_chat.GetComponent<UISprite>().color = myMsgColor;
                textBgArrow_chat_my.SetActive(true);
                textBgArrow_chat_nomy.SetActive(false);
            } else {
				// The glory icon shows only for a nonzero featsLevel.
				sprGloryIcon.gameObject.SetActive(vo.playerInfo.featsLevel != 0);
				sprGloryIcon.spriteName = (string)App.ProxyMgr.PlayerProxy.GetGloryDat("RankIconS", (int)vo.playerInfo.featsLevel);
                senderName.text = ChatUtil.GetColoredName(vo);

                GUIAnchor vipAnchor = sprVIP.GetComponent<GUIAnchor>();

                GUIAnchor senderNameAnchor = senderName.GetComponent<GUIAnchor>();

                // The name moves to the offset marker when a banner is shown, otherwise to the
                // base marker. The name, root and VIP anchors are then refreshed to pick up the
                // new position.
                if (allianceBannerAnchor.activeSelf) {
                    senderNameAnchor.Position = senderNameOffsetPos.transform.localPosition;
                } else {
                    senderNameAnchor.Position = senderNameBasePos.transform.localPosition;
                }

                GUIAnchor thisAnchorRoot = rootAnchor.GetComponent<GUIAnchor>();

                senderNameAnchor.UpdateToAnchor();
                thisAnchorRoot.UpdateToAnchor();
                vipAnchor.UpdateToAnchor();

                GUIAnchor flagAnchor = campFlag.GetComponent<GUIAnchor>();
                // The same early return as the own-message branch, keyed on LeftTop.
                if (flagAnchor.anchorType == GUIAnchor.AnchorType.LeftTop) {
                    thisAnchor.ForceUpdateLayouts(false);
                    return;
                }
                flagAnchor.anchorType = GUIAnchor.AnchorType.LeftTop;
                senderHead.GetComponent<GUIAnchor>().anchorType = GUIAnchor.AnchorType.LeftTop;
                senderHead.GetComponent<GUIAnchor>().Position = new Vector2(15, 0);

                thisAnchorRoot.anchorType = GUIAnchor.AnchorType.LeftTop;
                thisAnchorRoot.Position = new Vector2(168, thisAnchorRoot.Position.y);

                senderName.alignment = NGUIText.Alignment.Left;

                GUIAnchor msgAnchor = msg_chat.GetComponent<GUIAnchor>();
                msgAnchor.anchorType = GUIAnchor.AnchorType.LeftTop;
                msg_chat.alignment = NGUIText.Alignment.Left;


                GUIAnchor timestampAnchorChat = timestamp_chat.GetComponent<GUIAnchor>();
                timestampAnchorChat.anchorType = GUIAnchor.AnchorType.RightBottom;
                timestampAnchorChat.Position = new Vector2(5, 30);
                timestamp_chat.pivot = UIWidget.Pivot.TopLeft;

                textBg_chat.anchorType = GUIAnchor.AnchorType.LeftTop;
                textBg_chat.Position = new Vector2(-10, textBg_chat.Position.y);

                GUIAnchor bannerAnchor = allianceBannerAnchor.GetComponent<GUIAnchor>();
                bannerAnchor.anchorType = GUIAnchor.AnchorType.LeftTop;
                bannerAnchor.Position = new Vector2(198, bannerAnchor.position.y);

                msg_chat.color = generalTextColor;
                textBg_chat.GetComponent<UISprite>().color = generalMsgColor;
                textBgArrow_chat_my.SetActive(false);
                textBgArrow_chat_nomy.SetActive(true);
            }
        }

        // Reached by system rows and by player rows whose orientation was just switched.
        thisAnchor.ForceUpdateLayouts(false);
    }



    // Event Handler
    public void OnPlayerIconClicked (GameObject obj) {
        // Does nothing until AddListeners has set a handler.
        if (mPlayerClickedHandler != null) {
            mPlayerClickedHandler(mPlayerId);
        }
    }

}
