/*
 * Keeps one pooled actor for each live missile in the battle view. Prefabs are cached by name, and
 * each actor is placed under the battle actor root, scaled, and given the view's logic-to-actor
 * position mapping. Removal cleans an actor up and returns it to the pool under its prefab name. A
 * hit also removes the actor and, for a valid wall target, tells the wall actor.
 */
using UnityEngine;
using System.Collections.Generic;
using V2;

public class MissleManager {

	private BattleView viewRef;

	public MissleManager(BattleView viewRef)
	{
		this.viewRef = viewRef;
	}

	private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	private Dictionary<Missle, MissleActorV2> missleActors = new Dictionary<Missle, MissleActorV2>();

	public void Destroy()
	{
		DestroyMissleActors();
	}

	public void AddMissle(Missle m)
	{
		GameObject prefab = null;
		prefabs.TryGetValue(m.BaseData.prefabName, out prefab);

		if(null == prefab)
		{
			App.ResMgr.Load<GameObject>(m.BaseData.prefabName, (go)=>{prefab = go;},
										(err) => {throw new UnityException(err);});
			prefabs.Add(m.BaseData.prefabName, prefab);
		}
		MissleActorV2 acotr = App.GameObjectPool.SpawnGo(prefab).GetComponent<MissleActorV2>();

		acotr.transform.parent = viewRef.BattleActorRoot.transform;
		float scale = m.BaseData.scaleFactor;

		acotr.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		acotr.Init(m, (x, y) => viewRef.LogicPos2ActorPos(x, y));

		missleActors.Add(m, acotr);
	}

	public void RemoveMissleActor(Missle m)
	{
		// Throws KeyNotFoundException for a missile without an actor, for example one that was
		// already removed.
		MissleActorV2 acotr = missleActors[m];

		missleActors.Remove(m);

		acotr.CleanUp();
		App.GameObjectPool.RecycleGo(m.BaseData.prefabName, acotr.gameObject);
		acotr = null;
	}

	public void UpdateMissle(Missle m)
	{
		missleActors[m].SyncSpaceInfo(m);
	}

	public void MissleHit(Missle m)
	{
		RemoveMissleActor(m);

		// 如果打中是墙体,播放个背撞击特效
		if(m.Target!=null&&m.Target.IsValid)
		{
			if(m.Target is WallUnit)
			{
				Utils.AssertNotNull(viewRef.ActorMgr.wallActor);
				viewRef.ActorMgr.wallActor.OnRangeHit(m.Target as WallUnit,m);
			}
		}
	}

	public void DestroyMissleActors()
	{
		foreach (KeyValuePair<Missle,MissleActorV2> kvPair in missleActors) 
		{
			kvPair.Value.CleanUp();
			App.GameObjectPool.RecycleGo(kvPair.Key.BaseData.prefabName, kvPair.Value.gameObject);
		}

		// The map is cleared after the loop, since removing entries during foreach would throw.
		missleActors.Clear();
	}
}
