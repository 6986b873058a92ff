// Stand-in for the iOS analytics SDK bridge: no SDK is here, so each event is only written to the log.
public class IOSGAEAHelper
{
	public static readonly IOSGAEAHelper WELTEVEL_SDK = new IOSGAEAHelper();

	public void AppStart(string channel) { Log("AppStart", channel); }
	public void Logout(string accountId) { Log("Logout", accountId); }
	public void WeltevelRegist(string accountId, string name, string realmId) { Log("Regist", accountId, name, realmId); }
	public void Login(string accountId, string name, string realmId, string level) { Log("Login", accountId, name, realmId, level); }

	static void Log(string evt, params string[] args)
	{
		UnityEngine.Debug.Log("[sdk] " + evt + " " + string.Join(",", args));
	}
}
