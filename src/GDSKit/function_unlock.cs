/*
 * Holds the function-unlock table in a static dictionary keyed by unlock_function, with each row
 * giving a player_level. Initialize builds one instance per row with CreateInstance and stores it
 * under GetKeyInDict. GetInstance, HasInstance, Find and GetCount read the same dictionary until
 * TransitionToExternalMode clears it and routes GetInstance to a hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: function_unlock.gds; type: basetable;

	public sealed class function_unlock
	{
		//---------------Fields in GDS file
		public string unlock_function;
		public int player_level;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, function_unlock> _dict_ = new Dictionary<string, function_unlock>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Only the first call loads. A duplicate unlock_function throws ArgumentException partway
		/// through, leaving the rows already added in place and the flag still false.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				function_unlock instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static function_unlock CreateInstance(string[] objArr)
		{
			function_unlock instance = new function_unlock();
			instance.unlock_function = string.Intern(CSVParser.GetAsString(objArr[0]));
			// Column 1 goes through CSVParser.GetAsInt; column 0 is interned and becomes the key.
			instance.player_level = CSVParser.GetAsInt(objArr[1]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return unlock_function;
		}
		public delegate bool function_unlockFilter(function_unlock obj);
		public static List<function_unlock> Find(function_unlockFilter filter)
		{
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<function_unlock> retLst = new List<function_unlock>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(string unlock_function)
		{
			
			// Reads only the local dictionary, so after external mode it returns false for every
			// name.
			string keyInDict = unlock_function.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static function_unlock GetInstance(string unlock_function)
		{
			if (!_isInited_) { return null; }
			string keyInDict = unlock_function.ToString();
			// With a hook set, the result is whatever the hook returns, cast with as, so an object
			// that is not a function_unlock yields null.
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(function_unlock), keyInDict) as function_unlock;
			}
			function_unlock instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为function_unlock的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, function_unlock> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(function_unlock), keyLst, objLst);
			}
			// Cleared even when doDump is false, so GetCount drops to 0.
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
	}
}
