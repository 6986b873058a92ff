/*
 * Plays a hit splash on the "on_hit" child of a troop's root for each "Hitted" signal. Init caches
 * the animator and the "on_hit" clip length in milliseconds, and registers a finish callback that
 * hides the child. A live signal replays the "spread" state from the start. A batched signal keeps
 * only the time of the latest hit. The flush resumes the clip at the matching progress only if it
 * would still be running; otherwise the child stays hidden.
 */
using UnityEngine;

namespace V2
{
    public class TroopOnHitEffectAgent : BattleEffectAgent
    {
        GameObject onHitRoot = null;
        Animator onHitAnimator = null;

        // constant value
        ulong animDuration;

        // timestamp if last invoked
        // for batched running
        ulong lastInvokedTimestamp = 0;

        public TroopOnHitEffectAgent()
        {
        }

        protected override bool IsInterestedSignal(string signalCode, object param1, object param2)
        {
            return "Hitted" == signalCode;
        }

        // common init
        public override void Init(GameObject root)
        {
            onHitRoot = Utils.FindChild(root, "on_hit");
            Utils.AssertNotNull(new object[] { onHitRoot });
            onHitAnimator = onHitRoot.GetComponent<Animator>();

            // read animation duration
            animDuration = (ulong)(Utils.GetAnimationClip(onHitAnimator, "on_hit").length * 1000f);

            // turn off game object
            onHitRoot.SetActive(false);

            // reg callback
            AnimEventHook hook = onHitRoot.GetComponent<AnimEventHook>();
            hook.callback = OnHitAnimFinished;
        }

        // oneshot running
        public override void OnBattleEventOneShot(string signalCode, object param1, object param2)
        {
            onHitRoot.SetActive(true);
            onHitAnimator.Play("spread", 0);
        }

        // batched running
        public override void OnBattleEventBatching(string signalCode, object param1, object param2)
        {
            // Only the latest hit is kept; earlier hits in the same batch are overwritten.
            lastInvokedTimestamp = BattleView.Current.CurrentEngineTimeMS;
        }

        // common callback
        void OnHitAnimFinished(GameObject self)
        {
            onHitRoot.SetActive(false);
        }

        protected override bool IsEmptyBatching()
        {
            // Zero means no hit has been recorded since the last cleanup.
            return 0 == lastInvokedTimestamp;
        }

        protected override void DoFlushBatching()
        {
            ulong tsNow = BattleView.Current.LastUpdateServerTimeMS;
            ulong delta = tsNow - lastInvokedTimestamp;
            Utils.Assert(delta >= 0, string.Empty);
            // A hit older than the clip would already have finished, so nothing is shown. For
            // example, a delta of 100 ms on a 350 ms clip plays from progress of about 0.29.
            if (delta < animDuration)
            {
                double progress = (double)delta / animDuration;
                onHitRoot.SetActive(true);
                onHitAnimator.Play("spread", 0, (float)progress);
            }
        }

        protected override void CleanUpBatching()
        {
            lastInvokedTimestamp = 0;
        }
    }
}
