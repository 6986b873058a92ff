using UnityEngine;

/// <summary>
/// Creates the objects that carry the managers.
/// </summary>
public class GameObjectMgr
{
    /// <summary>
    /// Returns the live T if there is one, else a new object named after T carrying a new T.
    /// </summary>
    public static T FindOrCreate<T>() where T : Component
    {
        T comp = Object.FindObjectOfType<T>();
        if (comp != null)
            return comp;
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    public static GameObject CreateGo(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            Utils.AddChildAndReset(parent.gameObject, go);
        return go;
    }

    public static T CreateComponent<T>(string name, Transform parent) where T : Component
    {
        return CreateGo(name, parent).AddComponent<T>();
    }
}
