/*
 * Presents the defence wall's hit feedback by routing wall signals to effect agents. A smeech
 * agent deforms the wall on Hitted, and the melee and range hit agents plus a damage agent react
 * to WallMeleeHit and WallRangeHit. WallCollapse posts a UI event. Init must run before any
 * signal, because it creates the agents and registers OnBattleEvent as the wall's signal handler.
 */
using UnityEngine;

namespace V2 {
	public class WallActorV2 : MonoBehaviour, IBattleSignalHandler {

		private WallSmeechAgent smeechAgent;
		private WallHitEffectAgent meleeHitAgent;
		private WallHitEffectAgent rangeHitAgent;
        private WallDamageEffectAgent damageAgent;

        /// <summary>
        /// Paired by index with smeechPrefabs; both arrays are handed to the smeech agent.
        /// </summary>
        private static float[] smeechPercents = new float[] { 0.8f, 0.6f, 0.4f };
        private static string[] smeechPrefabs = new string[] { "wall_smeech1", "wall_smeech2", "wall_smeech3" };
		public bool IsBatching {
			get { return BattleView.Current.IsDetached; }
		}
		
		#region 事件处理
		/// <summary>
		/// Handles every signal immediately, and unknown codes are ignored. Melee and range hits
		/// both feed the shared damage agent.
		/// </summary>
		public void OnBattleEvent(string signalCode, object param1, object param2) {
			switch (signalCode) {
			case "Hitted":{//被攻击的随机形变
				smeechAgent.OnBattleEvent(signalCode, param1, param2);
			}
				break;
			case "WallMeleeHit":{
				//攻击墙时，产生碎块
				meleeHitAgent.OnBattleEvent(signalCode, param1, param2);
				damageAgent.OnBattleEvent(signalCode, param1, param2);
			} break;
			case "WallRangeHit": {//被远程攻击获得的受伤效果
				rangeHitAgent.OnBattleEvent(signalCode, param1, param2);
				damageAgent.OnBattleEvent(signalCode, param1, param2);
			} break;
			case "WallCollapse": {//城墙已经被摧毁了，push event to ui fmk
					App.EventMgr.Post(EventId.DefenceWallCollapsed, true);
				} break;
			}
		}
		
		public void FlushBatching() {
			smeechAgent.FlushBatching();
			meleeHitAgent.FlushBatching();
			rangeHitAgent.FlushBatching();
		}
		#endregion
		
		//---------------------------------------------------------
		// 现实actor的基础接口
		//---------------------------------------------------------
		public void Init(WallUnit wall) {
			smeechAgent = new WallSmeechAgent(smeechPercents, smeechPrefabs);
			smeechAgent.Init(gameObject);

			wall.SetSignalHandler(OnBattleEvent);

			BattleView bv = BattleView.Current;
			meleeHitAgent = new WallOnMeleeHitAgent(bv);
			meleeHitAgent.Init(bv.BattleActorRoot);

			rangeHitAgent = new WallOnRangeHitAgent(bv);
			rangeHitAgent.Init(bv.BattleActorRoot);
            damageAgent = new WallDamageEffectAgent();
            damageAgent.Init(bv.BattleActorRoot);
		}
		
		public void CleanUp() {
			smeechAgent.Destroy();
			smeechAgent = null;
			meleeHitAgent.Destroy();
			meleeHitAgent = null;
			rangeHitAgent.Destroy();
			rangeHitAgent = null;
		    damageAgent = null;
		}

        /// <summary>
        /// Troop actors call this for melee hits. It goes through the same switch as wall signals,
        /// with the hit position as param2.
        /// </summary>
        public void OnMeleeHit(WallUnit u, SpaceInfo pos) {
			OnBattleEvent("WallMeleeHit", u, pos);
		}

		public void OnRangeHit(WallUnit u, Missle m) {
			OnBattleEvent("WallRangeHit", u, m);
		}
	}
}
