/*
 * Base class for wall hit effects: it plays pooled prefab animations at hit positions, with a
 * subclass-defined cooldown between plays. Init creates a container under the given root, loads
 * the prefab and fills the pool. Each accepted event takes an Animator from the free queue, places
 * and plays it, and the prefab's AnimEventHook hands it back to the queue when it finishes.
 * Batched events play immediately, like one-shot events, so there is nothing to flush.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace V2
{
	public abstract class WallHitEffectAgent : BattleEffectAgent
	{
		private GameObject myRoot;
		private GameObject prefab;
		private ulong lastEmitTimeMS;
		private ulong animDuration;

		private List<Animator> runningEffects = new List<Animator>();
		private Queue<Animator> freeEffects = new Queue<Animator>();

		public WallHitEffectAgent() : base() { }

		protected abstract string ContainerName { get; }

		protected abstract string PrefabName { get; }

		protected abstract string AnimationClipName { get; }

		#region V2 impl

		public override void Init(GameObject root) {
			myRoot = new GameObject(ContainerName + "_root");
			Utils.AddChildAndReset(root, myRoot);

			// The success callback must have set prefab before PrepareFreeEffects instantiates it
			// on the next line.
			App.ResMgr.Load<GameObject>(PrefabName,
				(go) => { this.prefab = go; },
				(err) => { throw new Exception(err); });

			PrepareFreeEffects();

			// Clip length in milliseconds, e.g. 0.75 s gives 750.
			this.animDuration = (ulong)(1000 * Utils.GetAnimationClip(freeEffects.Peek(), AnimationClipName).length);
		}

		public override void OnBattleEventOneShot(string signalCode, object param1, object param2) {
			// Events within the cooldown are dropped, not delayed; the emit time is stamped only
			// when an effect actually plays.
			if (this.IsCoolingDown)
				return;

			this.SyncAnim(param1, param2);

			lastEmitTimeMS = Utils.UnixTimeMS;
		}

		protected void SyncAnim(object param1, object param2) {
			var eft = FetchFreeEffect();
			// Each Animator sits under its own wrapper, and the wrapper is what gets shown,
			// positioned and scaled.
			var effectWrapper = eft.transform.parent.gameObject;
			effectWrapper.SetActive(true);
			EffectLocater(effectWrapper, param1, param2);
			PlayEffect(eft);

			runningEffects.Add(eft);
		}

		protected abstract void PlayEffect(Animator eft);

		public override void OnBattleEventBatching(string signalCode, object param1, object param2) {
			this.OnBattleEventOneShot(signalCode, param1, param2);
		}

		protected override bool IsEmptyBatching() {
			return true;
		}

		protected override void DoFlushBatching() { /* do nothing */ }

		protected override void CleanUpBatching() { /* do nothing */ }

		public void Destroy() {
			GameObject.DestroyImmediate(myRoot);
		}

		#endregion

		#region process-effect-instance

		protected abstract void EffectLocater(GameObject wrapper, object param1, object param2);

		private Animator FetchFreeEffect() {
			// An empty pool grows by another batch of five; the pool never shrinks.
			if (freeEffects.Count <= 0) {
				this.PrepareFreeEffects();
			}

			return freeEffects.Dequeue();
		}

		/// <summary>
		/// Hides the wrapper and returns the Animator to the free queue when the AnimEventHook
		/// reports the animation finished.
		/// </summary>
		private void OnFinished(GameObject self) {
			var eft = self.GetComponent<Animator>();
			var effectWrapper = self.transform.parent.gameObject;
			effectWrapper.SetActive(false);
			runningEffects.Remove(eft);
			freeEffects.Enqueue(eft);
		}

		private void PrepareFreeEffects() {
			for (int i = 0; i < 5; i++) {
				var eft = GameObject.Instantiate(prefab);
				var wrapper = new GameObject(ContainerName + "_wrapper");
				Utils.AddChildAndReset(myRoot, wrapper);
				Utils.AddChildAndReset(wrapper, eft);
				wrapper.SetActive(false);
				eft.SetActive(true); // parent's timeScale will effect child's animation, see https://answers.unity.com/questions/942610/editing-an-animation-is-impossible-if-the-object.html
				var hook = eft.GetComponent<AnimEventHook>();
				hook.callback = this.OnFinished;
				PostProcessEffectWrapper(wrapper);

				freeEffects.Enqueue(eft.GetComponent<Animator>());
			}
		}

		protected abstract void PostProcessEffectWrapper(GameObject wrapper);

		#endregion

		#region cool-down

		private bool IsCoolingDown {
			get {
				var now = Utils.UnixTimeMS;
				// The times are unsigned, so if now is earlier than the last emit, the subtraction
				// would wrap around; that case counts as cooling down instead.
				if (now < lastEmitTimeMS) // cross battlefield
					return true;

				// E.g. with a 300 ms cooldown, a last emit 120 ms ago still blocks.
				return now - lastEmitTimeMS < GetCooldownTime();
			}
		}

		protected abstract UInt64 GetCooldownTime();

		#endregion
	}
}
