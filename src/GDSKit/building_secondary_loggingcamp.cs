/*
 * Loads a three-column integer table keyed by the level in column 0 and serves lookups by that
 * level. Initialize builds one instance per string[] row with CreateInstance and files it in a
 * static dictionary under the level's string. GetInstance, HasInstance, Find and GetCount all work
 * on that dictionary, until TransitionToExternalMode installs a hook, optionally dumps the rows
 * and clears the dictionary.
 */
namespace GDSKit
{

public sealed class building_secondary_loggingcamp
{        
    // 对应CSV文件的每列属性
	// 注意，csv文件每行的第一列作为key！
    
    public int secondary_loggingcamp_lv;
    /// <summary>
    /// Read from column 1.
    /// </summary>
    public int wood_rate;
    /// <summary>
    /// Read from column 2.
    /// </summary>
    public int wood_collectlimit;
	
    #region API
    // GDS文件管理地下数据结构接口
		private static System.Collections.Generic.Dictionary<string, building_secondary_loggingcamp> _dict_ = new System.Collections.Generic.Dictionary<string, building_secondary_loggingcamp>();
    
    #region 初始化
        private static bool _isInited_ = false;
		//通过传入CSV文件读取的所有string[]对象，建立索引
		public static void Initialize(System.Collections.Generic.List<string[]> data)
        {
            if (_isInited_) return;
            
			foreach(var r in data)
			{
				building_secondary_loggingcamp e = CreateInstance(r);
				string key = e.GetKeyInDict();
				// A repeated level makes Add throw ArgumentException; earlier rows remain stored
				// and the init flag is left false.
				_dict_.Add(key, e);
			}
			
            _isInited_ = true;
		}
		
        // CSV是按照key的方式存储的文件格式
        // 读取一行，即对应为一个对象实例用于表示GDS数据结构的每一条记录
		// 提供实例化方法
		// 将这条记录提取为csv每一列属性
		static private building_secondary_loggingcamp CreateInstance(string[] objArr)
		{
           	building_secondary_loggingcamp t = new building_secondary_loggingcamp();
			// Column 0 gives the level used as key; a row shorter than three columns makes the
			// index access throw.
			t.secondary_loggingcamp_lv = CSVParser.GetAsInt(objArr[0]);
			t.wood_rate = CSVParser.GetAsInt(objArr[1]);
			t.wood_collectlimit = CSVParser.GetAsInt(objArr[2]);
			
           	return t;
		}
		
		//获取字典的key，由CSV文件每一行的第一列组成
    	string GetKeyInDict()
    	{
			// Level 12 becomes the key "12", matching how the lookup methods turn their int
			// argument into a key.
			return secondary_loggingcamp_lv.ToString();
    	}
    #endregion

    #region 以key为条件检索
		
	
            public delegate bool building_secondary_loggingcampFilter(building_secondary_loggingcamp obj);
	    	public static System.Collections.Generic.List<building_secondary_loggingcamp> 
                Find(building_secondary_loggingcampFilter filter)
        {
            #region 外界代理的额外hook逻辑
            if (_externalDataSource_ != null)
            {
                // With a hook installed the local rows are gone, so Find throws instead of
                // filtering.
                throw new System.NotImplementedException();
            }
            #endregion
            
            var result = new System.Collections.Generic.List<building_secondary_loggingcamp>();
	        foreach(var kvpair in _dict_)
	        {
	            if (filter(kvpair.Value))
	            {
	                // 加入到筛选结果集
	                result.Add(kvpair.Value);
	            }
	        }

	        return result;
        }
        
		
	//以key为条件检索是否存在指定数据
    public static bool HasInstance(int secondary_loggingcamp_lv)
    {
		string key = secondary_loggingcamp_lv.ToString();
		// Looks only in the local dictionary, so after the switch to external mode it reports
		// false for every level.
		return _dict_.ContainsKey(key);
	}
	
	//以key为条件检索指定数据
	public static building_secondary_loggingcamp GetInstance(int secondary_loggingcamp_lv)
	{
        // Null is returned before Initialize even if a hook exists, because this check runs first.
        if (!_isInited_)
        {
            return null;
        }
        
		string key = secondary_loggingcamp_lv.ToString();
        
        #region 外界代理的额外hook逻辑
        // The hook takes priority over the dictionary; a result of another type turns into null
        // through the as cast.
        if(_externalDataSource_ != null)
        {
            // 优先从外界数据源查询数据
            return _externalDataSource_(typeof(building_secondary_loggingcamp), key) as building_secondary_loggingcamp;
        }
        #endregion
        
		building_secondary_loggingcamp result = null;
		// A missing level raises an exception naming the table and the key.
		if(!_dict_.TryGetValue(key, out result))
		{
			// 检索失败，检查输入的key是否正确，或者CSV文件是否完整
			throw new System.Exception("在名为" + "building_secondary_loggingcamp" + "的GDS文件中没有发现key : " + key);
		}
		return result;
	}
    #endregion

    #region 给外界一个机会来尝试拦截并代理数据查询功能
    // 当外界实现了更加高级的数据管理逻辑时，可通过此机制进行拦截
    private static System.Func<System.Type, string, object> _externalDataSource_;
        
    public static void TransitionToExternalMode(
        System.Func<System.Type, string, object> externalHook, // 此函数作为钩子，数据查询转向外界数据源
		bool doDump, // 是否要在转换时刻，导出内存中的local数据到外界
        System.Action<System.Type, System.Collections.Generic.List<string>, System.Collections.Generic.List<object>> externalDumper // 外界人工实现的数据转储功能
    )
    {
        _externalDataSource_ = externalHook;

        // Whatever doDump is, the dictionary is emptied once this block ends.
        if (doDump)
        {
            // 执行转储
            var allKey = new System.Collections.Generic.List<string>();
            var allValue = new System.Collections.Generic.List<object>();
            foreach(var kvp in _dict_)
            {
                allKey.Add(kvp.Key);
                allValue.Add(kvp.Value);
            }
            // The dumper receives keys and rows in two index-aligned lists.
            externalDumper(typeof(building_secondary_loggingcamp), allKey, allValue);
        }
        
        // 确保当前表格的内存能被释放
        _dict_.Clear();
    }
    #endregion
    
    #endregion
    
    // 额外接口代码
    
        
	// 获取数据总数
    public static int GetCount()
    {
        // Reflects the local dictionary only, which is empty after TransitionToExternalMode.
        return _dict_.Count;
    }
}

} // GDSKit
