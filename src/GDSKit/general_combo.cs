/*
 * Loads the general-combo table into a static dictionary keyed by the decimal text of
 * general_combo_id. CreateInstance reads five columns. Column 2 becomes a list of interned
 * strings, and column 4 becomes an array of nested condition records, each holding two integers
 * and a string read by position. Lookups by int convert the id with ToString so it matches the
 * stored key; for example, id 12 is stored and found as "12". TransitionToExternalMode can hand
 * the rows to a dumper, then empties the dictionary and sends GetInstance to the hook.
 */
using System;
using System.Collections.Generic;

namespace GDSKit
{
	// GDS meta information :
	// This GDS Kit is built with below meta information.
	// [File Created Time] 2015-12-27 16:53:42
	// [GDS] filename: general_combo.gds; type: basetable;

	public sealed class general_combo
	{
		//---------------Fields in GDS file
		public int general_combo_id;
		public string general_composition_name;
		/// <summary>
		/// Created per instance by the field initializer, so CreateInstance appends to a fresh list
		/// for each row.
		/// </summary>
		public List<string> composition_general_condition = new List<string>();
		public string general_composition_icon;
		public composed_composition_effect_condition[] composition_effect_condition;
		
		
		//---------------Operation Codes
		private static Func<Type, string, object> _externalDataSource_;
		private static Dictionary<string, general_combo> _dict_ = new Dictionary<string, general_combo>();
		private static bool _isInited_ = false;
		/// <summary>
		/// Loads once. Two rows with the same id throw ArgumentException from Add and leave the
		/// flag unset.
		/// </summary>
		public static void Initialize(List<string[]> data)
		{
			if (_isInited_) return;
			foreach (string[] objArr in data)
			{
				general_combo instance = CreateInstance(objArr);
				string keyInDict = instance.GetKeyInDict();
				_dict_.Add(keyInDict, instance);
			}
			_isInited_ = true;
		}
		private static general_combo CreateInstance(string[] objArr)
		{
			general_combo instance = new general_combo();
			instance.general_combo_id = CSVParser.GetAsInt(objArr[0]);
			instance.general_composition_name = string.Intern(CSVParser.GetAsString(objArr[1]));
			// Each piece from GetAsMetaArray is passed through GetAsString and interned, keeping
			// the cell's order.
			string[] composition_general_conditionStrs = CSVParser.GetAsMetaArray(objArr[2]);
			foreach (string cgcStr in composition_general_conditionStrs)
			{
				instance.composition_general_condition.Add(string.Intern(CSVParser.GetAsString(cgcStr)));
			}
			instance.general_composition_icon = string.Intern(CSVParser.GetAsString(objArr[3]));
			// 循环创建数组和composed类 : composition_effect_condition
			string[] composition_effect_conditionStrs = CSVParser.GetAsStructArray(objArr[4]);
			// The array length equals the number of structs, so an empty result gives a
			// zero-length array rather than null.
			instance.composition_effect_condition = new composed_composition_effect_condition[composition_effect_conditionStrs.Length];
			for (int composition_effect_conditionIndex = 0; composition_effect_conditionIndex < composition_effect_conditionStrs.Length; ++composition_effect_conditionIndex)
			{
				composed_composition_effect_condition composed_composition_effect_conditionObj = new composed_composition_effect_condition();
				// Each struct needs at least three inner fields; fewer throw
				// IndexOutOfRangeException.
				string[] composition_effect_conditionInnerStrs = CSVParser.GetAsMetaArray(composition_effect_conditionStrs[composition_effect_conditionIndex]);
				composed_composition_effect_conditionObj.condition_type = CSVParser.GetAsInt(composition_effect_conditionInnerStrs[0]);
				composed_composition_effect_conditionObj.condition_need = CSVParser.GetAsInt(composition_effect_conditionInnerStrs[1]);
				composed_composition_effect_conditionObj.condition_effect = string.Intern(CSVParser.GetAsString(composition_effect_conditionInnerStrs[2]));
				instance.composition_effect_condition[composition_effect_conditionIndex] = composed_composition_effect_conditionObj;
			}
			return instance;
		}
		// Construct the dict key for this instance.
		private string GetKeyInDict()
		{
			return general_combo_id.ToString();
		}
		public delegate bool general_comboFilter(general_combo obj);
		public static List<general_combo> Find(general_comboFilter filter)
		{
			// Throws in external mode, so only GetInstance answers queries there.
			if (_externalDataSource_ != null) throw new NotImplementedException();
			List<general_combo> retLst = new List<general_combo>();
			foreach (var kv in _dict_)
			{
				if (filter(kv.Value)) { retLst.Add(kv.Value); }
			}
			return retLst;
		}
		public static bool HasInstance(int general_combo_id)
		{
			
			// Builds the same key text as GetKeyInDict, but consults only the local dictionary.
			string keyInDict = general_combo_id.ToString();
			return _dict_.ContainsKey(keyInDict);
		}
		public static general_combo GetInstance(int general_combo_id)
		{
			// Returns null before Initialize and throws for an id that is not in the table.
			if (!_isInited_) { return null; }
			string keyInDict = general_combo_id.ToString();
			if (_externalDataSource_ != null)
			{
				return _externalDataSource_(typeof(general_combo), keyInDict) as general_combo;
			}
			general_combo instance = null;
			if (!_dict_.TryGetValue(keyInDict, out instance))
			{
				throw new Exception("在名为general_combo的GDS文件中没有发现key : " + keyInDict);
			}
			return instance;
		}
		public static void TransitionToExternalMode(Func<System.Type, string, object> externalHook, bool doDump, Action<System.Type, List<string>, List<object>> externalDumper)
		{
			_externalDataSource_ = externalHook;
			if (doDump)
			{
				// Keys and objects share indices in the two lists passed to the dumper.
				List<string> keyLst = new List<string>();
				List<object> objLst = new List<object>();
				foreach (KeyValuePair<string, general_combo> kv in _dict_)
				{
					keyLst.Add(kv.Key);
					objLst.Add(kv.Value);
				}
				externalDumper(typeof(general_combo), keyLst, objLst);
			}
			_dict_.Clear();
		}
		public static int GetCount() { return _dict_.Count; }
		//-----------------------------Class members
		public class composed_composition_effect_condition
		{
			public int condition_type;
			public int condition_need;
			public string condition_effect;
		}
	}
}
