// Stand-in for NGUI's UILabel: keeps its text, font size, colour and overflow; wraps and measures text with a plain
// metric (half the font size a character, a full one for wide characters; no font is read) and draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum NumShowType { Full, Short }

	[SerializeField] UnityEngine.Object mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] int mSpacingY = 0;

	[NonSerialized] bool mShouldBeProcessed = true;
	[NonSerialized] string mProcessedText = null;
	[NonSerialized] Vector2 mPrintedSize = Vector2.zero;

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			mText = value ?? "";
			MarkAsChanged();
		}
	}

	// The bitmap or dynamic font the label was given.
	public UnityEngine.Object ambigiousFont
	{
		get { return mFont; }
		set
		{
			if (mFont == value) return;
			mFont = value;
			MarkAsChanged();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize == value) return;
			mFontSize = value;
			MarkAsChanged();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow == value) return;
			mOverflow = value;
			MarkAsChanged();
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set
		{
			if (mAlignment == value) return;
			mAlignment = value;
			MarkAsChanged();
		}
	}

	// 0 means no limit.
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set
		{
			if (mMaxLineCount == value) return;
			mMaxLineCount = Mathf.Max(value, 0);
			MarkAsChanged();
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			if (mSpacingY == value) return;
			mSpacingY = value;
			MarkAsChanged();
		}
	}

	// The text as it is shown: wrapped to the width, cut to the lines that fit.
	public string processedText
	{
		get
		{
			if (mShouldBeProcessed) ProcessText(false, true);
			return mProcessedText;
		}
	}

	// Size of the shown text.
	public Vector2 printedSize
	{
		get
		{
			if (mShouldBeProcessed) ProcessText(false, true);
			return mPrintedSize;
		}
	}

	int lineHeight { get { return mFontSize + mSpacingY; } }

	public void ProcessText() { ProcessText(false, true); }

	// Wraps the text and works out its printed size; resizing labels take that size.
	protected virtual void ProcessText(bool legacyMode, bool full)
	{
		mShouldBeProcessed = false;
		List<string> lines;
		if (mOverflow == Overflow.ResizeFreely)
		{
			lines = new List<string>(mText.Split('\n'));
			if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
		}
		else
		{
			int maxLines = mMaxLineCount;
			if (mOverflow == Overflow.ClampContent && lineHeight > 0)
			{
				int fit = Mathf.Max(1, (mHeight + mSpacingY) / lineHeight);
				maxLines = maxLines > 0 ? Mathf.Min(maxLines, fit) : fit;
			}
			lines = WrapLines(mText, mWidth, maxLines);
		}

		float w = 0f;
		foreach (string l in lines) w = Mathf.Max(w, MeasureLine(l));
		float h = lines.Count * mFontSize + Mathf.Max(0, lines.Count - 1) * mSpacingY;
		mProcessedText = string.Join("\n", lines);
		mPrintedSize = new Vector2(w, h);

		if (full)
		{
			if (mOverflow == Overflow.ResizeFreely)
			{
				mWidth = Mathf.Max(minWidth, Mathf.CeilToInt(w));
				mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(h));
			}
			else if (mOverflow == Overflow.ResizeHeight)
			{
				mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(h));
			}
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	// Wraps text to the label's width. Returns false when some of it did not fit in maxLineCount lines.
	public bool Wrap(string text, out string final)
	{
		List<string> lines = WrapLines(text ?? "", mWidth, 0);
		bool fits = mMaxLineCount <= 0 || lines.Count <= mMaxLineCount;
		if (!fits) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
		final = string.Join("\n", lines);
		return fits;
	}

	float MeasureLine(string line)
	{
		string plain = NGUIText.StripSymbols(line);
		float w = 0f;
		foreach (char ch in plain) w += NGUIText.GetGlyphWidth(ch, mFontSize);
		return w;
	}

	// Breaks each line where it passes the width, at the last space when there is one.
	List<string> WrapLines(string text, int width, int maxLines)
	{
		List<string> result = new List<string>();
		foreach (string para in text.Split('\n'))
		{
			string rest = para;
			while (true)
			{
				int cut = FitLength(rest, width);
				if (cut >= rest.Length) { result.Add(rest); break; }
				int space = rest.LastIndexOf(' ', cut - 1, cut);
				if (space > 0) { result.Add(rest.Substring(0, space)); rest = rest.Substring(space + 1); }
				else { result.Add(rest.Substring(0, cut)); rest = rest.Substring(cut); }
			}
		}
		if (maxLines > 0 && result.Count > maxLines) result.RemoveRange(maxLines, result.Count - maxLines);
		return result;
	}

	// How many characters of the line fit the width (at least one); markup takes no room.
	int FitLength(string line, int width)
	{
		float w = 0f;
		for (int i = 0; i < line.Length; ++i)
		{
			if (line[i] == '[')
			{
				int end = line.IndexOf(']', i);
				if (end > i && NGUIText.StripSymbols(line.Substring(i, end - i + 1)).Length == 0) { i = end; continue; }
			}
			w += NGUIText.GetGlyphWidth(line[i], mFontSize);
			if (w > width && i > 0) return i;
		}
		return line.Length;
	}

	// Any change means the text is wrapped and measured again; resizing labels do it at once.
	public override void MarkAsChanged()
	{
		base.MarkAsChanged();
		mShouldBeProcessed = true;
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText(false, true);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (mShouldBeProcessed) ProcessText(false, true);
	}

	// Full: digits grouped by thousands ("1,234,567"). Short: K, M or B with one decimal cut, not rounded
	// ("12.3K", "4M"), below 1000 as it is. Text that is not a whole number comes back unchanged.
	public static string FormateNumberText(string text, NumShowType type)
	{
		long num;
		if (!long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out num)) return text;
		if (type == NumShowType.Full) return num.ToString("#,0", CultureInfo.InvariantCulture);

		long abs = Math.Abs(num);
		string sign = num < 0 ? "-" : "";
		if (abs < 1000) return num.ToString(CultureInfo.InvariantCulture);
		long unit;
		string suffix;
		if (abs >= 1000000000L) { unit = 1000000000L; suffix = "B"; }
		else if (abs >= 1000000L) { unit = 1000000L; suffix = "M"; }
		else { unit = 1000L; suffix = "K"; }
		long tenths = abs * 10 / unit;
		string body = (tenths % 10 == 0) ? (tenths / 10).ToString(CultureInfo.InvariantCulture)
			: (tenths / 10).ToString(CultureInfo.InvariantCulture) + "." + (tenths % 10).ToString(CultureInfo.InvariantCulture);
		return sign + body + suffix;
	}
}
