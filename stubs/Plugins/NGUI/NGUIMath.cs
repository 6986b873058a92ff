// Stand-in for NGUI's NGUIMath: the few maths helpers the game calls.
using UnityEngine;

public static class NGUIMath
{
	// Not clamped: a factor past 0..1 goes past the ends.
	public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }

	// Pixel rect of a texture (origin top-left) to UV rect (origin bottom-left).
	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		Rect final = rect;
		if (width != 0f && height != 0f)
		{
			final.xMin = rect.xMin / width;
			final.xMax = rect.xMax / width;
			final.yMin = 1f - rect.yMax / height;
			final.yMax = 1f - rect.yMin / height;
		}
		return final;
	}

	// Packs a colour as 0xRRGGBBAA.
	public static int ColorToInt(Color c)
	{
		int retVal = 0;
		retVal |= Mathf.RoundToInt(c.r * 255f) << 24;
		retVal |= Mathf.RoundToInt(c.g * 255f) << 16;
		retVal |= Mathf.RoundToInt(c.b * 255f) << 8;
		retVal |= Mathf.RoundToInt(c.a * 255f);
		return retVal;
	}

	// Six hex digits, e.g. 0xFF8000 -> "FF8000".
	public static string DecimalToHex24(int num)
	{
		num &= 0xFFFFFF;
		return num.ToString("X6");
	}
}
