// Stand-in for the platform sign-in SDK's Java side: when the game hands it its callback
// (gaeaplatformSetUnityCaller), it signs this device in as a guest and reports the login data back.
// No account service is here; the guest id is the device id. Its store has no products to sell.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class PlatformSdk
{
	// Called once by the host, before the game starts.
	public static void Install()
	{
		AndroidJavaObject.Native = Call;
	}

	static object Call(string method, object[] args)
	{
		if (method == "gaeaplatformSetUnityCaller" && args.Length == 1 && args[0] is AndroidJavaProxy caller)
		{
			string id = SystemInfo.deviceUniqueIdentifier;
			var data = new Dictionary<string, string>
			{
				{ "user_id", id }, { "user_name", "guest" }, { "expand_user_name", "guest" }, { "sign", id },
				{ "activated", "1" }, { "is_gs", "0" }, { "is_newuser", "0" }, { "need_bind", "0" },
			};
			caller.Invoke("OnPlatformSDKDefaultLoginData", new object[] { "guest", JsonSerializer.Serialize(data) });
		}
		if (method == "gaeaplatformGetPurchaseItemListJSON")
			return "{}";
		return null;
	}
}
