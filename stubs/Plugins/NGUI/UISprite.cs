// Stand-in for NGUI's UISprite: a sprite of an atlas chosen by name; fills one quad of its uvs, draws nothing.
using UnityEngine;

/// <summary>
/// Keeps an atlas and sprite name; the cached atlas entry is dropped whenever either changes and
/// looked up again on next use.
/// </summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	// The atlas entry of spriteName, looked up when needed.
	[System.NonSerialized] protected UISpriteData mSprite;

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { throw new System.NotSupportedException("A sprite takes its material from its atlas"); }
	}

	public override Texture mainTexture
	{
		get { return mAtlas != null ? mAtlas.texture : null; }
		set { throw new System.NotSupportedException("A sprite takes its texture from its atlas"); }
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas == value) return;
			mAtlas = value;
			mSprite = null;
			MarkAsChanged();
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName == value) return;
			mSpriteName = value;
			mSprite = null;
			MarkAsChanged();
		}
	}

	public bool isValid { get { return GetAtlasSprite() != null; } }

	public override float pixelSize { get { return mAtlas != null ? mAtlas.pixelSize : 1f; } }

	public UISpriteData GetAtlasSprite()
	{
		if (mSprite == null && mAtlas != null) mSprite = mAtlas.GetSprite(mSpriteName);
		return mSprite;
	}

	// Sizes the widget to the sprite's pixels (simple and filled sprites only).
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;
		if (mType == Type.Simple || mType == Type.Filled || !sp.hasBorder)
		{
			int x = Mathf.RoundToInt(pixelSize * (sp.width + sp.paddingLeft + sp.paddingRight));
			int y = Mathf.RoundToInt(pixelSize * (sp.height + sp.paddingTop + sp.paddingBottom));
			if ((x & 1) == 1) ++x;
			if ((y & 1) == 1) ++y;
			width = x;
			height = y;
		}
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Texture tex = mainTexture;
		if (tex == null) return;
		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;
		Rect outer = new Rect(sp.x, sp.y, sp.width, sp.height);
		Rect inner = new Rect(sp.x + sp.borderLeft, sp.y + sp.borderTop,
			sp.width - sp.borderLeft - sp.borderRight, sp.height - sp.borderBottom - sp.borderTop);
		outer = NGUIMath.ConvertToTexCoords(outer, tex.width, tex.height);
		inner = NGUIMath.ConvertToTexCoords(inner, tex.width, tex.height);
		int offset = verts.size;
		// Whatever mType is, this stub fills one simple quad, unlike NGUI, which fills sliced,
		// tiled, filled and advanced sprites according to their type.
		SimpleFill(verts, uvs, cols, outer, inner);
		if (onPostFill != null) onPostFill(this, offset, verts, uvs, cols);
	}
}
