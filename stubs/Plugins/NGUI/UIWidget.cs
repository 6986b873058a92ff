// Stand-in for NGUI's UIWidget: size, pivot, colour, alpha and depth of a UI element; on change it refills its
// geometry lists through OnFill (for subclasses that build shapes) but draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public delegate void OnDimensionsChanged();
	public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols);

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;

	public OnDimensionsChanged onChange;
	public OnPostFillCallback onPostFill;

	public bool autoResizeBoxCollider = false;

	// True when the geometry must be filled again.
	[System.NonSerialized] public bool mChanged = true;
	// The vertices, uvs and colours of the last fill.
	[System.NonSerialized] public UIGeometry geometry = new UIGeometry();

	[System.NonSerialized] UIPanel mPanel;

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int v = Mathf.Max(value, minWidth);
			if (mWidth == v) return;
			mWidth = v;
			OnDimensionsChange();
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int v = Mathf.Max(value, minHeight);
			if (mHeight == v) return;
			mHeight = v;
			OnDimensionsChange();
		}
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	void OnDimensionsChange()
	{
		MarkAsChanged();
		if (autoResizeBoxCollider) ResizeCollider();
		if (onChange != null) onChange();
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor == value) return;
			mColor = value;
			MarkAsChanged();
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a == value) return;
			mColor.a = value;
			MarkAsChanged();
		}
	}

	public bool isVisible { get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; } }

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth == value) return;
			mDepth = value;
			MarkAsChanged();
		}
	}

	// Changing the pivot keeps the widget where it is on screen: the transform moves to the new pivot point.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = localCorners[0];
			mPivot = value;
			Vector3 after = localCorners[0];
			Transform t = cachedTransform;
			t.localPosition += t.localRotation * Vector3.Scale(before - after, t.localScale);
			MarkAsChanged();
			if (onChange != null) onChange();
		}
	}

	// Changing the raw pivot leaves the transform alone, so the rectangle moves.
	public Pivot rawPivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			mPivot = value;
			MarkAsChanged();
			if (onChange != null) onChange();
		}
	}

	// Where the pivot sits in the rectangle: (0,0) bottom-left, (1,1) top-right.
	public Vector2 pivotOffset { get { return GetPivotOffset(mPivot); } }

	public static Vector2 GetPivotOffset(Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom) v.x = 0.5f;
		else if (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) v.x = 1f;
		if (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right) v.y = 0.5f;
		else if (pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) v.y = 1f;
		return v;
	}

	// Bottom-left, top-left, top-right, bottom-right, in the widget's own space.
	public override Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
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

	// x0, y0, x1, y1 of the rectangle that is filled.
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		set
		{
			if (mMat == value) return;
			mMat = value;
			MarkAsChanged();
		}
	}

	public virtual Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : null; }
		set { throw new System.NotSupportedException(GetType().Name + " has no texture of its own"); }
	}

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(cachedTransform);
			return mPanel;
		}
		set { mPanel = value; }
	}

	// Centre of the rectangle in world space.
	public Vector3 worldCenter
	{
		get
		{
			Vector3[] c = worldCorners;
			return (c[0] + c[2]) * 0.5f;
		}
	}

	public override void ParentHasChanged()
	{
		base.ParentHasChanged();
		mPanel = null;
	}

	public virtual void MarkAsChanged() { mChanged = true; }

	public void SetDirty() { MarkAsChanged(); }

	// Sizes the widget to its content; plain widgets only round their position.
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		t.localPosition = pos;
		t.localScale = new Vector3(Mathf.Sign(t.localScale.x), Mathf.Sign(t.localScale.y), 1f);
	}

	// Fits a BoxCollider on the object to the widget's rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		mPanel = null;
		MarkAsChanged();
	}

	protected override void Update()
	{
		base.Update();
		if (mStarted && mChanged) UpdateGeometry();
	}

	// Refills the geometry lists; a widget that cannot be seen gets none.
	public bool UpdateGeometry()
	{
		mChanged = false;
		geometry.Clear();
		if (!isVisible) return false;
		OnFill(geometry.verts, geometry.uvs, geometry.cols);
		return geometry.hasVertices;
	}

	// Adds the widget's vertices (four per quad), uvs and colours. Plain widgets have none.
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
}
