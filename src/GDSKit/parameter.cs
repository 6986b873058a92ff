using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// [GDS] filename: parameter.gds; type: basetable;

	public sealed class parameter
	{
		//---------------Fields in GDS file
		public string parameter_name;
		public string parameter_value;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		/// <summary>
		/// Keyed by parameter_name; each game parameter has one row and one value.
		/// </summary>
		private static Dictionary<string, parameter> _dict_ = new Dictionary<string, parameter>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Runs once only. Later calls are ignored, and a repeated parameter_name throws from Dictionary.Add.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				parameter instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static parameter CreateInstance(string[] objArr)
		{
			parameter instance = new parameter();
			instance.parameter_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			// Column 1 holds the value as text; callers parse it to the type they need.
			instance.parameter_value = CSVParser.GetAsString(objArr[1]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return parameter_name;
		}
		public delegate bool parameterFilter(parameter obj);
		public static List<parameter> Find(parameterFilter filter)
		{
			// External mode leaves the dictionary empty, so filtering is refused rather than
			// returning nothing.
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<parameter> retLst = new List<parameter>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(string parameter_name)
		{
			// Reads only local rows and ignores the external hook.
			string keyInDict = parameter_name.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static parameter GetInstance(string parameter_name)
		{
			// Returns null until Initialize has run.
			if (!_isInited_) { return null; }
			string keyInDict = parameter_name.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(parameter), keyInDict) as parameter;
			}
			parameter instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为parameter的GDS文件中没有发现key : " + keyInDict);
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
				foreach (KeyValuePair<string, parameter> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(parameter), keyLst, objLst);
			}
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
	}
}
