/*
 * Parses pikemancamp rows of three integers from pre-split text into a static dictionary keyed by
 * level, then serves them by level. Rows enter only through Initialize, which calls CreateInstance
 * and GetKeyInDict for each row. The read methods share that dictionary with
 * TransitionToExternalMode, which may dump it to a callback, then empties it and routes
 * GetInstance to a hook.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_pikemancamp {
																			public int pikemancamp_lv;
																public int troop_capacity;
																public int train_capacity;
											
				private static Dictionary<string, building_pikemancamp> _dict_ = new Dictionary<string, building_pikemancamp>();
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_pikemancamp obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																// Level keys must be unique: a second row with the
																// same level makes Add throw ArgumentException.
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_pikemancamp CreateInstance(string[] objArr) {
										building_pikemancamp obj = new building_pikemancamp();
																obj.pikemancamp_lv = CSVParser.GetAsInt(objArr[0]);
										obj.troop_capacity = CSVParser.GetAsInt(objArr[1]);
										obj.train_capacity = CSVParser.GetAsInt(objArr[2]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										return (pikemancamp_lv.ToString());
								}
								
								public delegate bool building_pikemancampFilter(building_pikemancamp obj);
								/// <summary>
								/// Scans every stored row with the predicate; when the table is
								/// empty, filter is never called and an empty list comes back. In
								/// external mode it throws NotImplementedException instead.
								/// </summary>
								public static List<building_pikemancamp> Find(building_pikemancampFilter filter) {
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_pikemancamp> result = new List<building_pikemancamp>();
												foreach(KeyValuePair<string, building_pikemancamp> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int pikemancamp_lv) {
                                                                string key = ((pikemancamp_lv).ToString());
                                                                // Reads only the local dictionary, so it ignores
                                                                // both the hook and the init flag. It returns false
                                                                // before Initialize and for all levels after the
                                                                // table is cleared.
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_pikemancamp GetInstance(int pikemancamp_lv) {
						if(!_isInited_) {
														return null;
										}
										string key = ((pikemancamp_lv).ToString());
										if(null != _externalDataSource_) {
														// The as cast returns null when the hook yields
														// nothing or an object of another type.
														return _externalDataSource_(typeof(building_pikemancamp), key) as building_pikemancamp;
										}
										
										building_pikemancamp result = null;
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_pikemancamp的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_pikemancamp> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												// Keys and objects go out as two parallel lists in
												// the same order, so index i of one list matches
												// index i of the other.
												externalDumper(typeof(building_pikemancamp), localKeys, localObjs);
								}
								
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
