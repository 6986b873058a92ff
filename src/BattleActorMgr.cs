/*
 * Creates, places and tears down the scene objects that show a battle: one actor per troop unit
 * and at most one wall actor, all parented under the view's BattleActorRoot. Troop actors are
 * taken from App.GameObjectPool by unit type when one is there, and otherwise built from prefabs
 * held in cachedPrefabs. They go back to the pool when destroyed, while the wall actor is created
 * fresh and destroyed outright. Each troop actor is hooked to its unit's signal handler before
 * Init, and Destroy releases both kinds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BattleActorMgr
{
    private TroopPuppetController puppetController;
    private BattleView viewRef;
    public List<V2.TroopActorV2> troopActors = new List<V2.TroopActorV2>();

    public V2.WallActorV2 wallActor;

    // TroopPrefab prefab name --> GameObject (prefab)
    private Dictionary<string, GameObject> cachedPrefabs = new Dictionary<string, GameObject>();

    public BattleActorMgr(BattleView viewRef)
    {
        this.viewRef = viewRef;
    }

    public void Init() { }
    public void Destroy()
    {
        DestroyBattleActors();
        DestroyWallActor();
    }
    public void Update()
    {
    }

    public void AddTroopActor(V2.TroopUnit u, float HUE)
    {
        // Unit prefab name has following pattern:
        // Bowman_I_0 ,Bowman_II_0 ...

        string bpr = u.BaseData.prefab_name;

        // Keeps the text before the first underscore, so "Bowman_II_0" gives the pool key
        // "Bowman"; a name with no '_' makes IndexOf return -1, and Substring then throws.
        string name = bpr.Substring(0, bpr.IndexOf('_'));

        V2.TroopActorV2 troopActor = null;

        GameObject go = App.GameObjectPool.WithdrawGo(name);
        if (null != go)
        {
            troopActor = go.GetComponent<V2.TroopActorV2>();
        }
        else
        {
            // On a pool miss the actor is built from two prefabs: the type-level one named by the
            // prefix and the specific one named by the full prefab name.
            troopActor = V2.TroopActorV2.CreateTroopActor(
                            this.GetActorPrefab(name),
                            this.GetActorPrefab(bpr));
        }

        this.PostProcessTroopActor(troopActor, u, HUE);

        this.troopActors.Add(troopActor);
    }

    private void PostProcessTroopActor(V2.TroopActorV2 actor, V2.TroopUnit u, float HUE)
    {
        // Sends the unit's battle signals to this actor, whether the actor is new or reused from
        // the pool.
        u.SetSignalHandler(actor.OnBattleEvent);

        actor.transform.parent = this.viewRef.BattleActorRoot.transform;
        actor.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        actor.gameObject.transform.localPosition = this.viewRef.LogicPos2ActorPos(u.position.x, u.position.y, 0);
        actor.Role.transform.rotation = this.viewRef.BattleActorRotateStub.transform.rotation;

        // Init runs last, after parent, scale, position and rotation are set.
        actor.Init(u, this.viewRef, HUE);
    }

    private GameObject GetActorPrefab(string prefabName)
    {
        GameObject ret = null;
        if (!this.cachedPrefabs.TryGetValue(prefabName, out ret))
        {
            // ret is set by the success callback, and whatever it holds when Load returns is what
            // goes into the cache; a load error is rethrown as UnityException.
            App.ResMgr.Load<GameObject>(
                prefabName,
                prefab => ret = prefab,
                err => { throw new UnityException(err); });

            this.cachedPrefabs.Add(prefabName, ret);
        }
        return ret;
    }

    public void AddWallActor(V2.WallUnit u)
    {
        // Only one wall actor may exist, so DestroyWallActor has to run before another is added.
        Utils.Assert(null == this.wallActor, string.Empty);
        GameObject go = new GameObject("wall_actor");
        Utils.AddChildAndReset(this.viewRef.BattleActorRoot, go, true, true);
        this.wallActor = go.AddComponent<V2.WallActorV2>();
        this.wallActor.Init(u);
    }

    public void DestroyBattleActor(V2.TroopActorV2 ba)
    {
        this.DisassembleBattleActor(ba);

        this.troopActors.Remove(ba);

        App.GameObjectPool.RecycleGo(ba.gameObject.name, ba.gameObject);
    }

    public void DestroyBattleActors()
    {
        // Actors are recycled inside the loop and the list is cleared after it, because removing
        // from a List while enumerating it throws InvalidOperationException.
        foreach (V2.TroopActorV2 troopActor in this.troopActors)
        {
            this.DisassembleBattleActor(troopActor);
            App.GameObjectPool.RecycleGo(troopActor.gameObject.name, troopActor.gameObject);
        }
        this.troopActors.Clear();
    }

    private void DisassembleBattleActor(V2.TroopActorV2 ba)
    {
        ba.CleanUp();
        Go.killAllTweensWithTarget(ba);
        // Leaves effectRoot active when the object goes back to the pool.
        ba.effectRoot.SetActive(true);
    }

    public void DestroyWallActor()
    {
        if (null != this.wallActor)
        {
            this.wallActor.CleanUp();
            Go.killAllTweensWithTarget(this.wallActor.gameObject);
            // Unlike troop actors, the wall object is destroyed at once rather than pooled, and
            // nulling the field makes a second call do nothing.
            GameObject.DestroyImmediate(this.wallActor.gameObject);
            this.wallActor = null;
        }
    }
}
