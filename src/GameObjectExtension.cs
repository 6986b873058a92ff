using UnityEngine;

/// <summary>
/// Extension helpers for GameObject.
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    /// Puts go and its whole tree on the layer.
    /// </summary>
    public static void SetLayerRec(this GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
            SetLayerRec(t.GetChild(i).gameObject, layer);
    }
}
