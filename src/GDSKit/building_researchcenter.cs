/*
 * Loads researchcenter rows of two integer columns from pre-split text rows into a static table
 * keyed by level, and serves them by level. Initialize is the only writer. GetInstance needs
 * Initialize to have run, then reads the dictionary or, after TransitionToExternalMode, the
 * installed hook. HasInstance, Find and GetCount see only the local dictionary, which that
 * transition empties.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_researchcenter {
																			public int researchcenter_lv;
																public int research_speed;
											
				private static Dictionary<string, building_researchcenter> _dict_ = new Dictionary<string, building_researchcenter>();
				/// <summary>
				/// Stays false until Initialize finishes a full pass, and nothing in this class
				/// resets it.
				/// </summary>
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																// Each row is parsed, keyed and added in input
																// order; any exception from parsing propagates and
																// stops the loop.
																building_researchcenter obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_researchcenter CreateInstance(string[] objArr) {
										building_researchcenter obj = new building_researchcenter();
																obj.researchcenter_lv = CSVParser.GetAsInt(objArr[0]);
										obj.research_speed = CSVParser.GetAsInt(objArr[1]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										return (researchcenter_lv.ToString());
								}
								
								public delegate bool building_researchcenterFilter(building_researchcenter obj);
								/// <summary>
								/// Results follow Dictionary enumeration order, which is
								/// unspecified, so callers that need level order must sort.
								/// </summary>
								public static List<building_researchcenter> Find(building_researchcenterFilter filter) {
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_researchcenter> result = new List<building_researchcenter>();
												foreach(KeyValuePair<string, building_researchcenter> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int researchcenter_lv) {
                                                                // Level 5 is checked as key "5"; no init check or
                                                                // external-mode check is made.
                                                                string key = ((researchcenter_lv).ToString());
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_researchcenter GetInstance(int researchcenter_lv) {
						if(!_isInited_) {
														return null;
										}
										string key = ((researchcenter_lv).ToString());
										// Once a hook is set, the local dictionary is skipped, so
										// a level that was present before the transition is served
										// only if the hook returns it.
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_researchcenter), key) as building_researchcenter;
										}
										
										building_researchcenter result = null;
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_researchcenter的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_researchcenter> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_researchcenter), localKeys, localObjs);
								}
								
								_dict_.Clear();
						}
						
						/// <summary>
						/// Counts local rows only: the number of rows loaded, or 0 after the
						/// transition.
						/// </summary>
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
