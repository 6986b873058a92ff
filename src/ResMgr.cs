using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads assets by name through the provider AppEnv.UseAssetBundle picks. Every load must be
/// matched by an Unload of the same name and type; the provider decides when memory is freed.
/// </summary>
public class ResMgr : MonoBehaviour
{
    public delegate void OnAssetLoadedSuccess<T>(T obj) where T : Object;
    public delegate void OnAssetLoadedFailed(string error);

    /// <summary>
    /// One asset of a batch load; obj is set once it has loaded.
    /// </summary>
    public class LoadRequestInfo
    {
        public string name;
        public Type type;
        public Object obj;
    }

    private IResourceProvider _provider;

    IResourceProvider Provider
    {
        get
        {
            if (_provider == null)
            {
                if (AppEnv.UseAssetBundle)
                    _provider = gameObject.AddComponent<AssetBundleResourceProvider>();
                else
                    _provider = new LocalResourceProvider();
            }
            return _provider;
        }
    }

    static string LoadError(string name, Type type)
    {
        return "ResMgr failed to load " + name + " (" + type.Name + ")";
    }

    /// <summary>
    /// Returns null when the asset is missing.
    /// </summary>
    public T LoadSync<T>(string name) where T : Object
    {
        return Provider.LoadResourceSync(name, typeof(T)) as T;
    }

    /// <summary>
    /// Calls sc or fc before it returns.
    /// </summary>
    public void Load<T>(string name, OnAssetLoadedSuccess<T> sc, OnAssetLoadedFailed fc = null) where T : Object
    {
        T obj = LoadSync<T>(name);
        if (obj != null)
        {
            if (sc != null)
                sc(obj);
        }
        else if (fc != null)
        {
            fc(LoadError(name, typeof(T)));
        }
    }

    /// <summary>
    /// The callbacks are dropped, and the asset released, when owner has been destroyed by the time
    /// the load completes.
    /// </summary>
    public void LoadAsync<T>(MonoBehaviour owner, string name, OnAssetLoadedSuccess<T> sc, OnAssetLoadedFailed fc = null) where T : Object
    {
        Provider.LoadResourceAsync(name, typeof(T), (obj) =>
        {
            if (owner == null)
            {
                Unload(name, typeof(T));
                return;
            }
            if (sc != null)
                sc(obj as T);
        }, () =>
        {
            if (owner != null && fc != null)
                fc(LoadError(name, typeof(T)));
        });
    }

    /// <summary>
    /// Loads every request; onComplete runs once all have loaded, onFailed at the first that fails
    /// (the ones loaded before it are released).
    /// </summary>
    public void LoadAsync(MonoBehaviour owner, LoadRequestInfo[] requests, Action onComplete, OnAssetLoadedFailed onFailed = null)
    {
        for (int i = 0; i < requests.Length; ++i)
        {
            LoadRequestInfo request = requests[i];
            request.obj = Provider.LoadResourceSync(request.name, request.type);
            if (request.obj == null)
            {
                for (int j = 0; j < i; ++j)
                {
                    Unload(requests[j].name, requests[j].type);
                    requests[j].obj = null;
                }
                if (owner != null && onFailed != null)
                    onFailed(LoadError(request.name, request.type));
                return;
            }
        }

        if (owner == null)
        {
            Unload(requests);
            return;
        }
        if (onComplete != null)
            onComplete();
    }

    public bool Contains(Type type, string name)
    {
        Object obj = Provider.LoadResourceSync(name, type);
        if (obj == null)
            return false;
        Provider.UnloadResource(name, type);
        return true;
    }

    public void Unload(string name, Type type)
    {
        Provider.UnloadResource(name, type);
    }

    public void Unload(LoadRequestInfo[] requests)
    {
        foreach (LoadRequestInfo request in requests)
        {
            if (request.obj != null)
            {
                Unload(request.name, request.type);
                request.obj = null;
            }
        }
    }

    public void UnloadAll()
    {
        Provider.UnloadAll();
    }

    public void OnResourceUpdated()
    {
        Provider.OnResourceUpdated();
    }
}
