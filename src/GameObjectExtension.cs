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

    /// <summary>
    /// The object's component of type T, added first when it has none.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        if (c == null)
        {
            c = go.AddComponent<T>();
        }
        return c;
    }
}
