/*
 * Drives frame-by-frame sprite animators for troops without Unity Animator components. The first
 * RampUp builds a static table, shared by all instances, that maps animator names to film data
 * whose frames are bound to sprites from one atlas. Each allocated animator is kept in a ref-count
 * wrapper; Update ticks only those still referenced, using the time since the previous Update, and
 * Flush drops released ones. Every animator must be released before RampDown, which asserts this
 * and discards the list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class TroopPuppetController
{
    float lastUpdateTime;

    static Dictionary<string, SyntheticAnimator.FilmInfo[]> synAnimInfoDict;

    public void RampUp()
    {
        if (null == synAnimInfoDict) {
            CreateSpriteData();
        }

        lastUpdateTime = Time.time;
    }
    
    public void RampDown()
    {
        foreach (Utils.RefCountWrapper<SyntheticAnimator> w in synAnimatorWrappers) {
            Utils.Assert(0 == w.RefCount, string.Empty);
        }
        synAnimatorWrappers.Clear();
        synAnimatorWrappers = null;
    }
    
    List<Utils.RefCountWrapper<SyntheticAnimator>> synAnimatorWrappers = new List<Utils.RefCountWrapper<SyntheticAnimator>>();

    /// <summary>
    /// 虚拟动画含有引用计数，需要手工释放
    /// </summary>
    public SyntheticAnimator AllocateSyntheticAnimator(SpriteRenderer render, string animatorName)
    {
        // Instantiate appends a 7-character "(Clone)" suffix; dropping it lets "x(Clone)" look up
        // the table key "x". RampUp must have run first, or the table is still null.
        if (animatorName.EndsWith("(Clone)")) {
            animatorName = animatorName.Remove(animatorName.Length - 7);//remove "(Clone)"
        }
        SyntheticAnimator animator = new SyntheticAnimator(render, synAnimInfoDict[animatorName]);
        Utils.RefCountWrapper<SyntheticAnimator> wrapper = new Utils.RefCountWrapper<SyntheticAnimator>(animator);
        synAnimatorWrappers.Add(wrapper);
        return animator;
    }

    public void ReleaseSyntheticAnimator(SyntheticAnimator animator)
    {
        bool found = false;
        for (int i = 0, imax = synAnimatorWrappers.Count; i < imax; ++i) {
            Utils.RefCountWrapper<SyntheticAnimator> wrapper = synAnimatorWrappers[i];
            if (wrapper.Substance == animator) {
                // Releasing an animator that was never allocated, or one already released, trips
                // one of these asserts.
                Utils.Assert(wrapper.RefCount > 0, string.Empty);
                wrapper.SubRef();
                found = true;
                break;
            }
        }
        Utils.Assert(found, string.Empty);
    }
    
    public void Update() {
        //计算帧间隔
        float lt = lastUpdateTime;
        lastUpdateTime = Time.time;
        // If the clock reads earlier than the previous sample, nothing is ticked this frame, but
        // the new time is still stored.
        if (lastUpdateTime < lt) {
            return;
        }
        float frameInterval = lastUpdateTime - lt;
        
        for (int i = 0, imax = synAnimatorWrappers.Count; i < imax; ++i) {
            Utils.RefCountWrapper<SyntheticAnimator> wrapper = synAnimatorWrappers[i];
            if (wrapper.RefCount > 0) {
                wrapper.Substance.Tick(frameInterval);
            }
        }
    }

    public void Flush() {
        synAnimatorWrappers.RemoveAll(obj => obj.RefCount <= 0);
    }
    
    private static void CreateSpriteData() {
        //1. 从图集里提取所有格子得到表
        Sprite[] allTileSprites = Resources.LoadAll<Sprite>("Battle/Atlas/battle_anim_packer");
        Dictionary<string, Sprite> spriteDict = new Dictionary<string, Sprite>();
        foreach (Sprite s in allTileSprites) {
            spriteDict[s.name] = s;
        }

        //2. 初始化动画信息数据
        TextAsset txt = null;
        // txt is read as soon as Load returns, so this requires the success callback to have run
        // synchronously.
        App.ResMgr.Load<TextAsset>("synthetic_animators", delegate(TextAsset obj) {
            txt = obj;
        }, delegate(string err) {
        });

        synAnimInfoDict = JsonConvert.DeserializeObject<Dictionary<string, SyntheticAnimator.FilmInfo[]>>(txt.text);
        foreach (KeyValuePair<string, SyntheticAnimator.FilmInfo[]> kvp in synAnimInfoDict) {

            foreach (SyntheticAnimator.FilmInfo fi in kvp.Value) {
                // Each frame name is resolved through the atlas table. frameNameArr must be at
                // least as long as frameSpriteDetailArr, and every name must exist in the atlas.
                for (int i = 0, imax = fi.frameSpriteDetailArr.Length; i < imax; ++i) {
                    fi.frameSpriteDetailArr[i].spr = spriteDict[fi.frameNameArr[i]];
                }
            }
        }
        spriteDict = null;
        allTileSprites = null;

        System.GC.Collect();
    }
}
