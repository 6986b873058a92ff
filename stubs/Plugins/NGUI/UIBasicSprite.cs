// Stand-in for NGUI's UIBasicSprite: the sprite kinds, fill and flip settings shared by UISprite and UITexture;
// its fill is one quad (cut by the fill amount for horizontal and vertical fills).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1.0f;
	[SerializeField] protected bool mInvert = false;
	[SerializeField] protected Flip mFlip = Flip.Nothing;

	// Outer and inner (inside the border) uv rectangles of the current sprite.
	[System.NonSerialized] protected Rect mInnerUV = new Rect();
	[System.NonSerialized] protected Rect mOuterUV = new Rect();

	public virtual Type type
	{
		get { return mType; }
		set { if (mType != value) { mType = value; MarkAsChanged(); } }
	}

	public Flip flip
	{
		get { return mFlip; }
		set { if (mFlip != value) { mFlip = value; MarkAsChanged(); } }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { if (mFillDirection != value) { mFillDirection = value; MarkAsChanged(); } }
	}

	// Clamped to 0..1.
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val) { mFillAmount = val; MarkAsChanged(); }
		}
	}

	public bool invert
	{
		get { return mInvert; }
		set { if (mInvert != value) { mInvert = value; MarkAsChanged(); } }
	}

	public virtual float pixelSize { get { return 1f; } }

	// The outer uv rectangle as x0, y0, x1, y1, swapped on the flipped axes.
	public virtual Vector4 drawingUVs
	{
		get
		{
			switch (mFlip)
			{
				case Flip.Horizontally: return new Vector4(mOuterUV.xMax, mOuterUV.yMin, mOuterUV.xMin, mOuterUV.yMax);
				case Flip.Vertically: return new Vector4(mOuterUV.xMin, mOuterUV.yMax, mOuterUV.xMax, mOuterUV.yMin);
				case Flip.Both: return new Vector4(mOuterUV.xMax, mOuterUV.yMax, mOuterUV.xMin, mOuterUV.yMin);
				default: return new Vector4(mOuterUV.xMin, mOuterUV.yMin, mOuterUV.xMax, mOuterUV.yMax);
			}
		}
	}

	// The widget colour with the alpha it finally shows with.
	public Color32 drawingColor
	{
		get
		{
			Color c = mColor;
			c.a = finalAlpha;
			return c;
		}
	}

	protected void SimpleFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Rect outer, Rect inner)
	{
		mOuterUV = outer;
		mInnerUV = inner;
		Vector4 v = drawingDimensions;
		Vector4 u = drawingUVs;
		if (mType == Type.Filled)
		{
			if (mFillAmount < 0.001f) return;
			if (mFillDirection == FillDirection.Horizontal)
			{
				if (mInvert) { v.x = v.z - (v.z - v.x) * mFillAmount; u.x = u.z - (u.z - u.x) * mFillAmount; }
				else { v.z = v.x + (v.z - v.x) * mFillAmount; u.z = u.x + (u.z - u.x) * mFillAmount; }
			}
			else if (mFillDirection == FillDirection.Vertical)
			{
				if (mInvert) { v.y = v.w - (v.w - v.y) * mFillAmount; u.y = u.w - (u.w - u.y) * mFillAmount; }
				else { v.w = v.y + (v.w - v.y) * mFillAmount; u.w = u.y + (u.w - u.y) * mFillAmount; }
			}
		}
		Color32 c = drawingColor;
		verts.Add(new Vector3(v.x, v.y));
		verts.Add(new Vector3(v.x, v.w));
		verts.Add(new Vector3(v.z, v.w));
		verts.Add(new Vector3(v.z, v.y));
		uvs.Add(new Vector2(u.x, u.y));
		uvs.Add(new Vector2(u.x, u.w));
		uvs.Add(new Vector2(u.z, u.w));
		uvs.Add(new Vector2(u.z, u.y));
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
	}
}
