/*
 * Builds a static, level-keyed table of rallypoint rows with two integer columns from pre-split
 * text rows. Initialize feeds each row through CreateInstance and stores it under the string from
 * GetKeyInDict. GetInstance, HasInstance, Find and GetCount all read that one dictionary.
 * TransitionToExternalMode switches GetInstance to a supplied hook, can first pass the rows to a
 * dumper, and then clears the dictionary.
 */
namespace GDSKit {
		using System;
		using System.Collections.Generic;

		public sealed class building_rallypoint {
																			public int rallypoint_level;
																public int squad_count;
											
				/// <summary>
				/// Holds rows under the string form of rallypoint_level: a level such as 12 becomes
				/// "12", and GetInstance and HasInstance convert their argument the same way.
				/// </summary>
				private static Dictionary<string, building_rallypoint> _dict_ = new Dictionary<string, building_rallypoint>();
				private static bool _isInited_ = false;
								public static void Initialize(List<string[]> data) {
												if(_isInited_) {
																return;
												}
												foreach(string[] objArr in data) {
																building_rallypoint obj = CreateInstance(objArr);
																string key = obj.GetKeyInDict();
																_dict_.Add(key, obj);
												}
												_isInited_ = true;
								}
								
								private static building_rallypoint CreateInstance(string[] objArr) {
										building_rallypoint obj = new building_rallypoint();
																// Column 0 becomes the key and column 1 becomes
																// squad_count; a row with only one cell throws
																// IndexOutOfRangeException.
																obj.rallypoint_level = CSVParser.GetAsInt(objArr[0]);
										obj.squad_count = CSVParser.GetAsInt(objArr[1]);
										
										return obj;
								}
								
								private string GetKeyInDict() {
										return (rallypoint_level.ToString());
								}
								
								public delegate bool building_rallypointFilter(building_rallypoint obj);
								public static List<building_rallypoint> Find(building_rallypointFilter filter) {
												// Filtering works only on the local table, so it
												// refuses to run once a hook is installed.
												if(null != _externalDataSource_) {
																throw new NotImplementedException();
												}
												
												List<building_rallypoint> result = new List<building_rallypoint>();
												foreach(KeyValuePair<string, building_rallypoint> pa in _dict_) {
																if(filter(pa.Value)) {
																				result.Add(pa.Value);
																}
												}
												return result;
								}
				public static bool HasInstance(int rallypoint_level) {
                                                                string key = ((rallypoint_level).ToString());
                                                                return _dict_.ContainsKey(key);
                                }
				public static building_rallypoint GetInstance(int rallypoint_level) {
						if(!_isInited_) {
														return null;
										}
										string key = ((rallypoint_level).ToString());
										if(null != _externalDataSource_) {
														return _externalDataSource_(typeof(building_rallypoint), key) as building_rallypoint;
										}
										
										building_rallypoint result = null;
										// TryGetValue keeps the miss path to a single lookup; a
										// miss throws a plain Exception naming the key.
										if(false == _dict_.TryGetValue(key, out result)) {
														throw new Exception("在名为building_rallypoint的GDS文件中没有发现key : " + key);
										}
										return result;
								}
												
						private static Func<Type, string, object> _externalDataSource_ = null;
						public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, Action<Type, List<string>, List<object>> externalDumper) {
								// The hook is set before the dump. If externalDumper is null while
								// doDump is true, the call throws, the hook stays installed and
								// the dictionary is not cleared.
								_externalDataSource_ = externalHook;
								
								if(doDump) {
												List<string> localKeys = new List<string>();
												List<object> localObjs = new List<object>();
												foreach(KeyValuePair<string, building_rallypoint> pa in _dict_) {
																localKeys.Add(pa.Key);
																localObjs.Add(pa.Value);
												}
												externalDumper(typeof(building_rallypoint), localKeys, localObjs);
								}
								
								_dict_.Clear();
						}
						
						public static int GetCount() {
								return _dict_.Count;
						}
				}

}
