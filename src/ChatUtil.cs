/*
 * Static helpers that turn chat messages into display strings. They decide whether a message is a
 * system message or the local player's, and prefix text with colour tags in square brackets,
 * looked up by channel type name or SELF. The label fields are shared and must be assigned before
 * they are used, as SimpleMsgVO does.
 */
using System.Text;
using System.Collections.Generic;
using daldemex = proto_structs;

public class ChatUtil
{
    public static UILabel simpleMsgLable;
    public static UILabel chatLable;
    public static UILabel systemLable;
    static Dictionary<string, int> keywordMap;

    public static bool IsSystem(daldemex.RpChatMessage vo)
    {
        // Either the system flag or the system channel type makes a message a system message.
        return vo.system || vo.chatChannelType == daldemex.ChatChannelType.CH_SYSTEM;
    }

    public static bool IsMine(daldemex.RpChatMessage vo)
    {
        // An empty sender id never counts as the local player's, even when the player id is also
        // empty.
        return !string.IsNullOrEmpty(vo.playerId) &&
               vo.playerId == App.ProxyMgr.PlayerProxy.playerId;
    }

    /// <summary>
    /// Builds the colour tag, the localized channel name (key chat.channel. plus the lower-case
    /// type), an optional [tag], the name and a colon, then the text. For example, another player's
    /// realm line starts with [2C7FC5].
    /// </summary>
    public static string GetSimpleMsg(daldemex.RpChatMessage msg)
    {
        StringBuilder colorString = new StringBuilder();
        if (IsMine(msg))
        {
            colorString.Append(GetColor("SELF"));
        }
        else
        {
            colorString.Append(GetColor(msg.chatChannelType.ToString()));
        }
        colorString.Append(DI18n.T("chat.channel." + msg.chatChannelType.ToString().ToLower()));
        if (!string.IsNullOrEmpty(msg.playerInfo.allianceTag))
        {
            colorString.Append("[");
            colorString.Append(msg.playerInfo.allianceTag);
            colorString.Append("]");
        }
        colorString.Append(msg.playerInfo.playerName).Append(":");

        // Text from other players outside the system channel gets its own colour tag; the local
        // player's text and system text keep the prefix colour.
        if (msg.chatChannelType != daldemex.ChatChannelType.CH_SYSTEM && !IsMine(msg))
        {
            colorString.Append("[FFF8CA]");
        }
        colorString.Append(msg.chatMessage);
        return colorString.ToString();
    }

    public static string GetColoredName(daldemex.RpChatMessage msg)
    {
        StringBuilder colorString = new StringBuilder();
        if (IsMine(msg))
        {
            colorString.Append(GetColor("SELF"));
        } 
        else
        {
            colorString.Append(GetColor(msg.chatChannelType.ToString()));
        }
        if (!string.IsNullOrEmpty(msg.playerInfo.allianceTag))
        {
            colorString.Append("[");
            colorString.Append(msg.playerInfo.allianceTag);
            colorString.Append("]");
        }
        colorString.Append(msg.playerInfo.playerName);     
        return colorString.ToString();
    }

    /// <summary>
    /// An unknown key gives an empty string, so no colour tag is added.
    /// </summary>
    public static string GetColor(string key)
    {
        switch (key)
        {
            case "CH_SYSTEM": return "[F91700]";
            case "CH_REALM": return "[2C7FC5]";
            case "CH_CAMP": return "[C65B2E]";
            case "CH_ALLIANCE": return "[29B844]";
            case "SELF": return "[C6B036]";
            case "FULL_WORDS": return "[F91700]";
            default:
                return string.Empty;
        }
    }
}
