/*
 * Warms the shared App.GameObjectPool with troop actors for four troop kinds, then passes an arrow
 * batch to DepositBatch. This happens at most once per process, because the guard flag is static.
 * Each kind pairs a prefab with a role asset. Every actor is built by
 * TroopActorV2.CreateTroopActor and handed straight to the pool under that kind's key. The work is
 * spread over frames by yielding.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DepositBattleGoTask : DepositGoTask
{
	/// <summary>
	/// Shared by every instance and set before any work, so a second Exec, or a run stopped
	/// partway, ends without adding more actors.
	/// </summary>
	static bool hasRunned = false;
	public override System.Collections.IEnumerator Exec()
	{
		if (hasRunned)
		{
			yield break;
		}
		hasRunned = true;
		var prefab_bowman = Load("bowman");
		var role_bowman = Load("bowman_b");
		var prefab_cavalry = Load("cavalry");
		var role_cavalry = Load("cavalry_b");
		var prefab_pikeman = Load("pikeman");
		var role_pikeman = Load("pikeman_b");
		var prefab_swordman = Load("swordman");
		var role_swordman = Load("swordman_b");

		App.GameObjectPool.RecycleGo("bowman", V2.TroopActorV2.CreateTroopActor(prefab_bowman, role_bowman).gameObject);
		App.GameObjectPool.RecycleGo("cavalry", V2.TroopActorV2.CreateTroopActor(prefab_cavalry, role_cavalry).gameObject);
		App.GameObjectPool.RecycleGo("pikeman", V2.TroopActorV2.CreateTroopActor(prefab_pikeman, role_pikeman).gameObject);
		App.GameObjectPool.RecycleGo("swordman", V2.TroopActorV2.CreateTroopActor(prefab_swordman, role_swordman).gameObject);


		// Each pass adds 2 bowman, 3 cavalry, 2 pikeman and 3 swordman. With the one of each added
		// above, the totals are 65, 97, 65 and 97.
		for (int i = 0; i < 32; i++)
		{
			App.GameObjectPool.RecycleGo("bowman", V2.TroopActorV2.CreateTroopActor(prefab_bowman, role_bowman).gameObject);
			App.GameObjectPool.RecycleGo("bowman", V2.TroopActorV2.CreateTroopActor(prefab_bowman, role_bowman).gameObject);
			App.GameObjectPool.RecycleGo("cavalry", V2.TroopActorV2.CreateTroopActor(prefab_cavalry, role_cavalry).gameObject);
			App.GameObjectPool.RecycleGo("cavalry", V2.TroopActorV2.CreateTroopActor(prefab_cavalry, role_cavalry).gameObject);
			App.GameObjectPool.RecycleGo("cavalry", V2.TroopActorV2.CreateTroopActor(prefab_cavalry, role_cavalry).gameObject);
			App.GameObjectPool.RecycleGo("pikeman", V2.TroopActorV2.CreateTroopActor(prefab_pikeman, role_pikeman).gameObject);
			App.GameObjectPool.RecycleGo("pikeman", V2.TroopActorV2.CreateTroopActor(prefab_pikeman, role_pikeman).gameObject);
			App.GameObjectPool.RecycleGo("swordman", V2.TroopActorV2.CreateTroopActor(prefab_swordman, role_swordman).gameObject);
			App.GameObjectPool.RecycleGo("swordman", V2.TroopActorV2.CreateTroopActor(prefab_swordman, role_swordman).gameObject);
			App.GameObjectPool.RecycleGo("swordman", V2.TroopActorV2.CreateTroopActor(prefab_swordman, role_swordman).gameObject);
			// Yields only on even passes, 16 frames in all. That is 10 actors before the first
			// yield and 20 per frame after it.
			if (i % 2 == 0)
			{
				yield return null;
			}
		}
		yield return DepositBatch("arrow", 100, 15);
	}
}
