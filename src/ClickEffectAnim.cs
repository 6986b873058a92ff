/*
 * Flashes a clicked object by raising the _Mult shader value on all its child sprite renderers
 * from 1 to 2 and back with a ping-pong tween. If a callback is given, it is called at the end and
 * each renderer's original shared material is restored.
 */
using UnityEngine;
using System.Collections.Generic;
public class ClickEffectAnim : MonoBehaviour {
    public static void Add(GameObject go, System.Action callback = null)
    {
        SpriteRenderer[] srs = go.GetComponentsInChildren<SpriteRenderer>();

        Dictionary<SpriteRenderer, Material> oldMats = new Dictionary<SpriteRenderer, Material>();

        GoTweenConfig gtc = new GoTweenConfig().addTweenProperty(new FloatCallbackTweenProterty(1f, 2f, delegate (float obj)
        {
            try
            {
                foreach(SpriteRenderer sr in srs)                
                {
                    // The shared material is recorded before the first sr.material access creates
                    // a per-renderer copy, so the original can be put back later.
                    if (!oldMats.ContainsKey(sr))
                    {
                        oldMats.Add(sr, sr.sharedMaterial);
                    }
                    sr.material.SetFloat("_Mult", obj);
                }
            }
            catch
            {

            }
        }, false));
        gtc.loopType = GoLoopType.PingPong;
        gtc.setIterations(2);
        if (callback != null)
        {
            gtc.onComplete(delegate(AbstractGoTween obj)
            {
                callback();
                foreach (SpriteRenderer sr in srs)
                {
                    if (sr == null)
                        return;
                    sr.material = oldMats[sr];
                }
                oldMats.Clear();
            });
        }

        Go.to(go, 0.2f, gtc);
    }
}
