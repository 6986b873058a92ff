/*
 * Login screen. SetData fills the server, FTE step, locale and device id fields from a ViewModel,
 * and Start fetches a list of docker server addresses in the background. The login button applies
 * the locale and FTE settings to the proxies, then passes the chosen address and device id to
 * hdlConnect. SetLoginStatus locks or unlocks the inputs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
 
public class LoginView : GUIDialog
{
    public class ViewModel
    {
        public List<string> ips;
        public int defaultIpIdx;
        public List<string> fteSavePoints;
        public string mobileId;
    }

	/// <summary>
	/// JSON shape of the docker server list response: an object with a "urls" string array.
	/// </summary>
	public class DockerServersResonseVO
	{
		public List<string> urls;
	}

	public delegate void EvtLogin(string ip, string mobileId);
	public UIPopupList popServerAddr;
	public UIPopupList popDockerAddr;
	public UIPopupList locales;
	public UIPopupList popFteSteps;
	public UIInput inpDeviceId;
	public UIButton btnLogin;
	public UILabel lblLoginStatus;
	public UILabel lblVersion;
	public UIToggle tglSkipFTE;
	public UIToggle tglUseDocker;
	public EvtLogin hdlConnect;
	private string DockerServersUrl = "http://" + AppEnv.ServerHost("203.0.113.6") + "/urls?project=throne&branch=master";

	public void SetData(ViewModel vm)
	{
        popServerAddr.items = vm.ips;
        // defaultIpIdx must be a valid index into ips, and fteSavePoints must not be empty, or
        // these lookups throw.
        popServerAddr.value = vm.ips[vm.defaultIpIdx];
        popFteSteps.items = vm.fteSavePoints;
        popFteSteps.value = vm.fteSavePoints[0];
        // Only the ZS and EN locales are offered, and the selection starts at the application's
        // current locale.
        locales.items = new List<string>() { proto_structs.Locale.ZS.ToString(), proto_structs.Locale.EN.ToString() };
        locales.value = App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString();
        inpDeviceId.value = vm.mobileId;

        lblVersion.text = "Version:" + AndroidBridge.GetAndroidVersionName();
	}

	public void SetLoginStatus(string loginStatus, bool canClick)
	{
		lblLoginStatus.text = loginStatus;
		popServerAddr.enabled = canClick;
		locales.enabled = canClick;
		inpDeviceId.enabled = canClick;
		btnLogin.isEnabled = canClick;
	}

	public void OnBtnLoginClicked()
	{
		// Enum.Parse throws if the popup text is not an exact member name, so the popup items must
		// match the enum names.
		var locale = (proto_structs.Locale)Enum.Parse(typeof(proto_structs.Locale), (locales.value));
		App.ProxyMgr.ApplicationProxy.ChangeLocale(locale);
		App.ProxyMgr.LoginProxy.SkipFTE = tglSkipFTE.value;
		App.ProxyMgr.LoginProxy.FteBeginSavePoint = (FTEStepSavePoint)Enum.Parse(typeof(FTEStepSavePoint), popFteSteps.value);
		var ip = popServerAddr.value;
		if (tglUseDocker.value)
		{
			ip = popDockerAddr.value;
			// For a docker entry like "abc:def", the last non-empty segment, "def", is kept as the
			// address.
			if (ip.Contains(":"))
			{
				var values = ip.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
				if (values.Length > 0)
				{
					ip = values[values.Length - 1];
				}
			}
		}
		var mobileId = inpDeviceId.value;
		if (hdlConnect != null)
		{
			hdlConnect(ip, mobileId);
		}
	}

	public void OnBtnClearLogFilesClicked()
	{
		App.DeleteAllLogFiles();
	}

	System.Collections.IEnumerator Start()
	{
		WWW www = new WWW(DockerServersUrl);
		yield return www;
		// A parse failure is swallowed and leaves the docker popup unchanged, and so does an empty
		// url list.
		if (www.text != null)
		{
			try
			{
				DockerServersResonseVO responseVO = JsonConvert.DeserializeObject<DockerServersResonseVO>(www.text);
				if (responseVO != null && responseVO.urls != null && responseVO.urls.Count > 0)
				{
					popDockerAddr.items = responseVO.urls;
					popDockerAddr.value = responseVO.urls[0];
				}
			}
			catch
			{
			}
		}
	}
}
