/*
 * Wraps the native Android platform SDK for login, language, store purchases and native alert
 * dialogs. Outgoing calls go through CallNative helpers: void variants are queued on the Android
 * UI thread, while generic variants block on the calling thread for the native return value. Login
 * data arrives through the callback proxy registered by Rampup and is kept in the static
 * platformData, which later product and support calls read. Native dialogs are tracked in
 * nativeAlerts by confirmType from the moment they are shown until the native side reports the
 * button result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using proto_structs;
using UnityEngine;

public partial class WELTEVELPlatformDelegate
{
    // C# Message/Object --imply--> String --pass--> JSON object --imply--> Message/Object(containing typed values)

    #region Constants

        // Platform confirmation result code
        private const string RESULT_OK = "OK";
        /// <summary>
        /// These two strings are sent along with every dialog and compared against the result the
        /// native side reports back; any other result makes OnConfirmationResult throw.
        /// </summary>
        private const string RESULT_CANCEL = "CANCEL";

    #endregion

        /// <summary>
        /// Reads false until ProxyMgr and its ApplicationProxy exist, so dialogs raised during
        /// early startup are shown in English.
        /// </summary>
        private static bool IsChineseLocale {
            get {
                return null != App.ProxyMgr
                    && App.ProxyMgr.ApplicationProxy != null
                    && App.ProxyMgr.ApplicationProxy.IsChineseLocale;
            }
        }

    #region Native Ugly APIs

        // Naive
        private static void CallNative(string funcName) {
            // Fire-and-forget: the call is queued on the Android UI thread and this method returns
            // before it runs.
            AndroidBridge.DispatchToAndroidUIThread(() => {
                AndroidBridge.ActivityClassCaller.CallStatic(funcName);
            });
        }

        // Synchronous call with blocking return
        // Using with caution!
        //      - Latency issue
        //      - Deadlock issue
        private static T CallNative<T>(string funcName) {
            // This call is meant on thread with UnityEntryActivity EXCLUSIVELY
            return AndroidBridge.ActivityClassCaller.CallStatic<T>(funcName);
        }

        /// <summary>
        /// Arguments are converted in place, so an explicit array passed by the caller has its
        /// contents overwritten.
        /// </summary>
        private static void CallNativeWithArgs(string funcName, params string[] args) {
            for (int i = 0; i < args.Length; ++i) {
                args[i] = AndroidBridge.CommutableStringParameter(args[i]);
            }
            AndroidBridge.DispatchToAndroidUIThread(() => {
                AndroidBridge.ActivityClassCaller.CallStatic(
                    funcName, AndroidBridge.WrapCSharpStringArgs(args));
            });
        }

        /// <summary>
        /// Unlike the void overload, this one runs on the calling thread and blocks until the
        /// native method returns.
        /// </summary>
        private static T CallNativeWithArgs<T>(string funcName, params string[] args) {
            // Refer to the non-templated version of this method
            for (int i = 0; i < args.Length; ++i) {
                args[i] = AndroidBridge.CommutableStringParameter(args[i]);
            }
            return AndroidBridge.ActivityClassCaller.CallStatic<T>(
                funcName, AndroidBridge.WrapCSharpStringArgs(args));
        }

    #endregion

    #region Refined Tidy APIs

        // Copnfigure callback mechanism from native to managed(unity)
        public static void Rampup() {
            // Native-to-managed callbacks, including login data and dialog results, go through the
            // UnityCallback proxy registered here, so none arrive before this runs.
            AndroidBridge.ActivityClassCaller.CallStatic("gaeaplatformSetUnityCaller", new UnityCallback());
        }

        // 1.0.2 Non-trivial lifeshit - NULL cond check
        public static PlatformUserData platformData;

        public static bool IsInited = false;

        /*
         * official language code for android sdk
         * -zh-cn Simplified Chinese
         * -zh-tw Traditional Chinese
         * -ja-JP Japanese
         * -ko-KR Korean
         * -en Anything else
        */
        public static string GetCompatibleLanguage(Locale locale) {
            // Locale.JA maps to "ja-JP", and any locale not listed maps to "en"; SetLanguage and
            // CallZendesk both send this code.
            if (locale == Locale.ZS) {
                return "zh-cn";
            } else if (locale == Locale.ZT) {
                return "zh-tw";
            } else if (locale == Locale.JA) {
                return "ja-JP";
            } else if (locale == Locale.KO) {
                return "ko-KR";
            } else {
                return "en";
            }
        }

        // 1.3.0 Callback on language preference switch
        public static void SetLanguage(Locale locale) {
            CallNativeWithArgs("gaeaplatformSetLanguage", GetCompatibleLanguage(locale));
        }

        public static void OpenUserCenter(string playerId, string serverId)
        {
            // The native method takes the server id first and the player id second, the reverse of
            // this method's parameter order.
            CallNativeWithArgs("gaeaplatformOpenUserCenter", serverId, playerId);
        }

        // This API is Android-specific
        public static string GetGoogleAdvertisingId() {
            // Blocks on the calling thread until the native side returns the id string.
            return CallNative<string>("GetAdvertisingId");
        }

        /// <summary>
        /// Filled by SavePlatformLoginData; each bool is true only when its JSON field is exactly
        /// "1".
        /// </summary>
        public class PlatformUserData {
            public string userType;
            public bool isActivated;
            public string weltevelNickName;
            public bool isGoogleplay;
            public bool isNewUser;
            public bool isNeedBind;
            public string sign;
            public string weltevelId;
            public string weltevelName;
        }

        // Hijack CK#18113, 18114
        public static void OnSwitchAccountRequest() {
            // Raised when a manual login reports a different user id. The dialog key
            // "SwitchGoogleplayAccount" means a second request while the dialog is open is dropped
            // by NativeAlert. Confirming restarts the app only when a user is already loaded,
            // meaning the switch happened in-game.
            String msg = IsChineseLocale ?
                "已检测到新的Google账号，您确定要切换账号吗？" :
                "New Google Account detected. Are you sure you want to switch accounts?";
            NativeAlertChoice(
                new NativeAlertDlgParam(
                    string.Empty, msg, "SwitchGoogleplayAccount") {
                        confirmCallback = () => {
                                // Cleared first so that the next manual login data is saved as
                                // fresh data instead of being compared with the old weltevelId.
                                ClearPlatformLoginData();
                                CallNative("gaeaplatformPerformSwitchAccount");
                                // This would only happened if we switched account in-game
                                if(null != App.ProxyMgr
                                    && App.ProxyMgr.ApplicationProxy != null
                                    && App.ProxyMgr.ApplicationProxy.user != null) {
                                    App.Restart();
                                }
                            },
                            cancelCallback = () => {
                                // Reports the declined switch back to the native side.
                                CallNative("gaeaplatformCancelSwitchAccount");
                            }
                    }
            );
        }

        //Ensure LoginFailed callback mutual-exclued from PerformSwitchAccount
        public static void OnGoogleplayLoginFailed(string reason) {
            // All four failure reasons share one retry dialog, and confirming restarts the native
            // login.
            switch (reason) {
                case "Failed_Connection":
                case "Failed_GetPlayer":
                case "Failed_Excetpion":
                case "Failed_Others":
                    {
                        String msg = IsChineseLocale ?
                            "登录Google账号失败，重新登录？" :
                            "Failed to log in to Google Account. Please log in again.";
                        NativeAlertChoice(
                            new NativeAlertDlgParam(
                                string.Empty, msg, "RetryGoogleplayLogin") {
                                confirmCallback = () => {
                                    CallNative("gaeaplatformGoogleplayLogin");
                                },
                                cancelCallback = () => { }
                            });
                    }
                    break;
                case "Failed_Canceled":
                    // DO NOTHING HERE - Exactly redundant(equiv to cancelCallback)
                    break;
                // Never encounter this case, default/pragmatic fallback
                default:
                    break;
            }
        }

        // Deserialize platform login data and populate into platformData. The jsonData may
        // contain duplicate key like the following. Last one will be the one used.
        // {"user_id":"100000000000000000","user_name":"player@mail.example","user_type":"gs"}
        private static void SavePlatformLoginData(string userType, string jsonData)
        {
            // Every key read below must exist in the JSON, or the dictionary indexer throws
            // KeyNotFoundException; a flag such as "0" or "true" yields false.
            Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            platformData = new PlatformUserData()
            {
                userType = userType,
                isActivated = dict["activated"].Equals("1") ? true : false,
                weltevelNickName = dict["expand_user_name"],
                isGoogleplay = dict["is_gs"].Equals("1") ? true : false,
                isNewUser = dict["is_newuser"].Equals("1") ? true : false,
                isNeedBind = dict["need_bind"].Equals("1") ? true : false,
                sign = dict["sign"],
                weltevelId = dict["user_id"],
                weltevelName = dict["user_name"],
            };
        }

        private static void ClearPlatformLoginData() {
            platformData = null;
        }

        /// <summary>
        /// All fields are copied as raw strings from the native product JSON.
        /// </summary>
        public class GoogleProductItem
        {
            public string productId;
            public string currencyType;
            public string amount;
            public string price;
            public string title;
            public string productType;
            public string description;
        }

        public static List<GoogleProductItem> RetrieveGoogleProductList()
        {
            Utils.AssertNotNull(platformData);
            // Runs synchronously, so the product list is ready on return; platformData must
            // already be set by a login callback.
            string unicodeEscapedJson = CallNative<string>("gaeaplatformGetPurchaseItemListJSON"); // ipml for managed-callable
            Dictionary<string, Dictionary<string, string>> products =
                JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(unicodeEscapedJson);
            List<GoogleProductItem> googleProductItemList = new List<GoogleProductItem>();
            // The outer keys are ignored, and each inner object must carry all seven fields read
            // below; for example {"a":{"Sku":"x",...}} gives one item whose productId is "x".
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in products)
            {
                GoogleProductItem product = new GoogleProductItem();
                product.productId = entry.Value["Sku"];
                product.amount = entry.Value["PayAmount"];
                product.currencyType = entry.Value["PayCurrency"];
                product.description = entry.Value["Description"];
                product.price = entry.Value["Price"];
                product.productType = entry.Value["Type"];
                product.title = entry.Value["Title"];
                googleProductItemList.Add(product);
            }
            return googleProductItemList;
        }

        // extension=authenticator(weltevelId):serverId:payMethodId:price:sandboxInfo:retries
        public static void Purchase(GoogleProductItem pi, string serverId, string extension = "")
        {
            // 1.2.10 support client-embedded payload
            CallNativeWithArgs("gaeaplatformPurchase", pi.productId, pi.title, serverId, extension);
        }

        /// <summary>
        /// Holds dialogs waiting for a native result, keyed by confirmType, which allows at most
        /// one open dialog per type.
        /// </summary>
        static Dictionary<string, NativeAlertDlgParam> nativeAlerts = new Dictionary<string, NativeAlertDlgParam>();

        /// <summary>
        /// Button labels are fixed by locale when the object is built, and the callbacks are set
        /// through object initializers.
        /// </summary>
        public class NativeAlertDlgParam
        {
            public string title;
            public string message;
            public string confirmType;
            public string confirmStr;
            public string cancelStr;
            public System.Action confirmCallback;
            public System.Action cancelCallback;

            public NativeAlertDlgParam(string title, string message, string confirmType) {
                this.title = title;
                this.message = message;
                this.confirmType = confirmType;
                bool islang = IsChineseLocale;
                confirmStr = islang ? "好的" : "Ok";
                cancelStr = islang ? "取消" : "Cancel";
            }
        }

        public static bool NativeAlertChoice(NativeAlertDlgParam arg) {
            // The style string ("two" here, "one" for NativeAlertConfirm) is passed as the first
            // native argument.
            return NativeAlert(arg, "two");
        }

        public static bool NativeAlertConfirm(NativeAlertDlgParam arg) {
            return NativeAlert(arg, "one");
        }

        static private bool NativeAlert(NativeAlertDlgParam arg, string style)
        {
            // A second dialog with a pending confirmType is not shown and returns false; for
            // example, two "PlatformFailure" alerts produce only one dialog until it is answered.
            if (nativeAlerts.ContainsKey(arg.confirmType))
            {
                return false;
            }

            nativeAlerts.Add(arg.confirmType, arg);
            // The native side returns confirmType together with RESULT_OK or RESULT_CANCEL through
            // OnConfirmationResult, which removes the entry added above.
            CallNativeWithArgs("popupNativeConfirmation",
                    style, arg.title, arg.message, arg.confirmStr, arg.cancelStr, arg.confirmType, RESULT_OK, RESULT_CANCEL);
            return true;
        }

    #endregion
}
