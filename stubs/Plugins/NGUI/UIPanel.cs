// Stand-in for NGUI's UIPanel: depth, alpha, sorting order and the clip region (base region, offset, softness) of a
// group of widgets; answers visibility against the clip region and tells onClipMove when the offset moves. No draw calls.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	// Enabled panels, by depth.
	public static List<UIPanel> list = new List<UIPanel>();

	public OnClippingMoved onClipMove;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	// Centre x, y and size x, y of the clip region, before the offset.
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth == value) return;
			mDepth = value;
			SortPanels();
		}
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	// The clip region moved by the offset; an unclipped panel covers the screen.
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	// The visible size: the clip region less its softness, or the screen in UI units.
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None)
			return new Vector2(mClipRange.z - mClipSoftness.x * 2f, mClipRange.w - mClipSoftness.y * 2f);
		Vector2 size = NGUITools.screenSize;
		UIRoot root = NGUITools.FindInParents<UIRoot>(cachedTransform);
		if (root != null) size *= root.GetPixelSizeAdjustment(Mathf.RoundToInt(size.y));
		return size;
	}

	// Sets the clip region from its centre and size.
	public void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x, y, Mathf.Max(2f, width), Mathf.Max(2f, height));
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = cachedTransform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	// Whether a world point shows: the panel is seen and the point is inside the clip region.
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f) return false;
		if (mClipping == UIDrawCall.Clipping.None) return true;
		Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
		Vector4 r = finalClipRegion;
		return p.x >= r.x - 0.5f * r.z && p.x <= r.x + 0.5f * r.z && p.y >= r.y - 0.5f * r.w && p.y <= r.y + 0.5f * r.w;
	}

	// Marks every widget under the panel as changed.
	public void RebuildAllDrawCalls()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.MarkAsChanged();
	}

	public void Refresh() { RebuildAllDrawCalls(); }

	public void SetDirty() { RebuildAllDrawCalls(); }

	// The widgets below look for their panel again.
	public override void ParentHasChanged()
	{
		base.ParentHasChanged();
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.ParentHasChanged();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!list.Contains(this)) list.Add(this);
		SortPanels();
	}

	protected override void OnDisable()
	{
		list.Remove(this);
		base.OnDisable();
	}

	protected virtual void OnDestroy() { list.Remove(this); }

	static void SortPanels()
	{
		list.Sort((a, b) => a.mDepth.CompareTo(b.mDepth));
	}
}
