// Stand-in for Mono.Data.Sqlite's SqliteConnection: a thin wrapper over Microsoft.Data.Sqlite.
// Mono-style connection strings ("URI=file:path", "Data Source=path", "Version=3") are translated;
// connections are not pooled, so a closed connection leaves its file.
using System;
using System.IO;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
	public sealed class SqliteConnection : IDisposable
	{
		internal readonly Ms.SqliteConnection Inner;
		// The transaction begun on this connection and not yet ended: commands join it.
		internal SqliteTransaction Transaction;

		public SqliteConnection(string connectionString)
		{
			Inner = new Ms.SqliteConnection(Translate(connectionString));
		}

		// Seconds a command waits for a locked database.
		public int DefaultTimeout
		{
			get { return Inner.DefaultTimeout; }
			set { Inner.DefaultTimeout = value; }
		}

		public void Open() { Inner.Open(); }

		public void Close()
		{
			Transaction = null;
			Inner.Close();
		}

		public void Dispose()
		{
			Transaction = null;
			Inner.Dispose();
		}

		public SqliteTransaction BeginTransaction()
		{
			Transaction = new SqliteTransaction(this, Inner.BeginTransaction());
			return Transaction;
		}

		// An empty file is an empty database.
		public static void CreateFile(string databaseFileName)
		{
			File.Create(databaseFileName).Dispose();
		}

		static string Translate(string connectionString)
		{
			var builder = new Ms.SqliteConnectionStringBuilder();
			foreach (string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq < 0)
					continue;
				string key = part.Substring(0, eq).Trim();
				string value = part.Substring(eq + 1).Trim();
				switch (key.ToLowerInvariant())
				{
					case "uri":
						if (value.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
							value = value.Substring(5);
						if (value.StartsWith("//"))
							value = value.Substring(2);
						builder.DataSource = value;
						break;
					case "data source":
					case "datasource":
						builder.DataSource = value;
						break;
					case "version":
						break;	// always SQLite 3
					default:
						builder[key] = value;
						break;
				}
			}
			builder.Pooling = false;
			return builder.ToString();
		}
	}
}
