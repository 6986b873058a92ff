/*
 * Forwards the Main object's Unity update, pause, quit and GUI callbacks to App's static handlers.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
	void Update()
	{
		App.Update();
	}
	
	void LateUpdate()
	{
		App.LateUpdate();
	}
	
	void OnApplicationPause(bool ispause)
	{
		App.OnApplicationPause(ispause);
	}
	
	void OnApplicationQuit()
	{
		App.OnApplicationQuit();
	}
	
	void OnGUI()
	{
		App.OnGUI();
	}
}
