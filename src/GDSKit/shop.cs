using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// [GDS] filename: shop.gds; type: basetable;

	public sealed class shop
	{
		//---------------Fields in GDS file
		public string item_name;
		public int default_price;
		public int off_price;
		public int is_hot;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		/// <summary>
		/// Keyed by item_name; each item sold in the shop has one row.
		/// </summary>
		private static Dictionary<string, shop> _dict_ = new Dictionary<string, shop>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Runs once only. Later calls are ignored, and a repeated item_name throws from Dictionary.Add.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				shop instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static shop CreateInstance(string[] objArr)
		{
			shop instance = new shop();
			instance.item_name = string.Intern(CSVParser.GetAsString(objArr[0]));
			// Prices are in gold; off_price is what a purchase costs, default_price the list price.
			instance.default_price = CSVParser.GetAsInt(objArr[1]);
			instance.off_price = CSVParser.GetAsInt(objArr[2]);
			// Nonzero marks an item shown among the recommended ones.
			instance.is_hot = CSVParser.GetAsInt(objArr[3]);
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return item_name;
		}
		public delegate bool shopFilter(shop obj);
		public static List<shop> Find(shopFilter filter)
		{
			// External mode leaves the dictionary empty, so filtering is refused rather than
			// returning nothing.
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<shop> retLst = new List<shop>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(string item_name)
		{
			// Reads only local rows and ignores the external hook.
			string keyInDict = item_name.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static shop GetInstance(string item_name)
		{
			// Returns null until Initialize has run.
			if (!_isInited_) { return null; }
			string keyInDict = item_name.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(shop), keyInDict) as shop;
			}
			shop instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为shop的GDS文件中没有发现key : " + keyInDict);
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
				foreach (KeyValuePair<string, shop> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(shop), keyLst, objLst);
			}
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
	}
}
