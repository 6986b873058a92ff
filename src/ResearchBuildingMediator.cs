/*
 * Attaches a research effect to the research building on open and shows it only while research
 * jobs exist, checked on each heartbeat. The effect lives under an "effect_root" child that is
 * created if missing. The prefab is loaded asynchronously only when that root is empty, and
 * unloaded on removal if the root holds anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using proto_structs;

public class ResearchBuildingMediator : CityBuildingMediator
{
    private const string RESEARCH_EFFECT_NAME = "ef_researchcenter_keyan";
    private GameObject researchEffectRoot = null;

    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.HeartBeat, OnHeartBeat);
    }

    public override void OnOpen(System.Object param)
    {
        base.OnOpen(param);
        AttachResearchEffect();
    }

    public override void OnRemove()
    {
        base.OnRemove();
        if (researchEffectRoot.transform.childCount > 0)
        {
            App.ResMgr.Unload(RESEARCH_EFFECT_NAME, typeof(GameObject));
        }
    }

    private void AttachResearchEffect()
    {
        researchEffectRoot = Utils.FindChild(View.gameObject, "effect_root");
        if (null == researchEffectRoot)
        {
            researchEffectRoot = new GameObject("effect_root");
            Utils.AddChildAndReset(View.gameObject, researchEffectRoot, true, true);
        }
        if (researchEffectRoot.transform.childCount == 0)
        {
            App.ResMgr.LoadAsync<GameObject>(this, RESEARCH_EFFECT_NAME, delegate(GameObject prefab)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                int layer = go.layer;
                // The prefab's own layer is read before parenting and applied to the whole
                // hierarchy afterwards, so the instance ends up on that layer whatever
                // AddChildAndReset does.
                Utils.AddChildAndReset(researchEffectRoot, go, true, true);
                go.SetLayerRec(layer);
            }, delegate(string error)
            {
                Debug.LogError(error);
            });
        }
        // The effect starts hidden; the heartbeat decides when it is shown.
        Utils.SetActive(researchEffectRoot, false);
    }
    private void OnHeartBeat(System.Object param)
    {
        if (null == researchEffectRoot ||
            null == App.ProxyMgr ||
            App.ProxyMgr.JobProxy == null)
        {
            return;
        }
        List<JobVO> jobVOList = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.Research);
        Utils.SetActive(researchEffectRoot, jobVOList.Count > 0);
     }
}
