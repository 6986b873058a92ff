/*
 * Connects the cloud mask view to events. StartGlobalCloudMask starts one cover and registers a
 * listener for each uncover event in the argument. It ends the mask once the last pending event is
 * received and passes the optional predicate. Only one cover may run at a time; isRunning is
 * cleared by the appended onFinishUncover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CloudMaskArg
{
	public Action onStartCover;
	public Action onFinishCover;
	public Action onStartUncover;
	public Action onFinishUncover;
	public IEnumerator underCoverCor;
	public List<EventId> uncoverEventIds = new List<EventId>();
	public Predicate<object> uncoverPredicate;

	public EventId uncoverEventId
	{
		get
		{
			// An empty list reads as EventId.None.
			return uncoverEventIds.Count > 0 ? uncoverEventIds[0] : EventId.None;
		}
		set
		{
			// Setting a single event replaces any list built before.
			uncoverEventIds.Clear();
			uncoverEventIds.Add(value);
		}
	}
}

public class GlobalCloudMaskMediator : Mediator<GlobalCloudMask>
{
	private bool isRunning = false;
	private List<EventId> pendingUncoverEvts = new List<EventId>();
	private bool uncoverTriggered = false;

	public override void OnRegister()
	{
		base.OnRegister();

		AddListener(EventId.StartGlobalCloudMask, (param) =>
		{
			StartGlobalCloudMask(param as CloudMaskArg);
		});
	}

	private void StartGlobalCloudMask(CloudMaskArg arg)
	{
		if (isRunning)
		{
			Debug.LogError("Trying to start cloud cover while it's busy!");
			return;
		}

		arg.onFinishUncover += () =>
		{
			isRunning = false;
		};

		isRunning = true;
		uncoverTriggered = false;
		View.StartMask(arg);

		Predicate<object> predicate = arg.uncoverPredicate;
		foreach (var evt in arg.uncoverEventIds)
		{
			pendingUncoverEvts.Add(evt);

			AddListener(evt, (param) =>
			{
				// The listener acts only when a single event remains pending. A predicate that
				// rejects the parameter leaves that listener in place for later deliveries.
				if (pendingUncoverEvts.Count == 1)
				{
					if (predicate == null || predicate(param))
					{
						predicate = null;
						uncoverTriggered = true;
						View.EndMask();
					}
				}
			});
		}
	}

	public override void OnEvent(EventId eventId, object param)
	{
		base.OnEvent(eventId, param);
		// Each uncover listener is removed after its first delivery; the last one stays until it
		// actually triggers the uncover.
		if (pendingUncoverEvts.Contains(eventId) && (pendingUncoverEvts.Count > 1 || uncoverTriggered))
		{
			RmListener(eventId);
			pendingUncoverEvts.Remove(eventId);
		}
	}
}
