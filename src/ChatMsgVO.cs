/*
 * Wraps a chat message for the full chat list, counting its wrapped lines with ChatUtil's system
 * or chat label and recording whether sending succeeded.
 */
using proto_structs;


public class ChatMsgVO {

    public RpChatMessage vo;
    public int lines = 1;
    public bool isSuccess = true;

    public ChatMsgVO (RpChatMessage vo, bool isSuccess = true) {
        this.vo = vo;

        string lineBuf;
        if (ChatUtil.IsSystem(vo)) {
            ChatUtil.systemLable.Wrap(vo.chatMessage, out lineBuf);
        } else {
            ChatUtil.chatLable.Wrap(vo.chatMessage, out lineBuf);
        }
        lines = lineBuf.Split('\n').Length;

        this.isSuccess = isSuccess;
    }
}
