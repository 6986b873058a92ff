/*
 * Shifts target transforms sideways with device tilt to give a parallax effect. Start records each
 * target's local position and its depth in this object's space. Update averages the last ten
 * accelerometer samples and offsets each target by its depth times offsetRate times the averaged
 * tilt.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PerspectiveZoomManager : MonoBehaviour
{
	private class PerspectiveZoomItem
	{
		public Transform target;
		public Vector3 originLocalPosition;
		public float zDis;
	}

	public Transform[] targets;
	public float offsetRate;

	[Range(-1.0f, 1.0f)]
	public float x;

	[Range(-1.0f, 1.0f)]
	public float y;

	private List<PerspectiveZoomItem> items;
	private const int AccCacheCount = 10;
	private int accIndex = 0;
	private Vector3[] accCache = new Vector3[AccCacheCount];

	private void Start()
	{
		items = new List<PerspectiveZoomItem>();
		foreach(var t in targets)
		{
			if (t != null)
			{
				PerspectiveZoomItem item = new PerspectiveZoomItem();
				item.target = t;
				item.originLocalPosition = t.localPosition;
				item.zDis = transform.worldToLocalMatrix.MultiplyPoint(t.position).z;
				items.Add(item);
			}
		}
	}

	private void Update()
	{
		Vector3 curAcc = Input.acceleration;
		++accIndex;


		if (accIndex >= AccCacheCount)
		{
			accIndex = 0;
		}

		accCache[accIndex] = curAcc;
		Vector3 tgtAcc = Vector3.zero;

		for (int i = 0; i < AccCacheCount; ++i)
		{
			tgtAcc += accCache[i];
		}

		// The buffer starts as zeros, so the first nine frames blend the real samples with zeros.
		tgtAcc /= AccCacheCount;

		x = tgtAcc.x;
		y = tgtAcc.z;

		foreach(var item in items)
		{
			Vector3 pos = item.target.localPosition;
			// Example: zDis 2, offsetRate 0.5 and an averaged x of 0.3 give an x offset of 0.3
			// from the recorded position.
			pos.x = item.originLocalPosition.x + item.zDis * offsetRate * x;
			pos.y = item.originLocalPosition.y + item.zDis * offsetRate * y;
			item.target.localPosition = pos;
		}
	}
}
