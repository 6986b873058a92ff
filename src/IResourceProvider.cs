using UnityEngine;

/// <summary>
/// Where ResMgr gets its assets from: Resources (LocalResourceProvider) or asset bundles
/// (AssetBundleResourceProvider). Names are paths relative to the resource root.
/// </summary>
public interface IResourceProvider
{
    Object LoadResourceSync(string relativeName, System.Type type);

    void LoadResourceAsync(string relativeName, System.Type type, System.Action<Object> sc, System.Action fc);

    void UnloadResource(string relativeName, System.Type type);

    void UnloadAll();

    void OnResourceUpdated();
}
