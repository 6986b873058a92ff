/*
 * Keeps the alliance shop's ware rows in a static table keyed by ware_id text. CreateInstance
 * parses each row, and Initialize loads the table once. GetInstance, HasInstance and Find read
 * from it. After TransitionToExternalMode, lookups by id go through an installed hook and the
 * local table is empty. Each ware carries a nested content record unpacked from one packed cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GDSKit
{
    public sealed class alliance_shop
    {
        public int ware_id;
        /// <summary>
        /// Filled from the sub-fields of cell 1 in the order type, name, quantity.
        /// </summary>
        public class composed_ware_content
        {
            public int ware_type;
            public string ware_name;
            public int ware_quantity;
        }
        public composed_ware_content ware_content;
        public int limit_alliance_level;
        public int ware_order;
        public int ware_price;
        public delegate bool alliance_shopFilter(alliance_shop obj);

        private static System.Func<Type, string, object> _externalDataSource_;

        static Dictionary<string, alliance_shop> _dict_ = new Dictionary<string, alliance_shop>();
        static bool _isInited_ = false;
        /// <summary>
        /// Rows become objects and are added in input order; a duplicate ware_id throws from
        /// Dictionary.Add and leaves the table half loaded and not marked as ready.
        /// </summary>
        public static void Initialize(List<string[]> data)
        {
            if(_isInited_)
            {
                return;
            }
            foreach(var arr in data)
            {
                var obj = CreateInstance(arr);
                var key = obj.GetKeyInDict();
                _dict_.Add(key, obj);
            }
            _isInited_ = true;
        }

        /// <summary>
        /// Needs at least five cells: id, packed content, then level limit, order and price at
        /// positions 2 to 4.
        /// </summary>
        static alliance_shop CreateInstance(string[] objArr)
        {
            alliance_shop obj = new alliance_shop();
            obj.ware_id = CSVParser.GetAsInt(objArr[0]);
            {
                var arr = CSVParser.GetAsStructData(objArr[1]);
                
                obj.ware_content = new alliance_shop.composed_ware_content();
                obj.ware_content.ware_type = CSVParser.GetAsInt(arr[0]);
                // Interned so that wares with the same name share one string instance.
                obj.ware_content.ware_name = String.Intern(CSVParser.GetAsString(arr[1]));
                obj.ware_content.ware_quantity = CSVParser.GetAsInt(arr[2]);
                
            }
            obj.limit_alliance_level = CSVParser.GetAsInt(objArr[2]);
            obj.ware_order = CSVParser.GetAsInt(objArr[3]);
            obj.ware_price = CSVParser.GetAsInt(objArr[4]);
            return obj;
        }
        String  GetKeyInDict()
        {
            return ware_id.ToString();
        }
        /// <summary>
        /// Scans every stored ware and collects matches into a new list; for example, a filter on
        /// limit_alliance_level keeps only wares whose level limit passes it.
        /// </summary>
        public static  List<alliance_shop> Find(alliance_shop.alliance_shopFilter filter)
        {
            if(_externalDataSource_ != null)
            {
                throw new System.NotImplementedException();
            }
            List<alliance_shop> result = new List<alliance_shop>();
            foreach(var pair in _dict_)
            {
                if (filter(pair.Value))
                {
                    result.Add(pair.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// Only the local table is checked, so after the external switch this is false for every
        /// id.
        /// </summary>
        public static bool HasInstance( int ware_id)
        {
			string key = ware_id.ToString();
			return _dict_.ContainsKey(key);

        }
        public static alliance_shop GetInstance(int ware_id)
        {
            if (!_isInited_)
            {
                return null;
            }
			
			string key = ware_id.ToString();
			if (_externalDataSource_ != null)
			{
				// A hook result of another type is turned into null by the as cast.
				return _externalDataSource_(typeof(alliance_shop), key) as alliance_shop;
			}
            alliance_shop obj = null;
            // An unknown id throws an exception whose message includes the key, unlike the null
            // returned before loading.
            if (!_dict_.TryGetValue(key, out obj))
            {
                throw new System.Exception(@"在名为alliance_shop的GDS文件中没有发现key : " + key);
            }
		
            return obj;
        }
        
        /// <summary>
        /// The hook is stored first, then rows are optionally dumped as parallel key and value
        /// lists, then the table is cleared; GetCount afterwards is 0.
        /// </summary>
        public static void TransitionToExternalMode(Func<Type, string, object> externalHook, bool doDump, System.Action<Type, List<string>, List<object>> externalDumper)
        {
            _externalDataSource_ = externalHook;
            if (doDump)
            {
                List<string> keys = new List<string>();
                List<object> values = new List<object>();
                foreach (var pair in _dict_)
                {
                    keys.Add(pair.Key);
                    values.Add(pair.Value);
                }
                externalDumper(typeof(alliance_shop), keys, values);
                
            }
            _dict_.Clear();
        }
        public static int GetCount()
        {
            return _dict_.Count;
        }
    }
}
