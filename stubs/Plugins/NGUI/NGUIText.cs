// Stand-in for NGUI's NGUIText: its alignment enum, plus the plain text metrics the label stand-in uses (no font is read).
using System;
using System.Text;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	// Strips [rrggbb], [-], [b], [u], [/u]... markup.
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1))) { i = end + 1; continue; }
			}
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		switch (s)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url":
				return true;
		}
		if (s.StartsWith("url=")) return true;
		if (s.Length == 6 || s.Length == 8)
		{
			foreach (char ch in s) if (!Uri.IsHexDigit(ch)) return false;
			return true;
		}
		return false;
	}

	// Width of one printed character: half the font size, a full one for wide (CJK) characters.
	public static float GetGlyphWidth(char ch, int fontSize)
	{
		return ch > 0x2E7F ? fontSize : fontSize * 0.5f;
	}
}
