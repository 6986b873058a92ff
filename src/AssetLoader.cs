using System.Collections;
using UnityEngine;

/// <summary>
/// Loads one asset by name through App.ResMgr inside a coroutine; state tells how it went. The
/// caller owns one reference on the asset and unloads it with ResMgr.Unload.
/// </summary>
public class AssetLoader<T> where T : Object
{
    public enum State
    {
        NotStarted,
        Loading,
        LoadSuccess,
        LoadFailed,
    }

    public string name;
    public T asset;
    public State state = State.NotStarted;
    public string error;

    public AssetLoader(string name)
    {
        this.name = name;
    }

    public IEnumerator Load()
    {
        state = State.Loading;
        bool done = false;
        App.ResMgr.Load<T>(name, (obj) =>
        {
            asset = obj;
            state = State.LoadSuccess;
            done = true;
        }, (err) =>
        {
            error = err;
            state = State.LoadFailed;
            done = true;
        });
        while (!done)
            yield return null;
    }
}
