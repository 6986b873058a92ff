// Stand-in for NGUI's UITexture: a widget showing a whole texture (or a uv part of it); keeps texture, material
// and shader, draws nothing.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			if (mMat != null) return mMat.mainTexture;
			return null;
		}
		set
		{
			if (mTexture == value) return;
			mTexture = value;
			MarkAsChanged();
		}
	}

	public override Material material
	{
		get { return mMat; }
		set
		{
			if (mMat == value) return;
			mMat = value;
			MarkAsChanged();
		}
	}

	public Shader shader
	{
		get
		{
			// As NGUI's: the material's shader, else the default one.
			if (mMat != null) return mMat.shader;
			if (mShader == null) mShader = Shader.Find("Unlit/Transparent Colored");
			return mShader;
		}
		set
		{
			if (mShader == value) return;
			mShader = value;
			MarkAsChanged();
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect == value) return;
			mRect = value;
			MarkAsChanged();
		}
	}

	// Sizes the widget to the texture's pixels.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		int w = Mathf.RoundToInt(tex.width * uvRect.width);
		int h = Mathf.RoundToInt(tex.height * uvRect.height);
		if ((w & 1) == 1) ++w;
		if ((h & 1) == 1) ++h;
		width = w;
		height = h;
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (mainTexture == null) return;
		int offset = verts.size;
		SimpleFill(verts, uvs, cols, mRect, mRect);
		if (onPostFill != null) onPostFill(this, offset, verts, uvs, cols);
	}
}
