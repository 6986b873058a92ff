/*
 * Holds the player's general-fragment counts and replaces them wholesale whenever the server sends
 * a fragment list. From those counts it derives a per-fragment flag saying whether a general can
 * be composed. It also builds composition and decomposition requests, predicts how many fragments
 * a decomposition yields, and lists decomposable generals and fragments for display. Lookups
 * combine the count dictionary with general_fragment_state definitions and the general proxy, and
 * DoInit and DoDestroy register and remove the network listener as a pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GDSKit;
using common;

public class GeneralFragmentProxy : Proxy
{
    //---------------------------------------------------------		
    // Fields
    //---------------------------------------------------------
    private Dictionary<string, int> _fragment_dict = new Dictionary<string, int>();

    /// <summary>
    /// Maps each fragment name to its composability and is rebuilt from _fragment_dict by
    /// UpdateComposableFlag. Names absent here count as not composable.
    /// </summary>
    private Dictionary<string, bool> _composableFlag = new Dictionary<string, bool>();

    
    
    //---------------------------------------------------------		
    // Data Part
    //---------------------------------------------------------
    public GeneralFragmentProxy() {
    }

    /// <summary>
    /// Returns the field itself rather than a copy, so callers see later server updates and can
    /// also modify the counts.
    /// </summary>
    public Dictionary<string, int> FragmentDict {
        get {
            return _fragment_dict;
        }
    }

    public int GetFragmentNumber(string name) 
    {
        int rs = 0;
        // Unknown names yield 0 rather than throwing.
        if (_fragment_dict.TryGetValue(name, out rs))
        {
            return rs;
        }
        
        return 0;        
    }
    
    public int GetFragmentNumberByGeneralName(string generalName)
    {
        // Fragment keys are the general name plus this suffix, so general X is looked up as
        // X_fragment.
        return GetFragmentNumber(generalName + "_fragment");
    }

    public general_fragment_state GetFragmentInfoByGeneralName(string generalName)
    {
        List<general_fragment_state> rs = general_fragment_state.Find(
            (general_fragment_state obj) =>
                {
                return obj.fragment_matching_general == generalName;
                
            });
        
        // Exactly one definition must match the general; with none, rs[0] throws.
        Utils.Assert(1 == rs.Count, string.Empty);
        
        return rs[0];
    }
    
    #region Proxy overrides
    public override void DoInit() 
    {
        // Fragment lists are applied only between this registration and its removal in DoDestroy,
        // which uses the same handler.
        App.SocketMgr.AddListener(ResponseId.GENERAL_FRAGMENT_LIST, OnRpGeneralFragmentList);
    }

    public override void DoDestroy() 
    {
        App.SocketMgr.RmListener(ResponseId.GENERAL_FRAGMENT_LIST, OnRpGeneralFragmentList);
    }
    #endregion
    
    #region Network Rp handlers
    private void OnRpGeneralFragmentList(object vo)
    {
        proto_structs.RpGeneralFragmentList pb = vo as proto_structs.RpGeneralFragmentList;
        
        // The server list is authoritative: clearing first drops fragments no longer reported, and
        // Add throws if one message repeats a name.
        _fragment_dict.Clear();
        
        foreach (proto_structs.GeneralFragment gf in pb.list)
        {
            _fragment_dict.Add(gf.name, gf.quantity);
        }
        
        App.EventMgr.Post(EventId.GeneralFragmentUpdated, null);
        
        UpdateComposableFlag();
    }
    #endregion
    
    #region API
    /// <summary>
    /// The universalFragmentNumber argument is sent as the number of universal fragments to use.
    /// </summary>
    public void Composite(string fragmentName, int universalFragmentNumber, SocketMgr.SuccessCallback sc)
    {
        proto_structs.RqCompositeGeneral rq = RequestVO.Create<proto_structs.RqCompositeGeneral>();
        rq.type = fragmentName;
        
        // The cast is unchecked, so a negative argument wraps to a large unsigned value.
        rq.uniFragQty = (uint)universalFragmentNumber;
        
        App.SocketMgr.SendProto(RequestId.H_PUT_COMPOSITE_GENERAL, rq.rqData.seqNum, rq, true, sc, null);
    }
    
    
    // input generalNames and fragmentNames
    // generalNames: List<generalName>
    // fragmentNames: List<fragmentName>
    public void Decompose(HashSet<string> generalNames, 
                          HashSet<string> fragmentNames, 
                          SocketMgr.SuccessCallback sc)
    {
        proto_structs.RqDeCompositeGeneral rq = RequestVO.Create<proto_structs.RqDeCompositeGeneral>();

        foreach (string _fragname in fragmentNames)
        {
            rq.fragmentTypes.Add(_fragname);                    
        }

        foreach (string _name in generalNames)
        {
            // Each name must resolve to a known general, because the id is read from the lookup
            // result directly.
            proto_structs.General general = App.ProxyMgr.GeneralProxy.GetGeneralByName(_name);
            
            rq.generalIds.Add(general.id);
        }
                
        App.SocketMgr.SendProto(RequestId.H_PUT_DECOMPOSITE_GENERAL,
                                      rq.rqData.seqNum, 
                                      rq,
                                      true,
                                      sc,
                                      null);
    }
    
    public int PredictDecompose(
        HashSet<string> generalNames, 
        HashSet<string> fragmentNames)
    {
        // Each general is valued at its exchange count times its per-fragment value, and each
        // fragment at its value times the held count. For example, a general with
        // generl_exchange_fragment 10 and value 2 gives 20, and 5 held fragments of value 3 give
        // 15, so the result is 35.
        int decomposedFragnum = 0;
        
        
        foreach (string _name in generalNames)
        {
            Utils.Assert(null != App.ProxyMgr.GeneralProxy.GetGeneralByName(_name), string.Empty);
            
            general_fragment_state fragState = GetFragmentInfoByGeneralName(_name);
            
            decomposedFragnum += fragState.generl_exchange_fragment *
                                    fragState.general_fragment_value;
        }            
        
        foreach (string _name in fragmentNames)
        {
            int count = GetFragmentNumber(_name);
            
            // Every listed fragment must be held at least once.
            Utils.Assert(count > 0, string.Empty);
            
            general_fragment_state fragState = general_fragment_state.GetInstance(_name);
            
            decomposedFragnum += fragState.general_fragment_value * count;
        }
        
        return decomposedFragnum;
    }
    
    // 获得经过排序的可分解武将和碎片列表
    public class DecomposableUnitVO
    {
        public bool isFragment;
        public string ico;
        public uint count;
        public bool chosen;
        
        // 如果是武将，就代表本地通讯录中的武将对象
        // 否则，就代表碎片定义对象
        public object para;
    }
    
    /// <summary>
    /// Generals come first, in the order the general proxy returns them, with count left at 0.
    /// Fragments follow, sorted by comparing the generals they belong to, and that sort replaces
    /// the dictionary's unspecified order.
    /// </summary>
    public List<DecomposableUnitVO> GetDecomposableUnits()
    {
        List<DecomposableUnitVO> rs = new List<DecomposableUnitVO>();

        List<proto_structs.General> generals = App.ProxyMgr.GeneralProxy.GetGeneralListForDecompose();
        foreach (proto_structs.General general in generals)
        {
            DecomposableUnitVO unit = new DecomposableUnitVO();
            unit.chosen = false;
            unit.isFragment = false;
            unit.ico = "gnr_icon_" + general.name.ToLower();
            unit.para = general;
            
            rs.Add(unit);
        }
        
        List<DecomposableUnitVO> fragments = new List<DecomposableUnitVO>();
        foreach (KeyValuePair<string, int> fragmentKv in _fragment_dict)
        {
            DecomposableUnitVO unit = new DecomposableUnitVO();
            unit.chosen = false;
            unit.isFragment = true;
            general_fragment_state fg = general_fragment_state.GetInstance(fragmentKv.Key);
            
            unit.ico = fg.general_fragment_icon;
            unit.count = (uint)fragmentKv.Value;
            unit.para = fg;
            
            fragments.Add(unit);
        }  
        fragments.Sort(
            (DecomposableUnitVO f1, DecomposableUnitVO f2)=>
            {
                return App.ProxyMgr.GeneralProxy.CompareGeneralForDecompose(
                            (f1.para as general_fragment_state).fragment_matching_general,
                            (f2.para as general_fragment_state).fragment_matching_general);
            }
            );
        
        rs.AddRange(fragments);
        
        return rs;
    }    
    
    #endregion

    
    // ==============================
    // 武将碎片升级提示
    public bool IsFragmentComposable(string fragmentName)
    {
        bool flag = false;
        if (_composableFlag.TryGetValue(fragmentName, out flag))
        {
            return flag;
        }
        else
        {
            return false;
        }        
    }
    
    public bool HasComposableFragment()
    {
        // Returns true as soon as any fragment is flagged composable.
        foreach (var pair in _composableFlag)
        {
            if (pair.Value)
            {
                return true;
            }
        }
        return false;
    }
    
    public void UpdateComposableFlag()
    {
        _composableFlag.Clear();
        
        foreach (var kv in FragmentDict)
        {
            string fragName = kv.Key;
            int num = kv.Value;
            
            general_fragment_state fragState = App.GDSMgr.Getgeneral_fragment_state(fragName);
            
            bool isExist = (null != App.ProxyMgr.GeneralProxy.GetGeneralByName(fragState.fragment_matching_general));
            // A fragment is composable when the held count reaches the exchange requirement and
            // the matching general is not yet owned. For example, 30 held against a requirement of
            // 30 gives true unless that general already exists.
            _composableFlag.Add(fragName, num >= fragState.generl_exchange_fragment && !isExist);            
        }   
    }
}
