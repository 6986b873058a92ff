/*
 * Base class for visual effects driven by battle signals. OnBattleEvent drops a signal when
 * effects are globally disabled or the subclass isn't interested in it. Otherwise it routes by
 * BattleView.Current.IsDetached: while detached, the signal is only recorded through
 * OnBattleEventBatching; otherwise it plays at once through OnBattleEventOneShot. FlushBatching
 * later replays the recorded state through DoFlushBatching and then clears it, and skips both when
 * nothing was recorded.
 */
using System;
using UnityEngine;

namespace V2
{
    public abstract class BattleEffectAgent : IBattleSignalHandler
    {
        protected BattleEffectAgent()
        {
        }

        public bool IsBatching
        {
            get
            {
                // Requires a current BattleView; reading this property with none fails the
                // assertion.
                Utils.AssertNotNull(new object[] { BattleView.Current });
                return BattleView.Current.IsDetached;
            }
        }

        public virtual void Init(GameObject root)
        {
            // Do NOT invoke base.Init(..); it throws
            // there should be one and only one 'Init(...)' in each
            throw new System.NotImplementedException();
        }

        public void OnBattleEvent(string signalCode, object param1, object param2)
        {
            if (!BattleView.EnableBattleEffect)
            {
                return;
            }
            if (!IsInterestedSignal(signalCode, param1, param2))
            {
                return;
            }
            if (IsBatching)
            {
                OnBattleEventBatching(signalCode, param1, param2);
            }
            else
            {
                OnBattleEventOneShot(signalCode, param1, param2);
            }
        }

        protected abstract bool IsInterestedSignal(string signalCode, object param1, object param2);

        /// <summary>
        /// Both handlers throw unless overridden, so a subclass must override every path its
        /// signals can reach.
        /// </summary>
        public virtual void OnBattleEventBatching(string signalCode, object param1, object param2)
        {
            throw new System.NotImplementedException();
        }

        public virtual void OnBattleEventOneShot(string signalCode, object param1, object param2)
        {
            throw new System.NotImplementedException();
        }

        public void FlushBatching()
        {
            if (IsEmptyBatching())
            {
                return;
            }
            // Cleanup runs only after a flush, so a recorded event is kept until it has been
            // played.
            DoFlushBatching();
            CleanUpBatching();
        }

        protected abstract bool IsEmptyBatching();

        protected abstract void DoFlushBatching();

        protected abstract void CleanUpBatching();
    }
}
