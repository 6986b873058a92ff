// Stand-in for Mono.Data.Sqlite's SqliteDataReader, over Microsoft.Data.Sqlite's. As the game's
// queries expect, the first row can be read before Read() is called (COUNT queries read it at
// once); Read() then stays on that row.
using System;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
	public sealed class SqliteDataReader : IDisposable
	{
		readonly Ms.SqliteDataReader _inner;
		bool _started;		// the first row was stepped to
		bool _pending;		// ... by a getter, so the next Read() stays on it
		bool _pendingResult;

		internal SqliteDataReader(Ms.SqliteDataReader inner) { _inner = inner; }

		public bool Read()
		{
			if (_pending)
			{
				_pending = false;
				return _pendingResult;
			}
			_started = true;
			return _inner.Read();
		}

		public object GetValue(int i)
		{
			if (!_started)
			{
				_started = true;
				_pending = true;
				_pendingResult = _inner.Read();
			}
			return _inner.GetValue(i);
		}

		public int GetOrdinal(string name) { return _inner.GetOrdinal(name); }

		public void Close() { _inner.Close(); }

		public void Dispose() { _inner.Dispose(); }
	}
}
