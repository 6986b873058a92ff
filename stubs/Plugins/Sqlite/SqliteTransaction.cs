// Stand-in for Mono.Data.Sqlite's SqliteTransaction and SqliteException, over Microsoft.Data.Sqlite.
// A transaction disposed without Commit rolls back.
using System;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
	public sealed class SqliteTransaction : IDisposable
	{
		readonly SqliteConnection _connection;
		internal readonly Ms.SqliteTransaction Inner;

		internal SqliteTransaction(SqliteConnection connection, Ms.SqliteTransaction inner)
		{
			_connection = connection;
			Inner = inner;
		}

		public void Commit()
		{
			End();
			Inner.Commit();
		}

		public void Dispose()
		{
			End();
			Inner.Dispose();
		}

		void End()
		{
			if (_connection.Transaction == this)
				_connection.Transaction = null;
		}
	}

	public class SqliteException : DbException
	{
		public SqliteException(string message) : base(message) { }
	}
}
