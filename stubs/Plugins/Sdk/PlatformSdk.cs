// Stand-in for the platform sign-in SDK's Java side: when the game hands it its callback
// (gaeaplatformSetUnityCaller), it signs this device in as a guest and reports the login data back.
// No account service is here; the guest id is the device id. Its store lists the products that the game's
// payment table (data/gds/payment.csv) names by store id, and no purchase is ever paid: each ends through the
// game's failure callback. Its support screen (Zendesk) is not here either: the call is logged with the data it got.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class PlatformSdk
{
	// Called once by the host, before the game starts.
	public static void Install()
	{
		AndroidJavaObject.Native = Call;
	}

	static AndroidJavaProxy s_Caller;

	static object Call(string method, object[] args)
	{
		if (method == "gaeaplatformSetUnityCaller" && args.Length == 1 && args[0] is AndroidJavaProxy caller)
		{
			s_Caller = caller;
			string id = SystemInfo.deviceUniqueIdentifier;
			var data = new Dictionary<string, string>
			{
				{ "user_id", id }, { "user_name", "guest" }, { "expand_user_name", "guest" }, { "sign", id },
				{ "activated", "1" }, { "is_gs", "0" }, { "is_newuser", "0" }, { "need_bind", "0" },
			};
			caller.Invoke("OnPlatformSDKDefaultLoginData", new object[] { "guest", JsonSerializer.Serialize(data) });
		}
		if (method == "gaeaplatformGetPurchaseItemListJSON")
			return JsonSerializer.Serialize(Products());
		// (productId, title, serverId, extension) as one string[]: unpaid.
		if (method == "gaeaplatformPurchase" && args.Length == 1 && args[0] is string[] item && s_Caller != null)
		{
			Debug.Log("store: " + item[0] + " not paid");
			s_Caller.Invoke("OnPlatformSDKPurchaseFailed", new object[] { item[0], "Failed_Canceled" });
		}
		// (user id, created MMDDYYYY, language, server, lord's name, VIP) as one string[].
		if (method == "gaeaplatformCallZendesk" && args.Length == 1 && args[0] is string[] user)
			Debug.Log("support: " + string.Join(", ", user));
		return null;
	}

	// The store's products, by sku: each google_play_store_id of the payment table, at its price_rmb.
	static Dictionary<string, Dictionary<string, string>> Products()
	{
		var list = new Dictionary<string, Dictionary<string, string>>();
		string file = Path.Combine(Application.streamingAssetsPath, "gds", "payment.csv");
		if (!File.Exists(file)) return list;
		string[] lines = File.ReadAllLines(file);
		var head = new List<string>(lines[0].Split(','));
		int sku = head.IndexOf("google_play_store_id"), price = head.IndexOf("price_rmb");
		for (int i = 1; i < lines.Length; i++)
		{
			string[] row = lines[i].Split(',');
			if (row.Length <= sku || row[sku] == "" || list.ContainsKey(row[sku])) continue;
			list[row[sku]] = new Dictionary<string, string>
			{
				{ "Sku", row[sku] }, { "PayAmount", row[price] }, { "PayCurrency", "CNY" }, { "Description", "" },
				{ "Price", "CNY " + row[price] }, { "Type", "inapp" }, { "Title", row[sku] },
			};
		}
		return list;
	}
}
