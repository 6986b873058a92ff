/*
 * Keeps a static lookup table of officer quarter rows, three integer columns each, parsed from
 * pre-split text rows and keyed by level. Initialize fills the shared dictionary through
 * CreateInstance and GetKeyInDict, and GetInstance, HasInstance, Find and GetCount read it. After
 * TransitionToExternalMode the dictionary is emptied and GetInstance asks the installed hook
 * instead. Initialize must still have run first, or GetInstance returns null.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_officerquarter {
																			public int officerquarter_lv;
																public int general_capacity;
																public int increase_skill_point;
											
				/// <summary>
				/// Keys are the level's ToString text, so level 3 sits under "3"; every lookup
				/// rebuilds the key the same way.
				/// </summary>
				private static Dictionary<string, building_officerquarter> _dict_ = new Dictionary<string, building_officerquarter>();
				private static bool _isInited_ = false;
								/// <summary>
								/// Runs only once, and later calls return at once. A repeated level
								/// makes Dictionary.Add throw ArgumentException, which leaves
								/// _isInited_ false with the earlier rows already stored.
								/// </summary>
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_officerquarter obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_officerquarter CreateInstance(string[] objArr) {
										building_officerquarter obj = new building_officerquarter();
																// Cells are read by position (0 is the level, then 1
																// and 2), so a row with fewer than three cells
																// throws IndexOutOfRangeException.
																obj.officerquarter_lv = CSVParser.GetAsInt(objArr[0]);
										obj.general_capacity = CSVParser.GetAsInt(objArr[1]);
										obj.increase_skill_point = CSVParser.GetAsInt(objArr[2]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										return (officerquarter_lv.ToString());
								}
								
								public delegate bool building_officerquarterFilter(building_officerquarter obj);
								public static List<building_officerquarter> Find(building_officerquarterFilter filter) {
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_officerquarter> result = new List<building_officerquarter>();
												foreach(KeyValuePair<string, building_officerquarter> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int officerquarter_lv) {
                                                                string key = ((officerquarter_lv).ToString());
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_officerquarter GetInstance(int officerquarter_lv) {
						// This check comes before the hook check, so before Initialize the result
						// is null even in external mode.
						if(!_isInited_) {
														return null;
										}
										string key = ((officerquarter_lv).ToString());
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_officerquarter), key) as building_officerquarter;
										}
										
										building_officerquarter result = null;
										// A missing level throws a plain Exception whose message
										// includes the key, instead of returning null.
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_officerquarter的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_officerquarter> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_officerquarter), localKeys, localObjs);
								}
								
								// Clearing happens after the dump, so the dumper still sees every
								// stored row; GetCount then reports 0.
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
