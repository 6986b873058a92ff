/*
 * Reports analytics events to the native Android SDK. Each Record method converts its values to
 * strings, with integers turned to text via ToString, and passes them with a fixed event name to
 * one shared invoker. That invoker sends everything through a single static Java entry point,
 * queued on the Android UI thread without waiting for a result.
 */
using System;
using System.Collections.Generic;

public class WELTEVELDataDelegate
{
    private const string ENTRYPOINT_NAME = "gaeadataDispatcher";

    // Invoke *STATIC* method supplied by WELTEVEL SDK without task-waiting
    private static void WELTEVELInvoker(string funcName, params string[] args)
    {
        // The event name goes first and the arguments follow in order, so RecordPlayerLogin("p1",
        // "r2", 15) sends ["player_login", "p1", "r2", "15"].
        var transportArgs = new string[args.Length + 1];
        transportArgs[0] = funcName;
        args.CopyTo(transportArgs, 1);
        for (int i = 0; i < transportArgs.Length; ++i)
        {
            // Every element, including the event name, is converted before the dispatch, so the
            // queued lambda captures only already-converted strings.
            transportArgs[i] = AndroidBridge.CommutableStringParameter(transportArgs[i]);
        }
        AndroidBridge.DispatchToAndroidUIThread(() => {
            AndroidBridge.ActivityClassCaller.CallStatic(
                ENTRYPOINT_NAME,
                AndroidBridge.WrapCSharpStringArgs(transportArgs));
        });
    }

    public static void RecordPlatformLogin(
        string weltevelId,
        string channel
    ){
        WELTEVELInvoker("platform_login", weltevelId, channel);
    }

    public static void RecordPlayerCreate(
        string playerId,
        string realmId
    ){
        WELTEVELInvoker("player_create", playerId, realmId);
    }

    public static void RecordPlayerLogin(
        string playerId,
        string realmId,
        int playerLevel
    ){
        WELTEVELInvoker("player_login", playerId, realmId, playerLevel.ToString());
    }

    public static void RecordPlayerLogout(
        string playerId
    ){
        WELTEVELInvoker("player_logout", playerId);
    }

    public static void RecordPlayerSetLevel(
        string playerId,
        int playerLevel
    ){
        WELTEVELInvoker("set_level", playerId, playerLevel.ToString());
    }

    public static void RecordRegisterRemoteNotificationId(string registeredId) {
        WELTEVELInvoker("register_device_token", registeredId);
    }

    public static void RecordCustomEvent(string content) {
        WELTEVELInvoker("custom_event", content);
    }
}
