// Game server stand-in: reads the GDS CSV tables under data/gds (the same files the client downloads) by column name.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;

	public class GdsRow
	{
		readonly Dictionary<string, int> m_Columns;
		readonly List<string> m_Cells;

		public GdsRow(Dictionary<string, int> columns, List<string> cells)
		{
			m_Columns = columns;
			m_Cells = cells;
		}

		public string Str(string column)
		{
			int i;
			if (!m_Columns.TryGetValue(column, out i)) return "";
			return i < m_Cells.Count ? m_Cells[i] : "";
		}

		public int Int(string column)
		{
			string s = Str(column);
			if (s.Length == 0) return 0;
			double d;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		public double Num(string column)
		{
			double d;
			string s = Str(column);
			return s.Length > 0 && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		// A struct array cell "a|1;b|2" as (name, number) pairs; "" is none.
		public List<KeyValuePair<string, int>> Pairs(string column)
		{
			var list = new List<KeyValuePair<string, int>>();
			foreach (string part in Str(column).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = part.Split('|');
				int n = 0;
				if (f.Length > 1) int.TryParse(f[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
				list.Add(new KeyValuePair<string, int>(f[0], n));
			}
			return list;
		}

		// A struct array cell "6|silver|500;4|food|500" as its field lists.
		public List<string[]> Structs(string column)
		{
			var list = new List<string[]>();
			foreach (string part in Str(column).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				list.Add(part.Split('|'));
			return list;
		}
	}

	public class GdsTable
	{
		public readonly string Name;
		public readonly List<GdsRow> Rows = new List<GdsRow>();

		public GdsTable(string name) { Name = name; }

		public GdsRow Find(Predicate<GdsRow> match)
		{
			foreach (var r in Rows) if (match(r)) return r;
			return null;
		}

		public List<GdsRow> FindAll(Predicate<GdsRow> match)
		{
			return Rows.FindAll(match);
		}

		// The row whose column holds the value (compared as text).
		public GdsRow By(string column, object value)
		{
			string v = Convert.ToString(value, CultureInfo.InvariantCulture);
			return Find(r => r.Str(column) == v);
		}

		public GdsRow By(string c1, object v1, string c2, object v2)
		{
			string a = Convert.ToString(v1, CultureInfo.InvariantCulture), b = Convert.ToString(v2, CultureInfo.InvariantCulture);
			return Find(r => r.Str(c1) == a && r.Str(c2) == b);
		}
	}

	// The tables, read once when first asked for.
	public class Gds
	{
		readonly string m_Dir;
		readonly Dictionary<string, GdsTable> m_Tables = new Dictionary<string, GdsTable>();

		public Gds(string dataDir)
		{
			m_Dir = Path.Combine(dataDir, ResourcePacks.GdsDir);
		}

		public GdsTable this[string name]
		{
			get
			{
				GdsTable t;
				if (!m_Tables.TryGetValue(name, out t))
				{
					t = Load(name);
					m_Tables[name] = t;
				}
				return t;
			}
		}

		public bool Has(string name)
		{
			return File.Exists(Path.Combine(m_Dir, name + ".csv"));
		}

		GdsTable Load(string name)
		{
			var table = new GdsTable(name);
			string file = Path.Combine(m_Dir, name + ".csv");
			if (!File.Exists(file)) return table;
			List<List<string>> records = Parse(File.ReadAllText(file, Encoding.UTF8));
			if (records.Count == 0) return table;
			var columns = new Dictionary<string, int>();
			for (int i = 0; i < records[0].Count; i++) columns[records[0][i].Trim()] = i;
			for (int i = 1; i < records.Count; i++)
				table.Rows.Add(new GdsRow(columns, records[i]));
			return table;
		}

		// RFC 4180: cells split by ',', quoted cells may hold ',', '"' (doubled) and line breaks; empty lines are skipped.
		static List<List<string>> Parse(string text)
		{
			var records = new List<List<string>>();
			var cells = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false, any = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
						else quoted = false;
					}
					else cell.Append(c);
					continue;
				}
				if (c == '"') { quoted = true; any = true; }
				else if (c == ',') { cells.Add(cell.ToString()); cell.Clear(); any = true; }
				else if (c == '\r') { }
				else if (c == '\n')
				{
					if (any || cell.Length > 0) { cells.Add(cell.ToString()); records.Add(cells); }
					cells = new List<string>();
					cell.Clear();
					any = false;
				}
				else { cell.Append(c); any = true; }
			}
			if (any || cell.Length > 0) { cells.Add(cell.ToString()); records.Add(cells); }
			return records;
		}
	}
}
