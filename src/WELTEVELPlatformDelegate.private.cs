/*
 * Receives callbacks from the native platform SDK and routes them back into
 * WELTEVELPlatformDelegate. Init and login failures show a one-button dialog that quits; login
 * data is saved or compared for account switches; purchase results go to the payment proxy; dialog
 * results run the stored callback on the main thread. The file also builds the support-desk
 * request from loaded player data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;
using Newtonsoft.Json;

public partial class WELTEVELPlatformDelegate
{   // CALLBACK<N->Y>
    #region file:GooglePlayPasswordlessSDK.cs

    /// <summary>
    /// The native side calls these methods by name through the Java interface, so names and string
    /// parameters must match it.
    /// </summary>
    private class UnityCallback : AndroidJavaProxy
    {
        public UnityCallback() : base("drarinor.game.thrones.kingdoms.IUnityCaller"){}

        /// <summary>
        /// Both failure handlers reuse the key "PlatformFailure", so a second failure while the
        /// dialog is open shows nothing new.
        /// </summary>
        public void OnPlatformSDKInitFailed(string reason) {
            DebugLogger.LogError("OnPlatformSDKInitFailed : " + reason);
            String msg = IsChineseLocale ?
                    "网络错误，请稍后重试" : "Connection failed, please try again later.";
            NativeAlertConfirm(new NativeAlertDlgParam(
                string.Empty, msg, "PlatformFailure") {
                confirmCallback = () => {
                    Application.Quit();
                }
            });
        }
        public void OnPlatformSDKLoginFailed(string reason) {
            DebugLogger.LogError("OnPlatformSDKLoginFailed : " + reason);
            String msg = IsChineseLocale ?
                    "网络错误，请稍后重试" : "Connection failed, please try again later.";
            NativeAlertConfirm(new NativeAlertDlgParam(
                string.Empty, msg, "PlatformFailure") {
                confirmCallback = () => {
                    Application.Quit();
                }
            });
        }

        // reason="Failed_Canceled","Failed_Excetpion","Failed_Connection","Failed_GetPlayer","Failed_Others"
        public void OnGoogleplayLoginFailed(string reason) {
            WELTEVELPlatformDelegate.OnGoogleplayLoginFailed(reason);
        }
        /// <summary>
        /// Default login data always replaces whatever platformData held.
        /// </summary>
        public void OnPlatformSDKDefaultLoginData(string userType, string jsonData) {
            WELTEVELPlatformDelegate.SavePlatformLoginData(userType, jsonData);
        }
        public void OnPlatformSDKManualLoginData(string userType, string jsonData) {
            // Only the first manual login is stored; later ones are compared by user_id alone, and
            // a different id raises the switch dialog while platformData stays unchanged.
            if (WELTEVELPlatformDelegate.platformData == null)
                WELTEVELPlatformDelegate.SavePlatformLoginData(userType, jsonData);
            else {
                Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
                string manualWeltevelId = dict["user_id"];
                if (!manualWeltevelId.Equals(WELTEVELPlatformDelegate.platformData.weltevelId)) {
                    WELTEVELPlatformDelegate.OnSwitchAccountRequest();
                }
            }
        }

        public void OnPlatformSDKPurchaseSuccess(string googleItemId) {
            App.ProxyMgr.PaymentProxy.PurchaseFinish(googleItemId);
        }

        /// <summary>
        /// Only the item id is forwarded; the reason string is dropped.
        /// </summary>
        public void OnPlatformSDKPurchaseFailed(string googleItemId, string reason) {
            App.ProxyMgr.PaymentProxy.PurchaseCancelOrFail(googleItemId);
        }

        public void OnConfirmationResult(string confirmType, string confirmResult) {
            WELTEVELPlatformDelegate.OnConfirmationResult(confirmType, confirmResult);
        }
    }
    #endregion

    #region file:NativeMessageSystem.cs

        /// <summary>
        /// The entry is removed before the callback is queued, freeing the key for a new dialog,
        /// and callbacks are handed to the main-thread task queue instead of running on the calling
        /// thread.
        /// </summary>
        static public void OnConfirmationResult(string confirmType, string result)
        {
            Utils.Assert(nativeAlerts.ContainsKey(confirmType), string.Empty);
            NativeAlertDlgParam param = nativeAlerts[confirmType];
            nativeAlerts.Remove(confirmType);
            if (RESULT_OK.Equals(result))
            {
                if (param.confirmCallback != null)
                {
                    App.TaskMgr.AddMainThreadTasks(param.confirmCallback);
                }
            }
            else if (RESULT_CANCEL.Equals(result))
            {
                if (param.cancelCallback != null)
                {
                    App.TaskMgr.AddMainThreadTasks(param.cancelCallback);
                }
            }
            else
            {
                // Reached with the entry already removed, so the stored callbacks are discarded.
                throw new NotSupportedException();
            }
        }

    #endregion

        /// <summary>
        /// Needs the player, the application user and platformData to be loaded, and blocks until
        /// the native side returns.
        /// </summary>
        public static bool CallZendesk() {
            RpPlayer player = App.ProxyMgr.PlayerProxy.player;
            string createdTime = TranslatePlayerCreateAt(player.createAt);
            string language = GetCompatibleLanguage(App.ProxyMgr.ApplicationProxy.ApplicationLocale);
            string serverId = player.realmId.ToString();
            string playerName = player.name;
            string vipLevel = App.ProxyMgr.ApplicationProxy.user.totalCharge.ToString();
            return CallNativeWithArgs<bool>("gaeaplatformCallZendesk",
                platformData.weltevelId, createdTime, language, serverId, playerName, vipLevel
            );
        }

        private static string TranslatePlayerCreateAt(long createAt) {
            DateTime dt = Utils.UnixTimeToDateTime(createAt);
            // Produces month, day and year with no separator, padded to 2, 2 and 4 digits, so
            // month 3 and day 5 begin "0305".
            return string.Format("{0:D2}", dt.Month) + string.Format("{0:D2}", dt.Day) + string.Format("{0:D4}", dt.Year);
        }


}
