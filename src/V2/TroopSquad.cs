/*
 * A troop squad whose hit points are pooled at squad level, with a commander and minions as its
 * visible units. UpdateTick runs the squad's own state step (moving, rushing, fighting or
 * retreating relative to its AI's target), then the AI, then every unit. Damage lowers the pooled
 * hp, and SyncUnits then kills units until their number matches what the remaining hp allows,
 * choosing the most-hit minion first. Dead units leave the lists only once UnitDeadFlag is set,
 * and losing the last unit marks the squad DEFEATED.
 */
namespace V2 {
    using System;

    using System.Collections.Generic;
    using System.Linq;

    public class TroopSquad : BaseSquad {
        /// <summary>
        /// Time slice passed to the damage formula; each AttackMyTarget call deals damage for this
        /// slice.
        /// </summary>
        private const double DMG_TIME = 1 / 30.0;

        public enum _State {
            IDLE,
            MOVING,
            RUSHING,
            FIGHTING,
            RETREATING,
            CHEERING,
            DEFEATED,
            INVALID,
        }

        /// <summary>
        /// Holds the commander and the minions together for Units. The minions list keeps the index
        /// order that the layout slots follow.
        /// </summary>
        private List<BaseUnit> units = new List<BaseUnit>();

        public TroopUnit commander;
        public List<TroopUnit> minions = new List<TroopUnit>();
        public SquadAttr attr;

        _State state;
        public SpaceInfo retreatingPos;

        #region Public Interface
        public TroopSquad() {
        }

        public override SquadType ST {
            get {
                return SquadType.TROOP_SQUAD;
            }
        }

        public override double Hp {
            get {
                return this.attr.hp;
            }
            set {
                this.attr.hp = value;
            }
        }

        public override double Def {
            get {
                return this.attr.def;
            }
        }

        public override bool IsDefeated {
            get {
                return this.state == _State.DEFEATED;
            }
        }

        public override void UpdateTick(Context ctx) {
            UpdateSelf(ctx);
            UpdateAI(ctx);
            UpdateUnits(ctx);
        }

        public override void Init(SquadData data, Context ctx) {
            base.Init(data, ctx);

            this.ai = new TroopSquadAI(this);
            this.attr = new SquadAttr();

            // This formula is important for attacking part.
            // PleasePay attention to any change to it.
            attr.hp = data.hp;
            // Example: hp 1100, with 10 minions and a commander, gives single_hp 100.
            attr.single_hp = attr.hp / (ctx.cfg.squadMinionCount + (BattleUtil.trigger_UseCommander ? 1 : 0));
            attr.atk_radius = data.atk_radius;
            attr.move_speed = (float)data.move_speed;
            attr.atk_speed = data.atk_speed;
            attr.atk = data.atk;
            attr.def = data.def;

            if (BattleUtil.trigger_UseCommander) {
                this.commander = new TroopUnit();
                // Positions are cloned because SquadLayout hands out the squad's own Position and
                // rewrites its minion slots in place.
                this.commander.Init(this, data.commanderData, ctx.squadLayout.GetCommanderPos(this, ctx).Clone(), ctx);
                this.commander.InitAI(this, ctx);
                this.units.Add(this.commander);

                ctx.Lattice.RegisterTroopUnit(this.commander);
            }

            for (int i = 0; i < data.minionData.Count; i++) {
                var tu = new TroopUnit();
                // idxInMinion is the layout slot; SquadLayout.GetUnitPos reads it later to place
                // this minion.
                tu.idxInMinion = i;
                tu.Init(this, data.minionData[i], ctx.squadLayout.GetMinionPos(this, i, ctx).Clone(), ctx);
                tu.InitAI(this, ctx);
                this.minions.Add(tu);
                this.units.Add(tu);
                ctx.Lattice.RegisterTroopUnit(tu);
            }

            // With the flag false, RemoveDeadUnits does nothing until the flag is raised.
            UnitDeadFlag = false;
        }

        public override void Destroy() {
            if (this.commander != null) {
                this.commander.Destroy();
            }

            foreach (var m in this.minions) {
                m.Destroy();
            }

            this.minions.Clear();
            this.units.Clear();
            base.Destroy();
        }

        /// <summary>
        /// Squad hp falls first, and units are then culled to match it.
        /// </summary>
        public override void TakeDamage(double damage, Context ctx) {
            base.TakeDamage(damage, ctx);
            SyncUnits(ctx);
        }

        #endregion Public Interface

        public override List<BaseUnit> Units {
            get { return this.units; }
        }

        public TroopSquadAI myAI {
            get {
                return this.AI as TroopSquadAI; ;
            }
        }

