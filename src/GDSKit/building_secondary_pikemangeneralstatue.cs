/*
 * Loads a two-column integer table keyed by the level in column 0 and serves rows by that level.
 * Initialize makes one instance per string[] row through CreateInstance and adds it to a static
 * dictionary under the level's string form. GetInstance, HasInstance, Find and GetCount read that
 * dictionary, until TransitionToExternalMode sets a hook, optionally dumps the rows to a
 * caller-supplied dumper and empties it.
 */
namespace GDSKit
{

public sealed class building_secondary_pikemangeneralstatue
{        
    // 对应CSV文件的每列属性
	// 注意，csv文件每行的第一列作为key！
    
    public int secondary_pikemangeneralstatue_lv;
    /// <summary>
    /// Read from column 1 of the row.
    /// </summary>
    public int pikeman_general_leadership;
	
    #region API
    // GDS文件管理地下数据结构接口
		private static System.Collections.Generic.Dictionary<string, building_secondary_pikemangeneralstatue> _dict_ = new System.Collections.Generic.Dictionary<string, building_secondary_pikemangeneralstatue>();
    
    #region 初始化
        private static bool _isInited_ = false;
		//通过传入CSV文件读取的所有string[]对象，建立索引
		public static void Initialize(System.Collections.Generic.List<string[]> data)
        {
            if (_isInited_) return;
            
			foreach(var r in data)
			{
				building_secondary_pikemangeneralstatue e = CreateInstance(r);
				string key = e.GetKeyInDict();
				// Add throws ArgumentException on a repeated level; rows already added stay and
				// the init flag remains false.
				_dict_.Add(key, e);
			}
			
            _isInited_ = true;
		}
		
        // CSV是按照key的方式存储的文件格式
        // 读取一行，即对应为一个对象实例用于表示GDS数据结构的每一条记录
		// 提供实例化方法
		// 将这条记录提取为csv每一列属性
		static private building_secondary_pikemangeneralstatue CreateInstance(string[] objArr)
		{
           	building_secondary_pikemangeneralstatue t = new building_secondary_pikemangeneralstatue();
			// Column 0 is the level and the key source; each row needs at least two columns.
			t.secondary_pikemangeneralstatue_lv = CSVParser.GetAsInt(objArr[0]);
			t.pikeman_general_leadership = CSVParser.GetAsInt(objArr[1]);
			
           	return t;
		}
		
		//获取字典的key，由CSV文件每一行的第一列组成
    	string GetKeyInDict()
    	{
			// Level 2 gives the key "2", built the same way as in HasInstance and GetInstance.
			return secondary_pikemangeneralstatue_lv.ToString();
    	}
    #endregion

    #region 以key为条件检索
		
	
            public delegate bool building_secondary_pikemangeneralstatueFilter(building_secondary_pikemangeneralstatue obj);
	    	public static System.Collections.Generic.List<building_secondary_pikemangeneralstatue> 
                Find(building_secondary_pikemangeneralstatueFilter filter)
        {
            #region 外界代理的额外hook逻辑
            if (_externalDataSource_ != null)
            {
                // Once a hook is set the local rows have been cleared, so Find throws.
                throw new System.NotImplementedException();
            }
            #endregion
            
            var result = new System.Collections.Generic.List<building_secondary_pikemangeneralstatue>();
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
    public static bool HasInstance(int secondary_pikemangeneralstatue_lv)
    {
		string key = secondary_pikemangeneralstatue_lv.ToString();
		// Checks the local dictionary alone, so it returns false for any level after the switch to
		// external mode.
		return _dict_.ContainsKey(key);
	}
	
	//以key为条件检索指定数据
	public static building_secondary_pikemangeneralstatue GetInstance(int secondary_pikemangeneralstatue_lv)
	{
        // Returns null until Initialize has run, and this comes before the hook check, so external
        // mode still requires Initialize.
        if (!_isInited_)
        {
            return null;
        }
        
		string key = secondary_pikemangeneralstatue_lv.ToString();
        
        #region 外界代理的额外hook逻辑
        // A set hook answers every lookup; an object of another type becomes null through the as
        // cast.
        if(_externalDataSource_ != null)
        {
            // 优先从外界数据源查询数据
            return _externalDataSource_(typeof(building_secondary_pikemangeneralstatue), key) as building_secondary_pikemangeneralstatue;
        }
        #endregion
        
		building_secondary_pikemangeneralstatue result = null;
		// An unknown level throws rather than returning null.
		if(!_dict_.TryGetValue(key, out result))
		{
			// 检索失败，检查输入的key是否正确，或者CSV文件是否完整
			throw new System.Exception("在名为" + "building_secondary_pikemangeneralstatue" + "的GDS文件中没有发现key : " + key);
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

        // Regardless of doDump, the dictionary is cleared after this block.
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
            // The dumper receives two lists in which each index pairs a key with its row.
            externalDumper(typeof(building_secondary_pikemangeneralstatue), allKey, allValue);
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
        // Counts only local rows, so this is zero after TransitionToExternalMode.
        return _dict_.Count;
    }
}

} // GDSKit
