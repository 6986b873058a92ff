/*
 * Implements IResourceProvider directly on Unity's Resources folder. Loads go through
 * Resources.Load, single unloads do nothing, and UnloadAll only asks Unity to release unused
 * assets. Names reach Resources.Load unchanged, so they are paths inside a Resources folder
 * without extension.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 从本地快速加载资源
/// </summary>
public class LocalResourceProvider : IResourceProvider
{
    public LocalResourceProvider()
    {

    }

    public Object LoadResourceSync(string relativeName, System.Type type)
    {
        return LoadResourceImp(relativeName, type);
    }

    /// <summary>
    /// Runs the load synchronously and calls sc or fc before returning; fc fires when
    /// Resources.Load returns null.
    /// </summary>
    public void LoadResourceAsync(string relativeName, System.Type type, System.Action<Object> sc, System.Action fc)
    {
        var ret = LoadResourceImp(relativeName, type);
        if (ret != null)
        {
            sc(ret);
        }
        else
        {
            fc();
        }
    }

    public void UnloadResource(string assetPathRelative, System.Type type)
    {
        UnloadResourceImp(assetPathRelative, type);
    }

    public void UnloadAll()
    {
        UnloadAllImp();
    }

    /// <summary>
    /// There are no lookup tables here, so there is nothing to rebuild.
    /// </summary>
    public void OnResourceUpdated()
    {
    }

    Object LoadResourceImp(string relativeName, System.Type type)
    {
        return Resources.Load(relativeName, type);
    }

    void UnloadResourceImp(string assetPathRelative, System.Type type)
    {

    }

    void UnloadAllImp()
    {
        Resources.UnloadUnusedAssets();
    }

    IEnumerator PrepareResourceImp(string relativeName, System.Type type)
    {
        yield break;
    }
}
