using UnityEngine;

/// <summary>
/// AssetLoader for prefabs; go is the loaded prefab, not an instance.
/// </summary>
public class GoLoader : AssetLoader<GameObject>
{
    public GoLoader(string name)
        : base(name)
    {
    }

    public GameObject go { get { return asset; } }
}
