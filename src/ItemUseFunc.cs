/*
 * Turns item uses into server requests: each helper fills a protobuf argument message, serializes
 * it with ProtoBuf's Serializer into a byte array, and passes it with an item name and count to
 * PlayerItemProxy.UseItem, or to BuyAndUseItem when isBuyAndUse is set. Success callbacks show
 * localized toasters built from GDS item parameters, or pan the map to the city's current
 * coordinates and play the relocation effect. Several helpers check game state first and show a
 * confirmation or error instead of sending, and the shield item can ask for a double confirmation
 * that carries the send action. A static table maps resource type values to the key fragments used
 * in resource toasters.
 */
using System;
using UnityEngine;
using GDSKit;
using proto_structs;
using System.Collections.Generic;
using ProtoBuf;
using System.IO;

public static class ItemUseFunc
{
    public const string SilverSpriteName = "item_less_silver";
    public const string FoodSpriteName = "item_less_food";
    public const string WoodSpriteName = "item_less_wood";
    public const string GeneralExpSpriteName = "item_exp_general";
    public const string PlayerExpSpriteName = "item_exp_player";
    public const string GoldSpriteName = "item_gold";
    /// <summary>
    /// RecallMarchItem and the item names from ReBuildOutCityItem onward are the names the helpers
    /// below send to the proxy.
    /// </summary>
    public const string RecallMarchItem = "marchcallback";
    public const string GloryIconName = "general_exploit";
    public const string VIPIconName = "general_exp";
    public const string ReBuildOutCityItem = "rebuild_secondary_city";
    public const string RELOCATE_CITY_ITEM = "advancedmovecity";
    public const string RANDOM_RELOCATE_CITY_ITEM = "randommovecity";
    public const string ALLIANCE_MOVECITY_ITEM = "alliance_movecity";

    /// <summary>
    /// Keys are ResourceType values as int, and values are suffixes for "common." localization
    /// keys. OnUseResourceItemSuccess indexes this table with parameter_1, so a value outside the
    /// four entries throws KeyNotFoundException.
    /// </summary>
    static Dictionary<int, string> ItemResourceName;
    static ItemUseFunc()
    {
        ItemResourceName = new Dictionary<int, string>();
        ItemResourceName.Add(Convert.ToInt32(ResourceType.RES_FOOD), "food");
        ItemResourceName.Add(Convert.ToInt32(ResourceType.RES_GOLD), "gold");
        ItemResourceName.Add(Convert.ToInt32(ResourceType.RES_WOOD), "wood");
        ItemResourceName.Add(Convert.ToInt32(ResourceType.RES_SILVER), "silver");
    }
    