        public _State SquadState {
            get {
                return this.state;
            }
        }

        public void SetState(_State st, Context ctx) {
            // DEFEATED is final: any attempt to leave it throws.
            if (this.state == _State.DEFEATED && st != _State.DEFEATED) {
                throw new Exception();
            }

            this.state = st;

            // Speed is recomputed from BaseData on every SetState call, so leaving RUSHING
            // restores the base speed. RUSHING uses chargeSpeedFactor times a further 1.01.
            if (this.state == _State.RUSHING) {
                // It's important to speed up when upgrade from MOVING to RUSHING here.
                this.attr.move_speed = (float)BaseData.move_speed * ctx.cfg.chargeSpeedFactor * 1.01f;
            } else {
                this.attr.move_speed = (float)BaseData.move_speed;
            }

            // Retreating drops the target, compacts the minion list and clears hit counts, so the
            // next choice made by SlayOneUnit starts fresh.
            if (this.state == _State.RETREATING) {
                myAI.ClearTargetSquad();
                Regroup(ctx);
                ClearDamageCount(ctx);
            }
        }

        public bool IsIdle {
            get {
                return _State.IDLE == this.state;
            }
        }

        public bool IsMoving {
            get {
                return _State.MOVING == this.state;
            }
        }

        public bool IsRushing {
            get {
                return _State.RUSHING == this.state;
            }
        }

        public bool IsFighting {
            get {
                return _State.FIGHTING == this.state;
            }
        }

        public bool IsRetreating {
            get {
                return _State.RETREATING == this.state;
            }
        }

        public bool UnitDeadFlag { get; set; }

        /// <summary>
        /// Does nothing unless UnitDeadFlag is set. Destroys dead units and drops them from both
        /// lists. DEFEATED is assigned directly rather than through SetState, and the squad is
        /// unregistered from the sprinkler.
        /// </summary>
        public void RemoveDeadUnits(Context ctx) {
            if (!UnitDeadFlag) {
                return;
            }

            if (this.commander != null && this.commander.IsDead) {
                this.commander.Destroy();
                this.commander = null;
            }
 
            this.minions.RemoveAll(obj => { if (obj.IsDead) { obj.Destroy(); return true; } return false; });
            this.units.RemoveAll(obj => obj.IsDead);

            if (this.commander == null && this.minions.Count == 0) {
                this.state = _State.DEFEATED;

                ctx.sprinkler.UnRegister(this, ctx);
            }

            UnitDeadFlag = true;
        }

        /// <summary>
        /// Renumbers surviving minions as 0..count−1 so their layout slots stay contiguous.
        /// Example: if minion 1 of 0, 1, 2 died, the survivors become 0 and 1.
        /// </summary>
        void Regroup(Context ctx) {
            // Explicitly 'remove' all dead units.
            RemoveDeadUnits(ctx);

            if (this.state == _State.DEFEATED) {
                return;
            }

            for (int i = 0, count = minions.Count; i < count; i++) {
                minions[i].idxInMinion = i;
            }
        }

        /// <summary>
        /// Only living units are reset. These counts decide which unit SlayOneUnit kills.
        /// </summary>
        void ClearDamageCount(Context ctx) {
            if (this.commander != null && !this.commander.IsDead) {
                this.commander.ResetDamageCount();
            }

            foreach (var tu in this.minions) {
                if (!tu.IsDead) {
                    tu.ResetDamageCount();
                }
            }
        }

        /// <summary>
        /// Runs before movement, so a missing or defeated target sends the squad to IDLE and the
        /// same tick skips the state step.
        /// </summary>
        void CheckTargetSquad(Context ctx) {
            if (IsRetreating) {
                return;
            }

            if (myAI.TargetSquad == null) {
                // Normalize our wrong state;
                this.state = _State.IDLE;
                return;
            }

            if (myAI.TargetSquad.IsDefeated) {
                myAI.ClearTargetSquad();
                this.state = _State.IDLE;
                Regroup(ctx);
                ClearDamageCount(ctx);
                return;
            }
        }

        /// <summary>
        /// Without willRush the squad never rushes. A positive chargeDistanceAbsolute takes
        /// priority; otherwise the threshold is chargeDistanceRelative times attack radius, e.g. 2
        /// × 5 = 10.
        /// </summary>
        bool CanStartRush(float distance, Context ctx) {
            if (!BaseData.willRush) {
                return false;
            }

            // DO NOT use chargeDistanceRelative anymore, instead.
            if (ctx.cfg.chargeDistanceAbsolute > 0) {
                return distance < ctx.cfg.chargeDistanceAbsolute;
            }

            // Compatible mode.
            return distance < ctx.cfg.chargeDistanceRelative * attr.atk_radius;
        }

