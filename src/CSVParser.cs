using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads the GDS tables. A table is CSV text (RFC 4180: cells split by ',', a cell holding ',', '"' or a
/// line break is quoted and its '"' doubled); the first line is the header of column names, each further
/// line one record; empty lines are skipped. Inside a cell, a meta array or a struct splits by '|', a
/// struct array by ';' (each struct then by '|').
/// </summary>
public static class CSVParser
{
	public enum OrientationMode
	{
		MirroringHorizontal,	// one record a line, fields left to right
	}

	public class Result
	{
		public string[] header = new string[0];
		public List<string[]> data = new List<string[]>();
	}

	public const char META_SEPARATOR = '|';
	public const char STRUCT_SEPARATOR = ';';

	public static Result Parse(string text, OrientationMode mode)
	{
		var result = new Result();
		List<string[]> lines = ReadLines(text ?? string.Empty);
		if (lines.Count > 0)
		{
			result.header = lines[0];
			lines.RemoveAt(0);
		}
		result.data = lines;
		return result;
	}

	private static List<string[]> ReadLines(string text)
	{
		var lines = new List<string[]>();
		var cells = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		bool lineHasText = false;
		int i = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
		for (; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						++i;
					}
					else
						quoted = false;
				}
				else
					cell.Append(c);
				continue;
			}
			switch (c)
			{
				case '"':
					quoted = true;
					lineHasText = true;
					break;
				case ',':
					cells.Add(cell.ToString());
					cell.Length = 0;
					lineHasText = true;
					break;
				case '\r':
					break;
				case '\n':
					EndLine(lines, cells, cell, lineHasText);
					lineHasText = false;
					break;
				default:
					cell.Append(c);
					lineHasText = true;
					break;
			}
		}
		EndLine(lines, cells, cell, lineHasText);
		return lines;
	}

	private static void EndLine(List<string[]> lines, List<string> cells, StringBuilder cell, bool lineHasText)
	{
		if (lineHasText)
		{
			cells.Add(cell.ToString());
			lines.Add(cells.ToArray());
		}
		cells.Clear();
		cell.Length = 0;
	}

	public static int GetAsInt(string cell)
	{
		if (string.IsNullOrEmpty(cell) || cell.Trim().Length == 0)
			return 0;
		return int.Parse(cell.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	public static float GetAsFloat(string cell)
	{
		if (string.IsNullOrEmpty(cell) || cell.Trim().Length == 0)
			return 0f;
		return float.Parse(cell.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	public static string GetAsString(string cell)
	{
		return cell ?? string.Empty;
	}

	/// <summary>
	/// "284|285" -> {"284", "285"}; an empty cell holds none.
	/// </summary>
	public static string[] GetAsMetaArray(string cell)
	{
		if (string.IsNullOrEmpty(cell))
			return new string[0];
		return cell.Split(META_SEPARATOR);
	}

	/// <summary>
	/// The fields of one struct: "1|speedup_5m|2" -> {"1", "speedup_5m", "2"}.
	/// </summary>
	public static string[] GetAsStructData(string cell)
	{
		return (cell ?? string.Empty).Split(META_SEPARATOR);
	}

	/// <summary>
	/// The structs of a list: "6|silver|500;4|food|500" -> {"6|silver|500", "4|food|500"}; an empty cell holds none.
	/// </summary>
	public static string[] GetAsStructArray(string cell)
	{
		if (string.IsNullOrEmpty(cell))
			return new string[0];
		return cell.Split(STRUCT_SEPARATOR);
	}
}
