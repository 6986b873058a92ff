/*
 * Turns pre-split text rows for secondary_farm into objects with three integer columns and keeps
 * them in a static dictionary keyed by the level's text. Initialize must run first: until it
 * finishes, GetInstance returns null. Afterwards GetInstance reads the dictionary, or the hook
 * once TransitionToExternalMode has set one, dumped the rows if asked and cleared them.
 * HasInstance, Find and GetCount always read the dictionary.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_secondary_farm {
																			public int secondary_farm_lv;
																public int food_rate;
																public int food_collectlimit;
											
				private static Dictionary<string, building_secondary_farm> _dict_ = new Dictionary<string, building_secondary_farm>();
				/// <summary>
				/// Marks a completed load; it is set after the loop, so an exception during loading
				/// leaves it false.
				/// </summary>
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_secondary_farm obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_secondary_farm CreateInstance(string[] objArr) {
										building_secondary_farm obj = new building_secondary_farm();
																// Cell 0 is the level and cells 1 and 2 are the two
																// values; a row with fewer than three cells throws
																// IndexOutOfRangeException.
																obj.secondary_farm_lv = CSVParser.GetAsInt(objArr[0]);
										obj.food_rate = CSVParser.GetAsInt(objArr[1]);
										obj.food_collectlimit = CSVParser.GetAsInt(objArr[2]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										// Level 2 yields key "2"; lookups convert their int
										// argument the same way, so the keys match.
										return (secondary_farm_lv.ToString());
								}
								
								public delegate bool building_secondary_farmFilter(building_secondary_farm obj);
								public static List<building_secondary_farm> Find(building_secondary_farmFilter filter) {
												// There is no external query path, so Find refuses
												// to run in external mode.
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_secondary_farm> result = new List<building_secondary_farm>();
												foreach(KeyValuePair<string, building_secondary_farm> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int secondary_farm_lv) {
                                                                string key = ((secondary_farm_lv).ToString());
                                                                // A local-only check: it is false for every level
                                                                // before loading and after the switch to a hook.
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_secondary_farm GetInstance(int secondary_farm_lv) {
						if(!_isInited_) {
														return null;
										}
										string key = ((secondary_farm_lv).ToString());
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_secondary_farm), key) as building_secondary_farm;
										}
										
										building_secondary_farm result = null;
										// A miss throws rather than returning null, so while still
										// in local mode, callers unsure of a level can call
										// HasInstance first.
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_secondary_farm的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_secondary_farm> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_secondary_farm), localKeys, localObjs);
								}
								
								// The dictionary object stays and only its entries go, so later
								// GetCount calls return 0.
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
