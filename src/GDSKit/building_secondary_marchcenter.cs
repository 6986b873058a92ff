/*
 * Loads a two-column integer table keyed by the level in column 0 and answers lookups by that
 * level. Initialize converts each string[] row to an instance with CreateInstance and stores it in
 * a static dictionary under the level's string. The lookup methods and GetCount use that
 * dictionary until TransitionToExternalMode sets a hook and clears it, after which GetInstance
 * goes to the hook and Find throws.
 */
namespace GDSKit
{

public sealed class building_secondary_marchcenter
{        
    // 对应CSV文件的每列属性
	// 注意，csv文件每行的第一列作为key！
    
    public int secondary_marchcenter_lv;
    /// <summary>
    /// Read from column 1.
    /// </summary>
    public int other_region_march_speed;
	
    #region API
    // GDS文件管理地下数据结构接口
		private static System.Collections.Generic.Dictionary<string, building_secondary_marchcenter> _dict_ = new System.Collections.Generic.Dictionary<string, building_secondary_marchcenter>();
    
    #region 初始化
        private static bool _isInited_ = false;
		//通过传入CSV文件读取的所有string[]对象，建立索引
		public static void Initialize(System.Collections.Generic.List<string[]> data)
        {
            if (_isInited_) return;
            
			foreach(var r in data)
			{
				building_secondary_marchcenter e = CreateInstance(r);
				string key = e.GetKeyInDict();
				// Two rows with the same level make Add throw ArgumentException, leaving the rows
				// added so far in place and the flag false.
				_dict_.Add(key, e);
			}
			
            _isInited_ = true;
		}
		
        // CSV是按照key的方式存储的文件格式
        // 读取一行，即对应为一个对象实例用于表示GDS数据结构的每一条记录
		// 提供实例化方法
		// 将这条记录提取为csv每一列属性
		static private building_secondary_marchcenter CreateInstance(string[] objArr)
		{
           	building_secondary_marchcenter t = new building_secondary_marchcenter();
			// Column 0 holds the level that becomes the key; rows need at least two columns.
			t.secondary_marchcenter_lv = CSVParser.GetAsInt(objArr[0]);
			t.other_region_march_speed = CSVParser.GetAsInt(objArr[1]);
			
           	return t;
		}
		
		//获取字典的key，由CSV文件每一行的第一列组成
    	string GetKeyInDict()
    	{
			// Level 7 is stored under "7", the same string the lookup methods build from their
			// int.
			return secondary_marchcenter_lv.ToString();
    	}
    #endregion

    #region 以key为条件检索
		
	
            public delegate bool building_secondary_marchcenterFilter(building_secondary_marchcenter obj);
	    	public static System.Collections.Generic.List<building_secondary_marchcenter> 
                Find(building_secondary_marchcenterFilter filter)
        {
            #region 外界代理的额外hook逻辑
            if (_externalDataSource_ != null)
            {
                // External mode empties the dictionary, so this path throws rather than filter
                // nothing.
                throw new System.NotImplementedException();
            }
            #endregion
            
            var result = new System.Collections.Generic.List<building_secondary_marchcenter>();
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
    public static bool HasInstance(int secondary_marchcenter_lv)
    {
		string key = secondary_marchcenter_lv.ToString();
		// Only the local dictionary is checked, so the answer is false for every level after the
		// switch.
		return _dict_.ContainsKey(key);
	}
	
	//以key为条件检索指定数据
	public static building_secondary_marchcenter GetInstance(int secondary_marchcenter_lv)
	{
        // Before Initialize this yields null, and since it precedes the hook check, external mode
        // also depends on Initialize.
        if (!_isInited_)
        {
            return null;
        }
        
		string key = secondary_marchcenter_lv.ToString();
        
        #region 外界代理的额外hook逻辑
        // When a hook is set it answers the lookup; the as cast gives null for an object of
        // another type.
        if(_externalDataSource_ != null)
        {
            // 优先从外界数据源查询数据
            return _externalDataSource_(typeof(building_secondary_marchcenter), key) as building_secondary_marchcenter;
        }
        #endregion
        
		building_secondary_marchcenter result = null;
		// A level absent from the table throws instead of returning null.
		if(!_dict_.TryGetValue(key, out result))
		{
			// 检索失败，检查输入的key是否正确，或者CSV文件是否完整
			throw new System.Exception("在名为" + "building_secondary_marchcenter" + "的GDS文件中没有发现key : " + key);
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

        // The dictionary is cleared after this block in both cases of doDump.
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
            // Keys and rows are passed as two lists aligned by index.
            externalDumper(typeof(building_secondary_marchcenter), allKey, allValue);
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
        // Counts the local dictionary only, giving zero after TransitionToExternalMode.
        return _dict_.Count;
    }
}

} // GDSKit