        /// <summary>
        /// Each step moves move_speed × tickInterval. The state field is assigned directly here, so
        /// move_speed itself is unchanged and the charge factor is applied to the step instead.
        /// </summary>
        void OnMoveingState(Context ctx) {
            float distance = SpaceInfo.Distance(Position, myAI.TargetSquad.Position);

            if (distance <= attr.atk_radius) {
                StartFight(ctx);
            } else if (CanStartRush(distance, ctx)) {
                state = _State.RUSHING;
                UpdateMove(distance, attr.move_speed * ctx.cfg.chargeSpeedFactor * ctx.tickInterval, ctx);
            } else {
                UpdateMove(distance, attr.move_speed * ctx.tickInterval, ctx);
            }
        }

        /// <summary>
        /// Falls back to MOVING once the target is outside rush range.
        /// </summary>
        void OnRushingState(Context ctx) {
            float distance = SpaceInfo.Distance(Position, myAI.TargetSquad.Position);

            if (distance <= attr.atk_radius) {
                StartFight(ctx);
            } else if (CanStartRush(distance, ctx)) {
                UpdateMove(distance, attr.move_speed * ctx.cfg.chargeSpeedFactor * ctx.tickInterval, ctx);
            } else {
                state = _State.MOVING;
                UpdateMove(distance, attr.move_speed * ctx.tickInterval, ctx);
            }
        }

        void UpdateSelf(Context ctx) {
            // A retreating squad ignores its target and moves straight toward −x each tick, which
            // also turns its facing to π. retreatingPos is recorded once, as a copy with x set to
            // −12000.
            if (this.state == _State.RETREATING) {
                if (this.retreatingPos == null) {
                    this.retreatingPos = Position.Clone();
                    this.retreatingPos.x = -12000;
                }

                this.Position.Update(-this.attr.move_speed * ctx.tickInterval, 0);

                // Rounds to 3 decimals, the same precision TakeDamage uses for hp.
                this.Position.x = (float)Math.Round(this.Position.x, 3);
                this.Position.y = (float)Math.Round(this.Position.y, 3);

                return;
            }

            if (state == _State.CHEERING) {
                return;
            }

            CheckTargetSquad(ctx);

            if (myAI.TargetSquad == null) {
                return;
            }

            if (this.state == _State.IDLE || this.state == _State.DEFEATED) {
                return;
            }

            if (this.state == _State.MOVING) {
                OnMoveingState(ctx);
            } else if (this.state == _State.RUSHING) {
                OnRushingState(ctx);
            } else if (this.state == _State.FIGHTING) {
                // If the target has moved out of attack range, the squad switches state and moves
                // in the same tick instead of attacking.
                float distance = SpaceInfo.Distance(Position, myAI.TargetSquad.Position);
                if (distance > attr.atk_radius) {
                    if (CanStartRush(distance, ctx)) {
                        state = _State.RUSHING;
                        OnRushingState(ctx);
                    } else {
                        state = _State.MOVING;
                        OnMoveingState(ctx);
                    }
                } else {
                    AttackMyTarget(ctx);
                }
            } else {
                // Only a state with no handler, such as INVALID, reaches this throw.
                throw new Exception();
            }
        }

        /// <summary>
        /// The first hit lands immediately on entering the fight. An idle or moving troop target
        /// that has this squad within its own attack radius is made to target this squad back
        /// through ForceSetTarget.
        /// </summary>
        private void StartFight(Context ctx) {
            state = _State.FIGHTING;
            AttackMyTarget(ctx);

            if (myAI.TargetSquad.ST == SquadType.TROOP_SQUAD) {
                var target = myAI.TargetSquad as TroopSquad;

                float distance = SpaceInfo.Distance(this.Position, target.Position);
                bool fighting = target.IsIdle || target.IsMoving;
                bool inRange = distance <= target.attr.atk_radius;
                if (fighting && inRange) {
                    (target.AI as TroopSquadAI).ForceSetTarget(target, this, ctx);
                }
            }
        }

        /// <summary>
        /// The counter map key is this squad's troop_type_str, a hyphen, and then the target's.
        /// This squad's current pooled hp is one of the formula's inputs.
        /// </summary>
        private void AttackMyTarget(Context ctx) {
            Utils.AssertNotNull(myAI.TargetSquad);
            Utils.Assert(myAI.TargetSquad.IsValid, string.Empty);

            var range = ctx.random.RandomFloat(1 - 0.2f, 1 + 0.2f);
            range = 1;
            var dmg = ctx.Formula.CalculateDamage(attr.atk, attr.atk_speed,
                                                  attr.hp, this.BaseData.unit_hp,
                                                  myAI.TargetSquad.Def, myAI.TargetSquad.BaseData.general_level,
                                                  DMG_TIME, ctx.cfg.conterRestrictionMap[this.BaseData.troop_type_str + "-" + myAI.TargetSquad.BaseData.troop_type_str],
                                                  range);
            myAI.TargetSquad.TakeDamage(dmg, ctx);
        }

