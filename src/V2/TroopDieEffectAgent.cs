/*
 * Plays a death animation on the "unit_die" child of a troop's root for each "Die" signal. A live
 * signal shows the child and plays the "die" state from the start. A batched signal only stores
 * the engine time. A later flush resumes the clip at the point it would have reached by the last
 * server update. The AnimEventHook on the child hides it again when its animation reports
 * finishing.
 */
using UnityEngine;

namespace V2
{
    public class TroopDieEffectAgent : BattleEffectAgent
    {
        GameObject dieRoot;
        Animator animator;

        // timestamp if last invoked
        // for batched running
        ulong lastInvokeTime = 0;

        public TroopDieEffectAgent() : base()
        {
        }

        protected override bool IsInterestedSignal(string signalCode, object param1, object param2)
        {
            return "Die" == signalCode;
        }

        /// <summary>
        /// Must run before any signal is handled. It caches the child and its animator, hides the
        /// child, and requires an AnimEventHook component on that child.
        /// </summary>
        public override void Init(GameObject root)
        {
            dieRoot = Utils.FindChild(root, "unit_die");
            Utils.AssertNotNull(new object[] { dieRoot });
            animator = dieRoot.GetComponent<Animator>();
            dieRoot.SetActive(false);

            // reg callback
            AnimEventHook hook = dieRoot.GetComponent<AnimEventHook>();
            hook.callback = OnAnimFinished;
        }

        // oneshot running
        public override void OnBattleEventOneShot(string signalCode, object param1, object param2)
        {
            dieRoot.SetActive(true);
            animator.Play("die", 0);
        }

        // batched running
        public override void OnBattleEventBatching(string signalCode, object param1, object param2)
        {
            // Only the latest death time is kept; an earlier one in the same batch is overwritten.
            lastInvokeTime = BattleView.Current.CurrentEngineTimeMS;
        }

        // common callback
        void OnAnimFinished(GameObject self)
        {
            dieRoot.SetActive(false);
        }

        protected override bool IsEmptyBatching()
        {
            // Zero means nothing has been recorded since the last cleanup.
            return 0 == lastInvokeTime;
        }

        protected override void DoFlushBatching()
        {
            ulong duaration = (ulong)(Utils.GetAnimationClip(animator, "unit_die").length * 1000);
            // Elapsed time divided by clip length, then clamped to [0, 1]. For example, a 1.5 s
            // clip gives 1500 ms; a death 600 ms before the last update gives 0.4, so the clip
            // resumes 40% in.
            double normalizedTime = (double)(BattleView.Current.LastUpdateServerTimeMS - lastInvokeTime) / (double)duaration;
            float progress = BattleUtil.Clamp((float)normalizedTime, 0, 1);

            dieRoot.SetActive(true);
            animator.Play("die", 0, progress);
        }

        protected override void CleanUpBatching()
        {
            lastInvokeTime = 0;
        }
    }
}
