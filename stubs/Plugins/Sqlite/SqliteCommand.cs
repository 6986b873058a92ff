// Stand-in for Mono.Data.Sqlite's SqliteCommand and its parameters: a thin wrapper over
// Microsoft.Data.Sqlite. As Mono's does, a command joins the transaction open on its connection.
using System;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
	public sealed class SqliteCommand : IDisposable
	{
		readonly SqliteConnection _connection;
		readonly Ms.SqliteCommand _inner;

		public SqliteCommand(SqliteConnection connection)
		{
			_connection = connection;
			_inner = new Ms.SqliteCommand();
			Parameters = new SqliteParameterCollection(_inner.Parameters);
		}

		public string CommandText
		{
			get { return _inner.CommandText; }
			set { _inner.CommandText = value; }
		}

		public SqliteParameterCollection Parameters { get; private set; }

		public int ExecuteNonQuery()
		{
			Prepare();
			return _inner.ExecuteNonQuery();
		}

		public SqliteDataReader ExecuteReader()
		{
			Prepare();
			return new SqliteDataReader(_inner.ExecuteReader());
		}

		public void Dispose() { _inner.Dispose(); }

		void Prepare()
		{
			if (_connection == null)
				throw new InvalidOperationException("No connection associated with this command");
			_inner.Connection = _connection.Inner;
			_inner.Transaction = _connection.Transaction != null ? _connection.Transaction.Inner : null;
		}
	}

	public sealed class SqliteParameter
	{
		internal readonly Ms.SqliteParameter Inner;

		public SqliteParameter(string parameterName, object value)
		{
			Inner = new Ms.SqliteParameter(parameterName, value ?? DBNull.Value);
		}
	}

	public sealed class SqliteParameterCollection
	{
		readonly Ms.SqliteParameterCollection _inner;

		internal SqliteParameterCollection(Ms.SqliteParameterCollection inner) { _inner = inner; }

		public void AddRange(SqliteParameter[] values)
		{
			foreach (var p in values)
				_inner.Add(p.Inner);
		}

		public void Clear() { _inner.Clear(); }
	}
}
