/*
 * Loads a Lua script by name and runs it in its own Lua state, either once through the static
 * RunFile or lazily through a LuaCaller kept around for calls. LuaCaller creates the state in its
 * constructor, retrying on exceptions. InitLua runs the script at most once successfully, and
 * CallFunc depends on it before looking up and calling a global function. Play mode with a
 * resource manager loads the script from there; otherwise it comes from Resources. Dispose or the
 * finalizer closes the state exactly once.
 */
using LuaInterface;
using System;
using UnityEngine;

public class LuaUtil
{
	public static void RunFile(string fileName)
	{
		var caller = new LuaCaller(fileName);
		caller.RunFile();
	}

	public class LuaCaller : IDisposable
	{
		/// <summary>
		/// If all five attempts throw, _lua stays null.
		/// </summary>
		private const int RETRY_COUNT = 5;

		private LuaInterface.LuaState _lua;
		private string _fileName;
		private bool _luaInited;
		private bool disposed;

		public LuaCaller(string fileName)
		{
			/// m_oLua初始化这一段频繁报出异常，暂时不知道什麽问题，用retry解决
			int retry = 0;
			while (retry < RETRY_COUNT) 
			{
				++retry;
				try
				{
					_lua = new LuaInterface.LuaState ();
					break;
				}
				catch (Exception ex)
				{
					// Forces a garbage collection before the next attempt.
					System.GC.Collect();
				}
			}
			_fileName = fileName;
		}

		#region IDispose

		public void Dispose()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// dispose managed resources
				}
				// release unmanaged resources
				FiniLua();
				// Set after FiniLua so that a second Dispose, or the finalizer after an
				// unsuppressed dispose, does not close the state again.
				disposed = true;
			}
		}

		~LuaCaller()
		{
			Dispose(false);
		}

		#endregion

		/// <returns>加载成功返回true</returns>
		public bool InitLua()
		{
			if (_luaInited)
			{
				return true;
			}

			// Only success is cached; a failed load leaves _luaInited false, so the next call
			// tries the load again.
			_luaInited = RunFile();
			return _luaInited;
		}
		
		public bool RunFile()
		{
			TextAsset scriptAsset = null;
			if (Application.isPlaying && App.ResMgr != null)
			{
				// scriptAsset is checked right after Load returns, so the script runs only if the
				// success callback has already fired by then.
				App.ResMgr.Load<TextAsset>(_fileName + ".lua", (TextAsset obj)=> {
					scriptAsset = obj;
				}, (string err)=> {
					DebugLogger.LogError("run file " + _fileName + ", error: " + err);
				});
			}
			else
			{
				// Path is LuaScripts/<name>.lua under Resources.
				scriptAsset = Resources.Load("LuaScripts/" + _fileName + ".lua") as TextAsset;
			}
			if (scriptAsset != null)
			{
				_lua.DoString(scriptAsset.text);
				return true;
			}
			return false;
		}
		
		public object[] CallFunc(string methodName, params object[] args)
		{
			if (!InitLua())
			{
				return null;
			}

			// A null result means no such global function, and CallFunc returns null.
			var func = _lua.GetFunction(methodName);
			if (func != null)
			{
				try
				{
					return func.Call(args);
				}
				catch (LuaInterface.LuaScriptException ex)
				{
					DebugLogger.LogException(ex);
					return null;
				}
				catch (System.Exception ex)
				{
					DebugLogger.LogException(ex);
					return null;
				}
			}
			return null;
		}

		public void FiniLua()
		{
			_lua.Close();
        	_lua.Dispose();
		}
	}
}
