/*
 * Base for tasks that pre-instantiate copies of a prefab and hand each one to App.GameObjectPool,
 * spreading the instantiation over several yields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class DepositGoTask : Task
{
    protected DepositGoTask()
    {}

    protected UnityEngine.GameObject Load(string name)
    {
        GameObject ret = null;
        App.ResMgr.Load<GameObject>(name, (prefab) => {
            ret = prefab;
        }, (err) => {
            throw new UnityException(err);
        });
        // Holds whatever the success callback stored before Load returns, otherwise null; the
        // error callback throws UnityException.
        return ret;
    }

    protected IEnumerator DepositBatch(string prefabName, int count, int maxBatch = 15)
    {
        return DepositBatch(Load(
                prefabName),
                count,
                maxBatch
        );
    }

    protected IEnumerator DepositBatch(GameObject prefab, int count, int maxBatch = 15)
    {
        maxBatch = Math.Max(2, maxBatch);

        for (int i = 0; i < count; ++i)
        {
            // Yields after every maxBatch instances, with maxBatch at least 2: for count 40 and
            // maxBatch 15 it yields at 15 and 30, then once more after the loop.
            if (i > 0 && i % maxBatch == 0) yield return null;

            GameObject go = GameObject.Instantiate<GameObject>(prefab);
            go.name = prefab.name;
            App.GameObjectPool.RecycleGo(prefab.name, go);
        }

        yield return null;
    }
}
