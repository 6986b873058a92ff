/*
 * Holds secondary_archergeneralstatue rows, each a level plus an archer_general_leadership
 * integer, in a static dictionary keyed by the level's text. Rows arrive once through Initialize,
 * which parses them with CreateInstance and keys them with GetKeyInDict. GetInstance reads the
 * dictionary, or the hook installed by TransitionToExternalMode, which can also pass the current
 * rows to a dumper before clearing them. HasInstance, Find and GetCount read only the dictionary.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_secondary_archergeneralstatue {
																			public int secondary_archergeneralstatue_lv;
																public int archer_general_leadership;
											
				/// <summary>
				/// Static, so every caller shares one table.
				/// </summary>
				private static Dictionary<string, building_secondary_archergeneralstatue> _dict_ = new Dictionary<string, building_secondary_archergeneralstatue>();
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												// A second call does nothing, even with different
												// data, so the first successful load wins.
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_secondary_archergeneralstatue obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_secondary_archergeneralstatue CreateInstance(string[] objArr) {
										building_secondary_archergeneralstatue obj = new building_secondary_archergeneralstatue();
																// GetAsInt converts each cell; in the source rows
																// the level must come first and the leadership value
																// second.
																obj.secondary_archergeneralstatue_lv = CSVParser.GetAsInt(objArr[0]);
										obj.archer_general_leadership = CSVParser.GetAsInt(objArr[1]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										// The key is the level's decimal text, so 10 becomes "10",
										// matching what GetInstance and HasInstance build.
										return (secondary_archergeneralstatue_lv.ToString());
								}
								
								public delegate bool building_secondary_archergeneralstatueFilter(building_secondary_archergeneralstatue obj);
								public static List<building_secondary_archergeneralstatue> Find(building_secondary_archergeneralstatueFilter filter) {
												// Find has no external path, so it throws
												// NotImplementedException once a hook is installed.
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_secondary_archergeneralstatue> result = new List<building_secondary_archergeneralstatue>();
												foreach(KeyValuePair<string, building_secondary_archergeneralstatue> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int secondary_archergeneralstatue_lv) {
                                                                string key = ((secondary_archergeneralstatue_lv).ToString());
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_secondary_archergeneralstatue GetInstance(int secondary_archergeneralstatue_lv) {
						if(!_isInited_) {
														// Null here means the table was never loaded; an
														// unknown key after loading throws instead.
														return null;
										}
										string key = ((secondary_archergeneralstatue_lv).ToString());
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_secondary_archergeneralstatue), key) as building_secondary_archergeneralstatue;
										}
										
										building_secondary_archergeneralstatue result = null;
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_secondary_archergeneralstatue的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								// The hook replaces the local path for GetInstance only;
								// HasInstance and GetCount keep reading the dictionary that is
								// cleared below.
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												// Pairs are copied into fresh lists, so the dumper
												// keeps them after the dictionary is cleared; the
												// row objects themselves are shared, not copied.
												foreach(KeyValuePair<string, building_secondary_archergeneralstatue> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_secondary_archergeneralstatue), localKeys, localObjs);
								}
								
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