        /// <summary>
        /// The step length is min(distance, delta), so the squad never passes the target. Example:
        /// distance 10 and delta 3 move 3 units along the unit direction; distance 2 moves exactly
        /// onto the target. The minion layout is then recomputed so the slots follow.
        /// </summary>
        void UpdateMove(float distance, float delta, Context ctx) {
            // Avoid devide by zero.
            if (distance < 1e-4f) {
                return;
            }

            var dx = myAI.TargetSquad.Position.x - Position.x;
            var dy = myAI.TargetSquad.Position.y - Position.y;

            float applied = Math.Min(distance, delta);

            this.Position.Update(dx / distance * applied, dy / distance * applied);
            this.Position.x = (float)Math.Round(this.Position.x, 3);
            this.Position.y = (float)Math.Round(this.Position.y, 3);

            ctx.squadLayout.UpdateSquadLayout(this, ctx);
        }

        void UpdateAI(Context ctx) {
            this.AI.UpdateTick(this, ctx);
        }

        /// <summary>
        /// The commander updates before the minions, and the minion count is read once before the
        /// loop.
        /// </summary>
        void UpdateUnits(Context ctx) {
            if (this.commander != null) {
                this.commander.DoUpdate(ctx);
            }

            for (int i = 0, count = this.minions.Count; i < count; i++) {
                this.minions[i].DoUpdate(ctx);
            }
        }

        /// <summary>
        /// Sync attributes between units and squad.
        /// Kill or revive some unit to match current size(metrics by hp).
        /// </summary>
        /// <param name="ctx">Ctx.</param>
        void SyncUnits(Context ctx) {
            int required = GetUnitNumberRequired(ctx); 
            int current = GetCurrentUnitNumber();

            // Only a surplus is killed; when required exceeds current, the loop does not run.
            // SlayOneUnit may kill nobody, so current can stay above required.
            if (required != current) {
                for (int i = 0; i < current - required; i++) {
                    SlayOneUnit(ctx);
                }

                RemoveDeadUnits(ctx);
            }
        }

        /// <summary>
        /// Example: hp 950 with unit_hp 100 gives 9 after truncation, and
        /// cfg.UnitNumeric2LogicNumber then maps that to a unit count.
        /// </summary>
        int GetUnitNumberRequired(Context ctx) {
            if (this.attr.hp < 1e-4f) {
                return 0;
            } else {
                int unitHPSum = (int)(attr.hp / BaseData.unit_hp);
                return ctx.cfg.UnitNumeric2LogicNumber(unitHPSum);
            }
        }

        int GetCurrentUnitNumber() {
            int ret = 0;

            if (this.commander != null && !this.commander.IsDead) {
                ret++;
            }

            for (int i = 0, count = this.minions.Count; i < count; i++) {
                if (!this.minions[i].IsDead) {
                    ret++;
                }
            }

            return ret;
        }

        /// <summary>
        /// The loop stores the highest DamageCount in maxDamageIdx and that minion's index in
        /// maxDamageCount. The strict comparison keeps the first minion on ties, and the −1 start
        /// lets a minion with zero hits be picked.
        /// </summary>
        void SlayOneUnit(Context ctx) {
            int maxDamageCount = 0;
            int maxDamageIdx = -1;

            for (int i = 0; i < this.minions.Count; i++) {
                var tu = this.minions[i];
                if (tu.IsDead) {
                    continue;
                }

                if (tu.DamageCount > maxDamageIdx) {
                    maxDamageIdx = tu.DamageCount;
                    maxDamageCount = i;
                }
            }

            // The commander dies instead once its hits reach 3 × max + 20, e.g. 35 when the
            // most-hit minion has 5.
            if (this.commander != null && !this.commander.IsDead && commander.DamageCount >= CommanderHitThreshold(maxDamageIdx)) {
                this.commander.Die(ctx);
            } else {
                // When no living minion has been hit, nobody dies unless
                // trigger_UnitCanDieUnprovoked is set.
                if (maxDamageIdx <= 0 && !BattleUtil.trigger_UnitCanDieUnprovoked) {
                    return;
                }

                if (this.minions.Count > 0) {
                    this.minions[maxDamageCount].Die(ctx);
                }
            }
        }

        int CommanderHitThreshold(int max) {
            return max * 3 + 20;
        }
    }

}
