// Stand-in for LuaInterface's LuaState, LuaFunction, LuaTable and LuaScriptException: hands on to
// MoonSharp (a Lua interpreter in C#). As with LuaInterface, a CLR object handed to Lua is userdata
// whose members Lua reaches by reflection; results come back as CLR values (numbers as double,
// tables as LuaTable, functions as LuaFunction).
using System;
using System.Collections;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		// MoonSharp takes a Unity player for a limited one (no os, print to nowhere): this is a
		// desktop process, so Lua gets the full .NET platform and loads required files from disk.
		static LuaState()
		{
			Script.GlobalOptions.Platform = new DotNetCorePlatformAccessor();
			UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
		}

		Script _script;

		public LuaState()
		{
			_script = new Script(CoreModules.Preset_Complete);
			_script.Options.ScriptLoader = new FileSystemScriptLoader();
		}

		public object[] DoString(string chunk)
		{
			try
			{
				return Lua.ToObjects(Live, Live.DoString(chunk));
			}
			catch (InterpreterException e)
			{
				throw new LuaScriptException(e);
			}
		}

		// The global function of that name, or null.
		public LuaFunction GetFunction(string fullPath)
		{
			DynValue value = Live.Globals.Get(fullPath);
			return value.Type == DataType.Function ? new LuaFunction(_script, value) : null;
		}

		public void Close()
		{
			_script = null;
		}

		public void Dispose()
		{
			Close();
		}

		Script Live
		{
			get
			{
				if (_script == null)
					throw new ObjectDisposedException("LuaState");
				return _script;
			}
		}
	}

	public class LuaFunction
	{
		readonly Script _script;
		readonly DynValue _function;

		internal LuaFunction(Script script, DynValue function)
		{
			_script = script;
			_function = function;
		}

		// The function's results (none: an empty array).
		public object[] Call(params object[] args)
		{
			try
			{
				var luaArgs = new DynValue[args == null ? 0 : args.Length];
				for (int i = 0; i < luaArgs.Length; i++)
					luaArgs[i] = DynValue.FromObject(_script, args[i]);
				return Lua.ToObjects(_script, _script.Call(_function, luaArgs));
			}
			catch (InterpreterException e)
			{
				throw new LuaScriptException(e);
			}
		}
	}

	public class LuaTable
	{
		readonly Script _script;
		readonly Table _table;

		internal LuaTable(Script script, Table table)
		{
			_script = script;
			_table = table;
		}

		public object this[string field]
		{
			get { return Lua.ToObject(_script, _table.Get(field)); }
		}

		public object this[object field]
		{
			get { return Lua.ToObject(_script, _table.Get(DynValue.FromObject(_script, field))); }
		}

		public ICollection Keys
		{
			get
			{
				var keys = new List<object>();
				foreach (DynValue key in _table.Keys)
					keys.Add(Lua.ToObject(_script, key));
				return keys;
			}
		}
	}

	public class LuaScriptException : Exception
	{
		public LuaScriptException(string message, Exception innerException) : base(message, innerException) { }

		internal LuaScriptException(InterpreterException e) : this(e.DecoratedMessage ?? e.Message, e) { }
	}

	// Lua values to CLR values.
	static class Lua
	{
		internal static object ToObject(Script script, DynValue value)
		{
			switch (value.Type)
			{
				case DataType.Table: return new LuaTable(script, value.Table);
				case DataType.Function: return new LuaFunction(script, value);
				default: return value.ToObject();
			}
		}

		internal static object[] ToObjects(Script script, DynValue result)
		{
			if (result == null || result.Type == DataType.Void)
				return new object[0];
			if (result.Type == DataType.Tuple)
			{
				var values = new object[result.Tuple.Length];
				for (int i = 0; i < values.Length; i++)
					values[i] = ToObject(script, result.Tuple[i]);
				return values;
			}
			return new object[] { ToObject(script, result) };
		}
	}
}
