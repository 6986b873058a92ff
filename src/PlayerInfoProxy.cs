/*
 * Handles player-profile traffic and player icon naming on the client. DoInit registers three
 * socket handlers and fills the default icon list. Each handler re-posts its server response as an
 * app event. The request methods send profile, rename, name-check and icon-change operations. The
 * static helpers build a saved icon string as "<part type>_<key>" and split it back apart, then
 * turn it into a sprite name by adding a prefix chosen by icon size and part type.
 */
using System;
using System.Collections.Generic;
using proto_structs;
using common;

public class PlayerInfoProxy : Proxy
{
    /// <summary>
    /// Separates the enum name from the icon key in saved icon strings; GetPlayerIconTypeAndKey
    /// splits on this same character.
    /// </summary>
    private const char PlayerIconSpacer = '_';
    /// <summary>
    /// Filled by InitDefaultIcon during DoInit and never cleared by DoDestroy, so each DoInit call
    /// appends the seven keys again.
    /// </summary>
    private List<string> _defaultIconList = new List<string>();

    public PlayerInfoProxy()
    {
    }

    public static ulong ReanmeCostGold
    {
        get
        {
            // Reads the config parameter on every access; ulong.Parse throws if the value is
            // missing or not a number.
            return ulong.Parse(GDSKit.parameter.GetInstance("gold_cost_by_change_name").parameter_value);
        }
    }

    #region Lifecycle

    public override void DoInit()
    {
        // Responses for these ids come back through the handlers below; DoDestroy must remove the
        // same handler delegates.
        App.SocketMgr.AddListener(ResponseId.PLAYER_DETAIL_INFO, OnRpPlayerInfo);
        App.SocketMgr.AddListener(ResponseId.PLAYER_SIMPLE_INFO, OnRpPlayerSimpleInfo);  
        App.SocketMgr.AddListener(ResponseId.CHECK_PLAYER_NAME, OnRpCheckPlayerName);
        InitDefaultIcon();
    }

    public override void DoDestroy()
    {
        App.SocketMgr.RmListener(ResponseId.PLAYER_DETAIL_INFO, OnRpPlayerInfo);
        App.SocketMgr.RmListener(ResponseId.PLAYER_SIMPLE_INFO, OnRpPlayerSimpleInfo);
        App.SocketMgr.RmListener(ResponseId.CHECK_PLAYER_NAME, OnRpCheckPlayerName);
    }
    #endregion

    #region NetworkHandler
    private void OnRpPlayerInfo(object rp)
    {
        // The "as" cast yields null for an unexpected payload type, and that null is posted as is.
        RpPlayerDetailInfo data = rp as RpPlayerDetailInfo;
        App.EventMgr.Post(EventId.PlayerDetailInfo, data);
    }

    private void OnRpPlayerSimpleInfo(object rp)
    {
        RpPlayerSimpleInfo data = rp as RpPlayerSimpleInfo;
        // Only the inner info object is posted, not the whole response, so subscribers of
        // PlayerSimpleInfo receive that inner type.
        App.EventMgr.Post(EventId.PlayerSimpleInfo, data.info);
    }

    private void OnRpCheckPlayerName(object rp)
    {
        RpCheckPlayerName data = rp as RpCheckPlayerName;
        // The result of CheckName arrives here and reaches the UI only through the PlayerNameCheck
        // event, since CheckName passes no callback.
        App.EventMgr.Post(EventId.PlayerNameCheck, data);
    }
    #endregion

    #region Request
    // 获取玩家详细信息
    public void GetPlayerDetailInfo(string playerId)
    {
        RqGetPlayerDetailInfo rq = RequestVO.Create<RqGetPlayerDetailInfo>();
        rq.playerId = playerId;
        // The sequence number from the request's rqData is passed along with the request object.
        App.SocketMgr.SendProto(RequestId.H_GET_PLAYER_DETAIL_INFO, rq.rqData.seqNum, rq);
    }

    public void GetPlayerSimpleInfo(string playerId)
    {
        RqGetPlayerDetailInfo rq = RequestVO.Create<RqGetPlayerDetailInfo>();
        rq.playerId = playerId;
        App.SocketMgr.SendProto(RequestId.H_GET_PLAYER_SIMPLE_INFO, rq.rqData.seqNum, rq, true, null);
    }

    public void Rename(string name, SocketMgr.SuccessCallback sc)
    {
        RqPlayerInfoOperation rq = RequestVO.Create<RqPlayerInfoOperation>();
        rq.type = PlayerInfoOperationType.CHANGE_PLAYER_NAME;
        rq.playerName = name;
        // The same operation request id serves rename, name check and icon change; the type field
        // selects which one the server performs.
        App.SocketMgr.SendProto(RequestId.H_PLAYER_INFO_OPERATION, rq.rqData.seqNum, rq, true, sc);
    }

