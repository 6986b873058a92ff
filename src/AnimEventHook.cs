/*
 * Forwards an animation event to an optional callback, passing the GameObject this component sits
 * on.
 */
using UnityEngine;

public class AnimEventHook : MonoBehaviour
{
    public delegate void AnimFinishCallback(GameObject self);
    public AnimFinishCallback callback = null;

    public void OnAnimEvent()
    {
        if (callback != null)
        {
            callback(gameObject);
        }
    }
}