    #region UseUtilItems
    /// <summary>
    /// Rebuilds the outer city at the given index.
    /// </summary>
    public static void DoRebuildOuterCity(int outerCityIndex,
                                          SatelliteCityType targetType, bool isBuyAndUse,
                                          SocketMgr.SuccessCallback sc, SocketMgr.FailCallbak fc)
    {
        // The current city's id is read from CityProxy at call time.
        var arg = new RebuildSatelliteCityItemArgs();
        arg.cityId = App.ProxyMgr.CityProxy.city.id;
        arg.satelliteCityPos = outerCityIndex;
        arg.satelliteCityType = targetType;
        // ToArray copies the serialized bytes, so the proxy receives a standalone array while the
        // stream is disposed after the call.
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            // isBuyAndUse selects BuyAndUseItem instead of UseItem; the name, count 1, payload and
            // callbacks are the same either way.
            if (isBuyAndUse)
            {
                App.ProxyMgr.PlayerItemProxy.BuyAndUseItem(ReBuildOutCityItem, 1, stream.ToArray(),  sc, fc);
            }
            else
            {
                App.ProxyMgr.PlayerItemProxy.UseItem(ReBuildOutCityItem, 1, stream.ToArray(),  sc, fc);
            }
        }
    }

    /// <summary>
    /// Relocates the city to the target position.
    /// </summary>
    public static void DoRelocateCity(uint x, uint y, bool isBuyAndUse,
                                      SocketMgr.SuccessCallback sc, SocketMgr.FailCallbak fc)
    {
        var arg = new RelocateItemArgs();
        arg.cityId = App.ProxyMgr.CityProxy.city.id;
        // The coordinates are sent as given, with no range check here.
        arg.x = x;
        arg.y = y;
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            if (isBuyAndUse)
            {
                App.ProxyMgr.PlayerItemProxy.BuyAndUseItem(RELOCATE_CITY_ITEM, 1, stream.ToArray(), sc, fc);
            }
            else
            {
                App.ProxyMgr.PlayerItemProxy.UseItem(RELOCATE_CITY_ITEM, 1, stream.ToArray(), sc, fc);
            }
        }
    }

    /// <summary>
    /// Do the random relocate city
    /// </summary>
    private static void doRandomRelocateCity(SocketMgr.SuccessCallback sc, SocketMgr.FailCallbak fc)
    {
        var arg = new RandomLocateItemArgs();
        arg.cityId = App.ProxyMgr.CityProxy.city.id;
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            // This path only uses an owned item; random relocation has no buy path.
            App.ProxyMgr.PlayerItemProxy.UseItem(RANDOM_RELOCATE_CITY_ITEM, 1, stream.ToArray(), sc, fc);
        }
    }

    public static void DoRandomRelocateCity(SocketMgr.SuccessCallback scb)
    {
        string toaster;
        // If the precondition fails, the key returned through the out parameter is translated and
        // shown, and nothing is sent.
        if (!GameUtils.CanDoRandomRelocate(out toaster))
        {
            App.GUIMgr.OpenConfirmation(DI18n.T(toaster));
        }
        else
        {
            SocketMgr.SuccessCallback successCb = () =>
            {
                // The caller's callback runs first, and the coordinate is read inside the
                // callback, so it reflects the city's position when the success arrives rather
                // than when the call was made.
                if (scb != null)
                    scb();

                var cityCoord = App.ProxyMgr.CityProxy.city.Coord();
                Dictionary<string, object> dictTemp = new Dictionary<string, object>();
                GDSKit.item gdsItem = GDSKit.item.GetInstance(RANDOM_RELOCATE_CITY_ITEM);
                // item_name is added only when the GDS entry exists; otherwise the text is
                // translated without it.
                if (gdsItem != null)
                {
                    dictTemp.Add("item_name", ItemVO.getName(gdsItem));
                }
                var toasterCon = DI18n.T("toaster.item_randommovecity_used", dictTemp);
                // The relocation effect and the toaster wait until the map has moved to the
                // coordinate.
                App.ProxyMgr.MapProxy.MoveTo(cityCoord, () => {
                    App.TaskMgr.Exec(MapView.Current.RelocateEffectCor(cityCoord));
                    App.GUIMgr.ShowTextToaster(toasterCon);
                });
            };

            // The failure callback is empty, so this helper shows nothing on failure.
            SocketMgr.FailCallbak failCb = () =>
            {

            };
            doRandomRelocateCity(successCb, failCb);
        }
    }

    public static void DoBeginAllianceMoveCity(SocketMgr.SuccessCallback scb)
    {
        // Without an alliance, no request is sent. The error shows when server time has not passed
        // canJoinAllianceAt (for example, now 900 against 1000) or when
        // checkAllianceGuideWhenMoveCityFail returns false; when that check returns true, no
        // dialog is opened here.
        if (!App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            var nowTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            var canJoinTime = (ulong)App.ProxyMgr.PlayerProxy.player.canJoinAllianceAt;
            if (nowTime <= canJoinTime)
            {
                var errormsg = DI18n.T("errors.not_in_alliance.cannot_use_item");
                App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, errormsg);
            }
            else if (!App.ProxyMgr.AllianceProxy.checkAllianceGuideWhenMoveCityFail())
            {
                var errormsg = DI18n.T("errors.not_in_alliance.cannot_use_item");
                App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, errormsg);
            }

            return;
        }

        SocketMgr.SuccessCallback successCb = () =>
        {
            // Unlike the random relocation, the coordinate is read before the caller's callback
            // runs.
            var cityCoord = App.ProxyMgr.CityProxy.city.Coord();
            if (scb != null)
                scb();

            App.ProxyMgr.MapProxy.MoveTo(cityCoord, () => {
                App.TaskMgr.Exec(MapView.Current.RelocateEffectCor(cityCoord));
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.alliance_movecity"));
            });
        };

        SocketMgr.FailCallbak failCb = () =>
        {

        };

        // The dialog supplies a player id, and only then is the item request sent through
        // OnAllianceMoveCityBegin.
        Action<string> callback = (string player_id)=>{
            OnAllianceMoveCityBegin(player_id,successCb,failCb);
        };
        App.GUIMgr.OpenDialog(GUIDialogId.AllianceMoveCityDialog, callback);
    }

    private static void OnAllianceMoveCityBegin(string player_id, SocketMgr.SuccessCallback sc, SocketMgr.FailCallbak fc)
    {
        // The argument carries only the chosen player id, with no city id, unlike the city helpers
        // above.
        var arg = new AllianceMoveCityItemArgs();
        arg.playerId = player_id;
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            App.ProxyMgr.PlayerItemProxy.UseItem(ALLIANCE_MOVECITY_ITEM, 1, stream.ToArray(), sc, fc);
        }
    }

    public static void DoUseDefenseItem(string itemName)
    {
        // The checks run in order, and each can stop the use. A running shield at least as long as
        // the item's rejects it. Any own attack march under way also rejects it. A hostile march
        // toward the city, or a shorter running shield, asks for a confirmation before sending.
        item gdsItem = item.GetInstance(itemName);
        string itemNameCon = ItemVO.getName(gdsItem);

        // 提示玩家正在使用的保护罩时间大于等于保护罩道具时间
        // 提示玩家已经处于安全保护状态中。取消使用道具
        long serverTime = Convert.ToInt64(App.ProxyMgr.ApplicationProxy.CurrentServerTime);
        long timeRemain = App.ProxyMgr.CityProxy.city.defenseUntil - serverTime;
        // parameter_1 is divided by 1000 before being compared with timeRemain. For example,
        // parameter_1 28800000 gives 28800: a timeRemain of 30000 is rejected, 10000 leads to the
        // replace prompt, and 0 or less counts as no shield.
        if (timeRemain > 0 && timeRemain >= gdsItem.parameter_1 / 1000)
        {
            Dictionary<string, object> dictTemp = new Dictionary<string, object>();
            dictTemp.Add("item_name", itemNameCon);
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.protection_rejection", dictTemp));
            return;
        }
        // 检测，玩家自己的城市，是否有行军进攻
        foreach (KeyValuePair<string, MarchVO> pair in App.ProxyMgr.MarchProxy.Marches)
        {
            MarchVO marchVO = pair.Value;
            // Only PVP and resource attack marches count, and only while marching, in battle,
            // waiting or encamped.
            bool subMarchCheck = (marchVO.MarchInfo.subMarchType == MarchSubType.PVP_MARCH || marchVO.MarchInfo.subMarchType == MarchSubType.RES_ATTACK_MARCH);
            bool statusCheck = (marchVO.MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_MARCHING ||
                                marchVO.MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_BATTLE ||
                                marchVO.MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_WAITING ||
                                marchVO.MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_ENCAMP);
            if (subMarchCheck && statusCheck)
            {
                Dictionary<string, object> dictTemp = new Dictionary<string, object>();
                dictTemp.Add("item_name", itemNameCon);
                App.GUIMgr.OpenConfirmation(DI18n.T("popup.cannot_use_protection", dictTemp));
                return;
            }
        }

        // 查看是否有敌对方的行军
        // 有的话，提醒玩家，使用保护罩后，对方将失去已有目标
        // 是否保护，是通过 defenseUntil - 现在时间，最后大于 0 来进行判断
        // 如果这个时间，大于玩家当前可以使用的时间，说明已经被保护了
        // 如果时间结果是正数，并且小于玩家当前可以使用的时间，就可以转换保护罩
        bool isAttacking = false;
        // Only hostile marches that are still marching set isAttacking, and the loop stops at the
        // first one.
        foreach (var proMarch in App.ProxyMgr.MarchProxy.AttackerMarches)
        {
            MarchVO marchVO = proMarch.Value;
            bool subMarchCheck = marchVO.IsHostileToCityMarch();
            bool statusCheck = (marchVO.MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_MARCHING);
            if (subMarchCheck && statusCheck)
            {
                isAttacking = true;
                break;
            }
        }

        bool toChangeProtection = false;
        if (timeRemain > 0 && timeRemain < gdsItem.parameter_1 / 1000)
        {
            toChangeProtection = true;
        }

        // The send is deferred so it can run directly or be handed to a confirmation dialog; its
        // failure callback is null.
        System.Action toDoUse = () => {
            var arg = new DefenseItemArgs();
            arg.cityId = App.ProxyMgr.CityProxy.city.id;
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize(stream, arg);
                App.ProxyMgr.PlayerItemProxy.UseItem(itemName, 1, stream.ToArray(),
                    () => {
                        Dictionary<string, object> dictTemp = new Dictionary<string, object>();
                        dictTemp.Add("item_name", itemNameCon);
                        var toasterCon = DI18n.T("toaster.item_protection_used", dictTemp);
                        App.GUIMgr.ShowTextToaster(toasterCon);
                    }, null);
            }
        };

        // An incoming attack takes priority, so at most one prompt is shown even when a shorter
        // shield is also running.
        if (isAttacking)
        {
            Dictionary<string, object> dictTemp = new Dictionary<string, object>();
            dictTemp.Add("item_name", itemNameCon);
            Tupple<string, Action> arg = new Tupple<string, Action>(DI18n.T("popup.end_enemy_march", dictTemp), toDoUse);
            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, arg);
        }
        else if (toChangeProtection)
        {
            Dictionary<string, object> dictTemp = new Dictionary<string, object>();
            dictTemp.Add("item_name", itemNameCon);
            Tupple<string, Action> arg = new Tupple<string, Action>(DI18n.T("popup.item_proteciton.replace", dictTemp), toDoUse);
            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, arg);
        }
        else
        {
            toDoUse();
        }
    }

    private static void OnUseResourceItemSuccess(item item, int itemCnt)
    {
        // 资源道具使用成功
        // 提示玩家已获得的资源数量
        Dictionary<string, object> dictTemp = new Dictionary<string, object>();
        dictTemp.Add("item_quantity", itemCnt);
        dictTemp.Add("item_name", ItemVO.getName(item));
        // The amount shown is parameter_2 times the count, so 1000 per item used 3 times shows
        // 3000; parameter_1 selects the resource name.
        dictTemp.Add("parameter_2", item.parameter_2 * itemCnt);
        string resourceType = ItemResourceName[item.parameter_1];
        string resourceName = DI18n.T("common." + resourceType);
        dictTemp.Add("resourceType", resourceName);
        var toasterCon = DI18n.T("toaster.item_resource.used", dictTemp);
        App.GUIMgr.ShowTextToaster(toasterCon);
    }

    public static void UseResourceItem(item item, int itemCnt)
    {
        string itemName = item.item_name;
        var arg = new ResourceItemArgs();
        arg.cityId = App.ProxyMgr.CityProxy.city.id;
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            // The captured item and count feed the success toaster, so it reports what was
            // requested; failure passes null and shows nothing.
            App.ProxyMgr.PlayerItemProxy.UseItem(itemName, (uint)itemCnt, stream.ToArray(),
                ()=>{
                    OnUseResourceItemSuccess(item, itemCnt);
                }, null);
        }
    }
    
    private static void OnUseGeneralExpItemSuccess(item item, int itemCnt)
    {
        Dictionary<string, object> dictTemp = new Dictionary<string, object>();
        dictTemp.Add("item_quantity", itemCnt);
        dictTemp.Add("item_name", ItemVO.getName(item));
        // The value shown is parameter_1 times the count, so 500 per item used twice shows 1000.
        dictTemp.Add("parameter_1", item.parameter_1 * itemCnt);
        var toasterCon = DI18n.T("toaster.item_generalexp.used", dictTemp);
        App.GUIMgr.ShowTextToaster(toasterCon);
    }

    public static void UseGeneralExpItem(item item, int itemCnt)
    {
        string itemName = item.item_name;
        // EmptyItemArgs carries no fields, so the payload is only its empty serialized form.
        var arg = new EmptyItemArgs();
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            App.ProxyMgr.PlayerItemProxy.UseItem(itemName, (uint)itemCnt, stream.ToArray(),
                ()=>{
                    OnUseGeneralExpItemSuccess(item, itemCnt);
                }, null);
        }
    }
    
    private static void OnUseGeneralGrowthPointItemSuccess(item item, int itemCnt)
    {
        Dictionary<string, object> dictTemp = new Dictionary<string, object>();
        dictTemp.Add("item_quantity", itemCnt);
        dictTemp.Add("item_name", ItemVO.getName(item));
        dictTemp.Add("parameter_1", item.parameter_1 * itemCnt);
        // Builds the same toaster as the experience item, with a different localization key.
        var toasterCon = DI18n.T("toaster.item_generalenhance.used", dictTemp);
        App.GUIMgr.ShowTextToaster(toasterCon);
    }
    public static void UseGeneralGrowthPointItem(item item, int itemCnt)
    {
        string itemName = item.item_name;
        var arg = new EmptyItemArgs();
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            App.ProxyMgr.PlayerItemProxy.UseItem(itemName, (uint)itemCnt, stream.ToArray(),
                ()=>{
                    OnUseGeneralGrowthPointItemSuccess(item, itemCnt);
                }, null);
        }
    }
    #endregion
    
    public static void DoCallBackMarchTeam(string marchTeamId,
                                           bool isBuyAndUse,
                                           SocketMgr.SuccessCallback scb,
                                           SocketMgr.FailCallbak fcb)
    {
        // Sends the march team id for the recall item; isBuyAndUse chooses between BuyAndUseItem
        // and UseItem as in the other buy-capable helpers.
        var arg = new RecallMarchItemArgs();
        arg.marchTeamId = marchTeamId;
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, arg);
            if (isBuyAndUse)
            {
                App.ProxyMgr.PlayerItemProxy.BuyAndUseItem(RecallMarchItem, 1, stream.ToArray(), scb, fcb);
            }
            else
            {
                App.ProxyMgr.PlayerItemProxy.UseItem(RecallMarchItem, 1, stream.ToArray(), scb, fcb);
            }
        }
    }
}