    public void CheckName(string name)
    {
        RqPlayerInfoOperation rq = RequestVO.Create<RqPlayerInfoOperation>();
        rq.type = PlayerInfoOperationType.CHECK_PLAYER_NAME;
        rq.playerName = name;
        App.SocketMgr.SendProto(RequestId.H_PLAYER_INFO_OPERATION, rq.rqData.seqNum, rq);
    }

    public void ChangeIcon(string icon, SocketMgr.SuccessCallback sc)
    {
        RqPlayerInfoOperation rq = RequestVO.Create<RqPlayerInfoOperation>();
        rq.type = PlayerInfoOperationType.CHANGE_PLAYER_ICON;
        rq.playerIcon = icon;
        App.SocketMgr.SendProto(RequestId.H_PLAYER_INFO_OPERATION, rq.rqData.seqNum, rq, true, sc);
    }
    #endregion

    #region PlayerIcon
    public List<string> DefalutIconList
    {
        get
        {
            return _defaultIconList;
        }
    }
    private void InitDefaultIcon()
    {
        // The keys are bare suffixes; GetSystemIcon pairs the first one with the Defalut part
        // type.
        _defaultIconList.Add("01");
        _defaultIconList.Add("02");
        _defaultIconList.Add("03");
        _defaultIconList.Add("04");
        _defaultIconList.Add("05");
        _defaultIconList.Add("06");
        _defaultIconList.Add("07");
    }

    public static string GetHeadIconSpriteNamePrefix(PlayerIconPartType type)
    {
        //  玩家头像用  Misc Atlas  
        string spriteName = string.Empty;

        // Part types other than the two listed fall through and return the empty prefix.
        switch (type)
        {
            case PlayerIconPartType.Defalut:
                spriteName = "pla_Icon_";
                break;
            case PlayerIconPartType.General:
                spriteName = "gnr_icon_";
                break;
        }
        return spriteName;
    }

    public static string GetBustIconSpriteNamePrefix(PlayerIconPartType type)
    {
        // 玩家胸像用 document biz atlas

        string spriteName = string.Empty;
        switch (type)
        {
            case PlayerIconPartType.Defalut:
                spriteName = "pl_middle_";
                break;
            case PlayerIconPartType.General:
                spriteName = "gnr_middle_";
                break;
        }
        return spriteName;
    }

    public static string GetBustIconSPriteNamePrefix(PlayerIconPartType type)
    {
        return string.Empty;
    }


    // 组用于保存的icon name, key equal prefix
    public static string GetPlayerSaveIcon(PlayerIconPartType type, string iconKey)
    {
        // For example, (Defalut, "03") gives "Defalut_03", because the enum's ToString supplies
        // the type name.
        return type.ToString() + PlayerIconSpacer + iconKey;
    }

    // 反解
    public static void GetPlayerIconTypeAndKey(string saveIcon, out PlayerIconPartType type, out string iconKey)
    {
        // Split breaks on every spacer, but only the first piece is used as the type.
        string[] containers = saveIcon.Split(PlayerIconSpacer);
        Utils.Assert(containers.Length >= 2, "Player icon error:  " + saveIcon.ToLower());
        // Enum.Parse throws if the first piece is not a member name of PlayerIconPartType.
        type = (PlayerIconPartType)Enum.Parse(typeof(PlayerIconPartType), containers[0]);
        iconKey = saveIcon;
        // Removing the type name plus one spacer keeps everything after the first spacer, so
        // "General_a_b" yields the key "a_b" instead of just "a".
        iconKey = iconKey.Remove(0, containers[0].Length + 1);
    }

    public static string GetHeadIconSpriteName(PlayerIconPartType type, string iconKey)
    {
        return GetHeadIconSpriteNamePrefix(type) + iconKey;
    }

    public string GetPlayerIconSpriteName(PlayerIconType iconType, string saveIcon)
    {
        PlayerIconPartType tmpType;
        string tmpIconKey = string.Empty;
        GetPlayerIconTypeAndKey(saveIcon, out tmpType, out tmpIconKey);
        string spriteName = string.Empty;
        // For the saved icon "Defalut_03", Head gives "pla_Icon_03" and Middle gives
        // "pl_middle_03"; any other icon type returns the bare key "03".
        switch (iconType)
        {
            case PlayerIconType.Head:
                spriteName = GetHeadIconSpriteNamePrefix(tmpType);
                break;
            case PlayerIconType.Middle:
                spriteName = GetBustIconSpriteNamePrefix(tmpType);
                break;
            default:
                break;
        }
        return spriteName + tmpIconKey;
    }

    public static string GetCampSmallIcon(CampType camp)
    {
        // The camp enum's integer value is used directly as an index into RankListProxy.CampIcon.
        return RankListProxy.CampIcon[(int)camp];
    }

    public string GetSystemIcon()
    {
        // Gives "Defalut_01" once DoInit has filled the list; before that, indexing the empty list
        // throws.
        return PlayerInfoProxy.GetPlayerSaveIcon(PlayerIconPartType.Defalut, DefalutIconList[0]);
    }
    #endregion
}
