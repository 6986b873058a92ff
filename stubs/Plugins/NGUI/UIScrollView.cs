// Stand-in for NGUI's UIScrollView: content that moves inside its panel's clip region. Bounds of the child widgets,
// MoveRelative (content moves, clip offset follows), drag amounts, and momentum that dies down; no touch dragging.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	// How fast momentum dies down (per second).
	public float dampenStrength = 9f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	// Where the content sits after ResetPosition.
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	[System.NonSerialized] public Vector3 currentMomentum = Vector3.zero;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	// The box around the active child widgets, in the scroll view's space.
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = CalculateContentBounds();
			}
			return mBounds;
		}
	}

	Bounds CalculateContentBounds()
	{
		Transform t = cachedTransform;
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(false))
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 p = t.InverseTransformPoint(c);
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	public bool canMoveHorizontally
	{
		get
		{
			return movement == Movement.Horizontal || movement == Movement.Unrestricted ||
				(movement == Movement.Custom && customMovement.x != 0f);
		}
	}

	public bool canMoveVertically
	{
		get
		{
			return movement == Movement.Vertical || movement == Movement.Unrestricted ||
				(movement == Movement.Custom && customMovement.y != 0f);
		}
	}

	// The content is wider than the visible region.
	public virtual bool shouldMoveHorizontally
	{
		get
		{
			float size = bounds.size.x;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.x * 2f;
			return Mathf.RoundToInt(size - panel.width) > 0;
		}
	}

	public virtual bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.y * 2f;
			return Mathf.RoundToInt(size - panel.height) > 0;
		}
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	// Moves the content by this much; the clip offset moves the other way, so the clip region stays put on screen.
	public virtual void MoveRelative(Vector3 relative)
	{
		cachedTransform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	// Shows part of the content: x 0 is the left end, 1 the right end; y 0 the top, 1 the bottom.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			hx -= panel.clipSoftness.x;
			hy -= panel.clipSoftness.y;
		}
		float cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);

		Vector3 move = Vector3.zero;
		if (canMoveHorizontally) move.x = clip.x - cx;
		if (canMoveVertically) move.y = clip.y - cy;
		if (move.x != 0f || move.y != 0f) MoveRelative(move);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	// Back to the start: the content's contentPivot corner at the same corner of the clip region.
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		mCalculatedBounds = false;
		Vector2 pv = UIWidget.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		mCalculatedBounds = false;
	}

	// There are no scroll bars here; the bounds are taken again when asked.
	public void UpdateScrollbars() { UpdateScrollbars(true); }

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) InvalidateBounds();
	}

	// Stops a SpringPanel moving the content.
	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	protected virtual void LateUpdate()
	{
		if (currentMomentum.sqrMagnitude < 0.0001f) return;
		float delta = Time.deltaTime;
		MoveRelative(currentMomentum * delta);
		currentMomentum *= Mathf.Max(0f, 1f - dampenStrength * delta);
		if (onMomentumMove != null) onMomentumMove();
		if (currentMomentum.sqrMagnitude < 0.0001f)
		{
			currentMomentum = Vector3.zero;
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}
}
