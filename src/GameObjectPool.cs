using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps unused objects by key under an inactive root so they can be reused instead of
/// instantiated again. SpawnGo keys by the prefab's name, so objects are recycled under that name.
/// </summary>
public class GameObjectPool
{
    private GameObject _root;
    private Dictionary<string, Stack<GameObject>> _pool = new Dictionary<string, Stack<GameObject>>();

    public GameObjectPool(GameObject root)
    {
        _root = root;
    }

    public void RecycleGo(string key, GameObject go)
    {
        if (go == null)
            return;
        Stack<GameObject> stack;
        if (!_pool.TryGetValue(key, out stack))
        {
            stack = new Stack<GameObject>();
            _pool.Add(key, stack);
        }
        go.transform.SetParent(_root.transform, false);
        stack.Push(go);
    }

    /// <summary>
    /// Takes a pooled object of that key out of the pool, or returns null when there is none.
    /// </summary>
    public GameObject WithdrawGo(string key)
    {
        Stack<GameObject> stack;
        if (!_pool.TryGetValue(key, out stack))
            return null;
        while (stack.Count > 0)
        {
            GameObject go = stack.Pop();
            // An object destroyed while pooled is skipped.
            if (go != null)
            {
                go.transform.SetParent(null, false);
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// A pooled copy of the prefab, or a new one named like it, placed under parent.
    /// </summary>
    public GameObject SpawnGo(GameObject prefab, Transform parent = null)
    {
        GameObject go = WithdrawGo(prefab.name);
        if (go == null)
        {
            go = (GameObject)Object.Instantiate(prefab);
            go.name = prefab.name;
        }
        go.transform.SetParent(parent, false);
        return go;
    }

    public void ClearAll()
    {
        foreach (var stack in _pool.Values)
        {
            foreach (GameObject go in stack)
            {
                if (go != null)
                    Object.Destroy(go);
            }
        }
        _pool.Clear();
    }
}
