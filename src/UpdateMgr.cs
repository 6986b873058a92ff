/*
 * Posts a HeartBeat event once a second and calls every delegate registered through AddUpdate each
 * frame until removed or cleared.
 */
using UnityEngine;

public class UpdateMgr : MonoBehaviour
{
	public delegate void UpdateDelegate();

	private event UpdateDelegate					UpdateHandler;

	private void Start ()
	{
		// Calls HeartbeatInvoker by name, first at once and then every second.
		this.InvokeRepeating ("HeartbeatInvoker", 0f, 1f);
	}

	private void HeartbeatInvoker ()
	{
		App.EventMgr.Post (EventId.HeartBeat, null);
	}

	private void Update ()
	{
		if (UpdateHandler != null)
		{
			UpdateHandler ();
		}
	}

	public void AddUpdate (UpdateDelegate updater)
	{
        UpdateHandler += updater;
	}

	public void RmvUpdate (UpdateDelegate updater)
	{
		UpdateHandler -= updater;
	}

	public void ClearAll()
	{
		// Drops every subscriber at once.
		UpdateHandler = null;
	}
}
