/*
 * Stores secondary_home rows, a level and two integers each, parsed from pre-split text rows into
 * a static dictionary keyed by the level's text. Control flows through Initialize, then
 * GetInstance. TransitionToExternalMode can later move GetInstance onto a hook, optionally dumping
 * the rows to a callback first. It then clears the dictionary that HasInstance, Find and GetCount
 * still read.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_secondary_home {
																			public int secondary_home_lv;
																public int silver_rate;
																public int silver_collectlimit;
											
				/// <summary>
				/// The key type is string although levels are ints; every access converts with
				/// ToString, so 4 is stored and found as "4".
				/// </summary>
				private static Dictionary<string, building_secondary_home> _dict_ = new Dictionary<string, building_secondary_home>();
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												// Guards against double loading: a second call with
												// new rows keeps the old table.
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_secondary_home obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_secondary_home CreateInstance(string[] objArr) {
										building_secondary_home obj = new building_secondary_home();
																obj.secondary_home_lv = CSVParser.GetAsInt(objArr[0]);
										obj.silver_rate = CSVParser.GetAsInt(objArr[1]);
										obj.silver_collectlimit = CSVParser.GetAsInt(objArr[2]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										return (secondary_home_lv.ToString());
								}
								
								public delegate bool building_secondary_homeFilter(building_secondary_home obj);
								public static List<building_secondary_home> Find(building_secondary_homeFilter filter) {
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_secondary_home> result = new List<building_secondary_home>();
												// Collects every row the predicate accepts into a
												// new list, so changing that list leaves the table
												// intact; the row objects are shared.
												foreach(KeyValuePair<string, building_secondary_home> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int secondary_home_lv) {
                                                                string key = ((secondary_home_lv).ToString());
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_secondary_home GetInstance(int secondary_home_lv) {
						// Without a completed Initialize this returns null for every level,
						// whether or not a hook is set.
						if(!_isInited_) {
														return null;
										}
										string key = ((secondary_home_lv).ToString());
										if(null != _externalDataSource_) {
														// Whatever the hook returns for this type and key is
														// passed through, except that an object of another
														// type becomes null via the as cast.
														return _externalDataSource_(typeof(building_secondary_home), key) as building_secondary_home;
										}
										
										building_secondary_home result = null;
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_secondary_home的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								// Passing a null hook leaves GetInstance on the local path, which
								// then finds nothing after the clear below and throws.
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_secondary_home> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_secondary_home), localKeys, localObjs);
								}
								
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
