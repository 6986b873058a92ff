/*
 * Stores rows of two string columns, building_name and troop_name, in a static table keyed by
 * building_name and built from pre-split text rows. Initialize runs each row through
 * CreateInstance and stores it by name. Lookups, filtering and counting read that dictionary until
 * TransitionToExternalMode empties it and sends GetInstance to a hook.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_relatetroop {
																			public string building_name;
																public string troop_name;
											
				/// <summary>
				/// The default string comparer is ordinal and case-sensitive, so keys "A" and "a"
				/// are separate entries.
				/// </summary>
				private static Dictionary<string, building_relatetroop> _dict_ = new Dictionary<string, building_relatetroop>();
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												// A building_name that appears twice makes Add throw
												// ArgumentException, and _isInited_ stays false.
												foreach(string[] objArr in data) {
																building_relatetroop obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_relatetroop CreateInstance(string[] objArr) {
										building_relatetroop obj = new building_relatetroop();
																// string.Intern makes equal names share one instance
																// across rows and with other interned strings.
																obj.building_name = string.Intern(CSVParser.GetAsString(objArr[0]));
										obj.troop_name = string.Intern(CSVParser.GetAsString(objArr[1]));
										
										return obj;
								}
								
								private string GetKeyInDict() {
										// ToString on a string returns that same string, so the
										// key is building_name exactly as it was read.
										return (building_name.ToString());
								}
								
								public delegate bool building_relatetroopFilter(building_relatetroop obj);
								public static List<building_relatetroop> Find(building_relatetroopFilter filter) {
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_relatetroop> result = new List<building_relatetroop>();
												foreach(KeyValuePair<string, building_relatetroop> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(string building_name) {
                                                                // A null name throws NullReferenceException here,
                                                                // because ToString is called on it.
                                                                string key = ((building_name).ToString());
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_relatetroop GetInstance(string building_name) {
						if(!_isInited_) {
														return null;
										}
										// As in HasInstance, a null name fails here once
										// Initialize has run.
										string key = ((building_name).ToString());
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_relatetroop), key) as building_relatetroop;
										}
										
										building_relatetroop result = null;
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_relatetroop的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_relatetroop> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_relatetroop), localKeys, localObjs);
								}
								
								// After clearing, HasInstance is false for every name and GetCount
								// is 0, while GetInstance still answers through the hook.
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
