/*
 * A scroll view whose bounds are whatever SetBounds last stored, and which calls an optional
 * callback after each base LateUpdate.
 */
using UnityEngine;
using System;

public class ScrollView : UIScrollView
{
	public Action onLateUpdate = null;

	public override Bounds bounds
	{
		get { return mBounds; }
	}

	public void SetBounds(Bounds bounds)
	{
		mBounds = bounds;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		if (onLateUpdate != null)
		{
			onLateUpdate();
		}
	}

}
