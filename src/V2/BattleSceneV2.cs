/*
 * Runs a battle Engine frame by frame from a MonoBehaviour and mirrors its troop units as sprite
 * actors under actorsRoot. LaunchBattle builds and launches the engine, then creates one actor for
 * each commander and each minion of every troop squad. Update steps the engine until it reports
 * Ended, then stops all actors. Restart and ClearAll drop the engine and destroy the actors, so a
 * new launch starts from an empty list.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace V2
{
	public class BattleSceneV2 : MonoBehaviour
	{
		#region members

		public GameObject actorsRoot;

		public List<BattleActorV2_legacy> actors = new List<BattleActorV2_legacy>();

		private Engine engine;

		private bool isRunning;

		#endregion

		private void Update() {
			// Nothing runs before LaunchBattle, or after the battle has ended or been cleared.
			if (!isRunning || engine == null)
				return;

			engine.Update();

			if (engine.EngineStage == Engine.Stage.Ended) {
				isRunning = false;
				foreach (var act in this.actors) {
					act.StopAll();
				}
			}
		}

		public void LaunchBattle() {
			engine = new Engine();
			var input = Input.CreateInstance(null, null);
			engine.Launch(string.Empty, input);

			// Only TROOP_SQUAD entries get actors; other squad types in squadDict are skipped.
			foreach (var kv in engine.ctx.squadDict) {
				if (kv.Value.ST == SquadType.TROOP_SQUAD) {
					var squad = (kv.Value as TroopSquad);
					AddBattleActor(CreateActor(squad.commander, actorsRoot.transform));
					foreach (var unit in squad.minions) {
						AddBattleActor(CreateActor(unit, actorsRoot.transform));
					}
				}
			}
			isRunning = true;
		}

		/// <summary>
		/// The lines after the two loads read ret, sr and tex, so both success callbacks must have
		/// run by the time each Load call returns.
		/// </summary>
		private BattleActorV2_legacy CreateActor(TroopUnit u, Transform parent) {
			BattleActorV2_legacy ret = null;
			SpriteRenderer sr = null;
			// load prefab
			App.ResMgr.Load<GameObject>(u.BaseData.prefabName_legacy,
				(prefab) => {
					var go = GameObject.Instantiate(prefab);
					ret = go.GetComponent<BattleActorV2_legacy>();
					sr = go.GetComponent<SpriteRenderer>();
				},
				(err) => { throw new UnityException(err); }
			);

			// load material
			Texture2D tex = null;
			App.ResMgr.Load<Texture2D>(u.BaseData.materialName_legacy,
				(t) => { tex = t; },
				(err) => { throw new UnityException(err); } // not handle now, because not use this logic path in /v2 version
			);

			// update sprite
			var spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			sr.sprite = spr;
			// Commanders are drawn at 1.3 scale and with stronger tints (0.2 in the other
			// channels) than minions (0.5); angle 0 gives red and any other angle gives blue.
			if (u.BaseData.is_commander) {
				ret.gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
				if (u.position.angle == 0) {
					sr.material.color = new Color(1f, 0.2f, 0.2f, 1f);
				}
				else {
					sr.material.color = new Color(0.2f, 0.2f, 1f, 1f);
				}
			}
			else {
				if (u.position.angle == 0) {
					sr.material.color = new Color(1f, 0.5f, 0.5f, 1f);
				}
				else {
					sr.material.color = new Color(0.5f, 0.5f, 1f, 1f);
				}
			}

			ret.transform.parent = parent;
			ret.Init(u);

			return ret;
		}

		private void AddBattleActor(BattleActorV2_legacy ba) {
			this.actors.Add(ba);
		}

		public void Restart() {
			// Stops Update from touching the engine while it is being replaced.
			isRunning = false;
			this.ClearAll();
			LaunchBattle();
		}

		public void ClearAll() {
			engine = null; //clear engine and ctx
			foreach (var actor in actors) {
				actor.StopAll();
				actor.gameObject.transform.parent = null;
				// This destroys the detached actor GameObject together with its components.
				DestroyImmediate(actor.gameObject);
			}
			// The list is cleared after the loop, since removing entries inside the foreach would
			// break the enumeration.
			actors.Clear();
		}
	}
}
