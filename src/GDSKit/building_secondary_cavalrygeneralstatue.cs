/*
 * Keeps secondary_cavalrygeneralstatue rows, each a level plus a cavalry_general_leadership
 * integer, in a static dictionary keyed by the level's text. Initialize loads them once.
 * GetInstance then answers from the dictionary, or from a hook after TransitionToExternalMode,
 * which may first dump the rows and then clears them. HasInstance, Find and GetCount consult only
 * the dictionary, so after that switch they see an empty table.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_secondary_cavalrygeneralstatue {
																			public int secondary_cavalrygeneralstatue_lv;
																public int cavalry_general_leadership;
											
				/// <summary>
				/// Stays filled until TransitionToExternalMode clears it; nothing else removes
				/// entries.
				/// </summary>
				private static Dictionary<string, building_secondary_cavalrygeneralstatue> _dict_ = new Dictionary<string, building_secondary_cavalrygeneralstatue>();
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_secondary_cavalrygeneralstatue obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																// Add is used rather than the indexer, so a
																// duplicate level stops loading with
																// ArgumentException instead of replacing the first
																// row.
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_secondary_cavalrygeneralstatue CreateInstance(string[] objArr) {
										building_secondary_cavalrygeneralstatue obj = new building_secondary_cavalrygeneralstatue();
																// A row needs at least two cells; any extra cells
																// are ignored.
																obj.secondary_cavalrygeneralstatue_lv = CSVParser.GetAsInt(objArr[0]);
										obj.cavalry_general_leadership = CSVParser.GetAsInt(objArr[1]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										return (secondary_cavalrygeneralstatue_lv.ToString());
								}
								
								public delegate bool building_secondary_cavalrygeneralstatueFilter(building_secondary_cavalrygeneralstatue obj);
								public static List<building_secondary_cavalrygeneralstatue> Find(building_secondary_cavalrygeneralstatueFilter filter) {
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_secondary_cavalrygeneralstatue> result = new List<building_secondary_cavalrygeneralstatue>();
												// Every entry goes through filter. A null filter
												// throws NullReferenceException on the first entry,
												// but not when the table is empty.
												foreach(KeyValuePair<string, building_secondary_cavalrygeneralstatue> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int secondary_cavalrygeneralstatue_lv) {
                                                                string key = ((secondary_cavalrygeneralstatue_lv).ToString());
                                                                // For level 7 this checks key "7" in the local
                                                                // dictionary only.
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_secondary_cavalrygeneralstatue GetInstance(int secondary_cavalrygeneralstatue_lv) {
						if(!_isInited_) {
														// Init is tested before the hook, so GetInstance
														// still needs Initialize even when all data comes
														// from outside.
														return null;
										}
										string key = ((secondary_cavalrygeneralstatue_lv).ToString());
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_secondary_cavalrygeneralstatue), key) as building_secondary_cavalrygeneralstatue;
										}
										
										building_secondary_cavalrygeneralstatue result = null;
										if(false == _dict_.TryGetValue(key, out result)) {
														// A missing level throws a plain Exception with the
														// key in its message.
														throw new Exception("在名为building_secondary_cavalrygeneralstatue的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_secondary_cavalrygeneralstatue> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												// The type argument tells the dumper which table the
												// two parallel lists belong to.
												externalDumper(typeof(building_secondary_cavalrygeneralstatue), localKeys, localObjs);
								}
								
								_dict_.Clear();
						}
						
						public static int GetCount() {
								// Reflects only the rows held locally, not those reachable through
								// the hook.
								return _dict_.Count;
						}
				}

}
