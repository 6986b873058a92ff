/*
 * Shows one of two fortress base child objects depending on the fortress building's level. It runs
 * once on Awake and again whenever other code calls it through the static Current reference.
 */
using UnityEngine;
using proto_structs;
using System;
using GDSKit;

public class CityBgMgr:MonoBehaviour {

    /// <summary>
    /// Holds the last instance to wake; CityMediator calls through it to redo the base setup after
    /// each building list refresh.
    /// </summary>
    public static CityBgMgr Current = null;

    void Awake() {
        Current = this;
        ConfigFortressBaseWithLevel();
    }

    //setup fortress base , if fortress level low than 12, use low base, 
    //else use high base
    public void ConfigFortressBaseWithLevel() {
        if (!Application.isPlaying) {
            return;
        }
        if (!App.SceneMgr.IsInCityScene) {
            return;
        }
        Building fortress = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Fortress.ToString().ToLower());
        if (fortress == null) {
            return;
        }
        // Level 12 or above picks the high base: a level 11 fortress activates fortress_base_low
        // and deactivates fortress_base_high.
        int limit = 12;
        bool high = fortress.level >= limit;
        Transform low_t = transform.Find("fortress_base_low");
        if (low_t) {
            low_t.gameObject.SetActive(!high);
        }
        Transform high_t = transform.Find("fortress_base_high");
        if (high_t) {
            high_t.gameObject.SetActive(high);
        }
    }
}
