/*
 * Keeps the transition label behind a static instance that Awake sets, so a later Awake replaces
 * it. SetInfo updates the text and forces the parent layout to refresh. Remove clears the instance
 * and destroys the object.
 */
using System;
using UnityEngine;

public class SceneTransitionManager : MonoBehaviour
{
    public UILabel lblContent;

    private static SceneTransitionManager mInstance;

    public static SceneTransitionManager Instance
    {
        get { return mInstance; }
    }

    void Awake()
    {
        mInstance = this;
    }

    public void Remove()
    {
        mInstance = null;
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void SetInfo(string content)
    {
        lblContent.text = content;
        var anchor = lblContent.GetComponent<GUIAnchor>().parentAnchor;
        anchor.ForceUpdateLayouts();
    }   
}
