/*
 * Runs one use of a skill through an optional cast phase and an optional perform phase.
 * Skill.Execute is called once per use, and a callback is raised at each phase change. StartToUse
 * stores the target and starts the countdowns. Update must then be called every frame with the
 * elapsed time until the use ends or is interrupted. Cooldown is advanced separately through
 * UpdateCooldownTime. Times below 1e-4 count as zero throughout.
 */
namespace V2 {
    using System;

    public class SkillExecuter {

        public Action onStartCasting;
        public Action onFinishCasting;
        public Action onStartPerforming;
        public Action onExecute;
        public Action onFinishPerforming;
        public Action onInterrupt;

        private Skill sk;
        private bool isExecuting;
        private float castTimeLeft;
        private float performTimeLeft;
        private TargetingData targetInfo;

        public SkillExecuter(Skill sk) {
            this.sk = sk;
        }

        public SkillData.TargetType TTP {
            get {
                return sk.sd.targetType;
            }
        }

        public SkillData BaseData {
            get {
                return sk.sd;
            }
        }

        public bool IsExecuting {
            get {
                return isExecuting;
            }
        }

        public bool IsUseable {
            get {
                return !isExecuting && !sk.IsCoolingDown;
            }
        }

        /// <summary>
        /// Asserts that no use is running, the skill is off cooldown and the target is valid. With
        /// both times zero, the skill executes and resets inside this call. With only the cast time
        /// zero, it goes straight to performing.
        /// </summary>
        public void StartToUse(TargetingData ti) {
            Utils.Assert(IsUseable, string.Empty);
            Utils.Assert(ti != null && ti.IsValid, string.Empty);

            targetInfo = ti;
            isExecuting = true;

            castTimeLeft = sk.sd.castTime;
            performTimeLeft = sk.sd.performTime;

            if (IsInstant) {
                sk.Execute(targetInfo);
                // onExecute runs before Reset, so IsExecuting is still true inside the callback.
                SafeCall(onExecute);
                Reset();
            } else if (castTimeLeft < 1e-4f) {
                SafeCall(onStartPerforming);
            } else {
                SafeCall(onStartCasting);
            }
        }

        /// <summary>
        /// Reset runs first, so onInterrupt already sees IsExecuting false and the target cleared.
        /// </summary>
        public void Interrupt() {
            Reset();
            SafeCall(onInterrupt);
        }

        public void UpdateCooldownTime(float dt) {
            sk.UpdateCooldown(dt);
        }

        public void Update(float dt) {
            if (!isExecuting) {
                return;
            }

            Utils.AssertNotNull(targetInfo);
            Utils.Assert(!IsInstant, string.Empty);

            // A target that becomes invalid mid-use interrupts the skill without executing it.
            if (!targetInfo.IsValid) {
                Interrupt();
                return;
            }

            if (castTimeLeft > 1e-4f) {
                castTimeLeft -= dt;
                castTimeLeft = Math.Max(castTimeLeft, 0);

                // When casting ends, the leftover dt is not carried into the perform phase;
                // perform time starts counting on the next Update. With no perform time, the skill
                // executes and resets right here.
                if (castTimeLeft < 1e-4f) {
                    SafeCall(onFinishCasting);

                    if (performTimeLeft > 1e-4f) {
                        SafeCall(onStartPerforming);
                    } else {
                        sk.Execute(targetInfo);
                        SafeCall(onExecute);
                        Reset();
                    }
                }

                return;
            }

            if (performTimeLeft > 1e-4f) {
                // Execute fires once, on the tick where the remaining perform time crosses
                // execTime. Example: performTime 1.0 and recoverTimePercent 0.3 give execTime 0.3,
                // so Execute happens after 0.7 s of performing. With a percent of 0, it fires on
                // the final tick.
                float execTime = sk.sd.performTime * sk.sd.recoverTimePercent;
                execTime = BattleUtil.Clamp(execTime, 0, sk.sd.performTime);

                float prevTimeLeft = performTimeLeft;
                performTimeLeft -= dt;
                performTimeLeft = Math.Max(performTimeLeft, 0);

                if (prevTimeLeft > execTime && performTimeLeft <= execTime) {
                    sk.Execute(targetInfo);
                    SafeCall(onExecute);
                }

                // The use ends with onFinishPerforming followed by Reset when the countdown
                // reaches zero.
                if (performTimeLeft < 1e-4f) {
                    SafeCall(onFinishPerforming);
                    Reset();
                }

                return;
            }
        }

        private bool IsInstant {
            get {
                return (sk.sd.performTime < 1e-4f) && (sk.sd.castTime < 1e-4f);
            }
        }

        private void Reset() {
            isExecuting = false;
            castTimeLeft = 0;
            performTimeLeft = 0;
            targetInfo = null;
        }

        private void SafeCall(Action callback) {
            if (callback != null) {
                callback();
            }
        }
    }

}
