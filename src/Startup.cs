/*
 * On Awake, enters the StartUp status only while the status machine is still at None.
 */
using UnityEngine;

public class Startup : MonoBehaviour
{
	void Awake ()
	{
		if (GStatusMgr.Instant.CurrentStatus == GStatusId.None)
		{
			GStatusMgr.Instant.EnterStatus(GStatusId.StartUp);
		}
	}
}
