/*
 * Per-tick targeting and fighting logic for one troop unit. DoUpdateCommon keeps or drops the
 * current target based on squad state, target validity and how long the unit has chased it out of
 * range. When the squad is fighting, or close enough to its target squad, it picks a unit from
 * that squad; otherwise it walks or rushes toward the squad. The handlers registered in Init then
 * act on the target: VSTroopUnit closes to melee or range distance and starts a single-unit skill,
 * while VSWall locks a siege point on the wall and attacks from there.
 */
using System;
using System.Linq;

namespace V2
{
    public class TroopUnitAI : BaseUnitAI
    {
        /// <summary>
        /// Bounds, in radians, for the random angle that offsets the melee standing point in front
        /// of a wall.
        /// </summary>
        const float ANGLE_MAX = 0.3926991f;
        const float ANGLE_MIN = -0.3926991f;
        /// <summary>
        /// Weights for SeekTargetMinion's score. Distance counts 1 per unit, and each unit already
        /// attacking a candidate adds 40, or 200 when trigger_IgnoreFlockOfTargetSquad is set.
        /// </summary>
        const float distanceFactor = 1.0f;
        const float atkCountFactor = 40.0f;

        private float fixedSiegeAngle = 0.0f;
        private SpaceInfo destination = null;

        /// <summary>
        /// Consecutive fighting ticks in which the target stayed beyond atk_radius. It resets when
        /// the unit comes back in range or the target is cleared.
        /// </summary>
        private int trackTimeCount = 0;

        /// <summary>
        /// Cached melee standing point relative to the current target. GetMeleeAttackPos builds it
        /// lazily, and ClearAttackPosition drops it along with the target.
        /// </summary>
        private AttackPosition meleeAttackPos = null;

        public TroopUnitAI(BaseUnit self)
        : base(self)
        {
            // Only a TroopUnit may own this AI; TroopUnitRef relies on that.
            Utils.Assert(self is TroopUnit, string.Empty);
        }

        public override void Init(Context ctx)
        {
            base.Init(ctx);
            // Handlers are keyed by own squad type and target squad type; this AI adds handlers
            // for troop targets and wall targets.
            RegisterHandler(SquadType.TROOP_SQUAD, SquadType.TROOP_SQUAD, VSTroopUnit);
            RegisterHandler(SquadType.TROOP_SQUAD, SquadType.WALL_SQUAD, VSWall);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void ClearTargetUnit()
        {
            base.ClearTargetUnit();
            // Clearing the target also resets the chase count and the cached melee position, so
            // the next target starts fresh.
            trackTimeCount = 0;
            ClearAttackPosition();
        }

        public SpaceInfo Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        public TroopUnit TroopUnitRef
        {
            get { return myUnit as TroopUnit; }
        }

        public BaseSquad TargetSquad
        {
            get
            {
                // The target squad is chosen at squad level and read through the squad's AI, so
                // every unit in a squad shares it.
                BaseSquad result = (myUnit.SquadRef.AI as BaseSquadAI).TargetSquad;
                return result;
            }
        }

        protected override void DoUpdateCommon(AIHost host, Context ctx)
        {
            TroopUnit self = TroopUnitRef;

            TroopSquad mySquad = self.TroopSquadRef;
            TroopSquad._State mySquadState = mySquad.SquadState;
            // Defeated or invalid squads do nothing this tick, and any current target is left as
            // it is.
            if (mySquadState == TroopSquad._State.DEFEATED ||
                    mySquadState == TroopSquad._State.INVALID)
            {
                return;
            }
            // While a cheer is scheduled, the unit drops its target and skips the rest of the
            // update.
            if (self.cheerScheduler != null)
            {
                myTarget = null;
                return;
            }

            // Retreat abandons the fight, interrupting any running skill, and sends the unit
            // toward the squad's retreat point every tick.
            if (mySquadState == TroopSquad._State.RETREATING)
            {
                if (myTarget != null)
                {
                    ClearTargetUnit();
                    self.SkillAgent.Interrupt();
                }
                self.MoveTo(mySquad.retreatingPos);
                return;
            }

            // An invalid target also interrupts the running skill. A target that is merely chased
            // too long is dropped without interrupting.
            if (myTarget != null)
            {
                if (!myTarget.IsValid)
                {
                    ClearTargetUnit();
                    self.SkillAgent.Interrupt();
                }
                else if (!IsCurrentTargetBestChoice(self, ctx))
                {
                    ClearTargetUnit();
                }
            }

            // When a target is kept, target seeking and movement toward the target squad are
            // skipped.
            if (myTarget != null)
            {
                return;
            }

            // need to seek a new target?
            BaseSquad targetSquad = TargetSquad;
            bool needNewTarget = false;
            // Fighting squads always seek a target. In other states, the decision depends on the
            // distance to the target squad.
            if (mySquadState == TroopSquad._State.FIGHTING)
            {
                needNewTarget = true;
            }
            else if (self.forceUnanimous && targetSquad != null)
            {
                if (targetSquad.ST == SquadType.TROOP_SQUAD)
                {
                    needNewTarget = false;
                }
                else if (targetSquad.ST == SquadType.WALL_SQUAD)
                {
                    float atkrange = self.attr.atk_radius * 2f;
                    // Distance to a wall is measured on the x axis only, to the wall squad's first
                    // unit. For example, atk_radius 150 gives range 300, so the wall is engaged
                    // within an x gap of 2000.
                    float dist = Math.Abs(targetSquad.Units[0].position.x - self.position.x);
                    needNewTarget = dist < Math.Max(atkrange, 2000f);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else if (targetSquad != null)
            {
                float atkrange = self.attr.atk_radius * 2f;
                if (targetSquad.ST == SquadType.TROOP_SQUAD)
                {
                    // A troop squad is engaged once its position is within twice atk_radius; for
                    // example, atk_radius 100 gives 200.
                    needNewTarget = SpaceInfo.DistanceLessThan(self.position, targetSquad.Position, atkrange);
                }
                else if (targetSquad.ST == SquadType.WALL_SQUAD)
                {
                    float dist = Math.Abs(targetSquad.Units[0].position.x - self.position.x);
                    needNewTarget = dist < Math.Max(atkrange, 2000f);
                }
                else
                {
                    throw new NotImplementedException();
                }

            }

            if (needNewTarget)
            {
                TrySeekNewTarget(ctx);
            }
            else
            {
                // Without a new target, moving squads walk and rushing squads rush toward the
                // target squad's position; other states leave the unit where it is.
                if (mySquadState == TroopSquad._State.MOVING)
                {
                    self.MoveTo(targetSquad.Position);
                }
                else if (mySquadState == TroopSquad._State.RUSHING)
                {
                    self.RushTo(targetSquad.Position);
                }
            }
        }

        /// <summary>
        /// Dispatches by the target squad's type. A null target squad leaves the unit without a
        /// target, and any type not listed throws.
        /// </summary>
        private void TrySeekNewTarget(Context ctx)
        {
            BaseSquad targetSquad = TargetSquad;

            if (targetSquad == null)
            {
                return;
            }

            if (targetSquad.ST == SquadType.TROOP_SQUAD)
            {
                SeekTargetInTroopSquad(ctx);
            }
            else if (targetSquad.ST == SquadType.WALL_SQUAD)
            {
                SeekTargetInWallSquad(ctx);
            }
            else if (targetSquad.ST == SquadType.ARROW_TOWER_SQUAD)
            {
                SeekTargetInArrowTowerSquad(ctx);
            }
            else if (targetSquad.ST == SquadType.MANGONEL_SQUAD)
            {
                SeekTargetInManogelSquad(ctx);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Non-troop targets are always kept. A troop target is dropped, and false returned, once
        /// the chase count exceeds unitTrackCountThreshold. For example, with a threshold of 10,
        /// the 11th consecutive out-of-range fighting tick drops it.
        /// </summary>
        bool IsCurrentTargetBestChoice(TroopUnit self, Context ctx)
        {
            
            Utils.AssertNotNull(new object[] { myTarget });

            if (!(myTarget is TroopUnit))
            {
                return true;
            }

            // Being out of range while the squad is not fighting neither increments nor resets the
            // count.
            if (SpaceInfo.FastDistance(self.position, myTarget.position) > self.attr.atk_radius)
            {
                if (self.TroopSquadRef.IsFighting)
                {
                    trackTimeCount++;
                }
            }
            else
            {
                trackTimeCount = 0;
            }

            if (trackTimeCount > ctx.cfg.unitTrackCountThreshold)
            {
                ClearTargetUnit();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts the first usable skill on the current target, turning toward customizedPos if
        /// given or toward the target otherwise. Does nothing while a skill is busy. Only
        /// single-unit skills are handled; a usable executer with any other target type throws.
        /// </summary>
        void HandleSkillUsing(TroopUnit self, Context ctx, SpaceInfo customizedPos = null)
        {
            if (self.SkillAgent.IsBusy)
            {
                return;
            }

            foreach (SkillExecuter executer in self.SkillAgent.executers)
            {
                if (!executer.IsUseable)
                {
                    continue;
                }
                TargetingData targetingData = new TargetingData(executer.TTP);
                switch (executer.TTP)
                {
                    case SkillData.TargetType.SINGLE_UNIT:
                        {
                            targetingData.targetUnit = myTarget;
                            if (null == customizedPos)
                            {
                                self.RotateTo(myTarget.position);
                            }
                            else
                            {
                                self.RotateTo(customizedPos);
                            }
                            
                            executer.StartToUse(targetingData);
                            return;
                        }

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Commanders look for the enemy commander first and fall back to minions; minions do the
        /// reverse. If nothing is found, myTarget stays null and seeking repeats next tick.
        /// </summary>
        void SeekTargetInTroopSquad(Context ctx)
        {
            TroopUnit target = null;
            TroopUnit self = TroopUnitRef;
            bool isMelee = TroopUnit.IsMelee(self);
            if (self.BaseData.is_commander)
            {
                target = SeekTargetCommander(isMelee, self, ctx);
                if (target == null)
                {
                    target = SeekTargetMinion(isMelee, self, ctx);
                }
            }
            else
            {
                target = SeekTargetMinion(isMelee, self, ctx);
                if (target == null)
                {
                    target = SeekTargetCommander(isMelee, self, ctx);
                }
            }
            if (target != null)
            {
                SetTargetUnit(target, ctx);
            }
        }

        /// <summary>
        /// Returns the enemy commander if it exists and is alive. Assumes the target squad is a
        /// TroopSquad.
        /// </summary>
        TroopUnit SeekTargetCommander(bool isMelee, TroopUnit self, Context ctx)
        {
            TroopSquad ts = TargetSquad as TroopSquad;
            if (ts.commander != null && !ts.commander.IsDead)
            {
                return ts.commander;
            }
            return null;
        }

        /// <summary>
        /// Picks the living minion with the lowest score, where score = distance + 40 × attackers,
        /// so attackers spread across targets. For example, a minion 100 away with 2 attackers
        /// scores 180 and loses to one 150 away with none, which scores 150. On a tie the earlier
        /// minion wins. Returns null if every minion is dead.
        /// </summary>
        TroopUnit SeekTargetMinion(bool isMelee, TroopUnit self, Context ctx)
        {
            // When the pairing trigger is on, the fixed pairing is tried first, and scoring runs
            // only if it yields no living unit.
            if (BattleUtil.trigger_SeekOfficialPair)
            {
                TroopUnit result = TrySeekOfficialTroopPair(self, ctx);
                if (result != null)
                {
                    return result;
                }
            }
            TroopSquad ts = TargetSquad as TroopSquad;
            TroopUnit target = null;
            float minScore = Single.MaxValue;
            int len = ts.minions.Count;
            for (int i = 0; i < len; ++i)
            {
                TroopUnit u = ts.minions[i];
                if (u.IsDead)
                {
                    continue;
                }

                float distance = SpaceInfo.FastDistance(self.position, u.position);

                int attackerCount = u.AttackerCount;
                float score = distance * distanceFactor +
                atkCountFactor * attackerCount * (BattleUtil.trigger_IgnoreFlockOfTargetSquad ? 5 : 1);

                if (score < minScore)
                {
                    target = u;
                    minScore = score;
                    continue;
                }
            }
            return target;
        }

        /// <summary>
        /// Pairs units by mirrored index. A commander takes the first enemy minion; a minion at
        /// index i of n takes enemy minion (n-1-i) mod m. For example, n = 25, i = 3, m = 20 gives
        /// 21 mod 20 = 1. Returns null if the enemy has no minions or the chosen minion is dead.
        /// </summary>
        TroopUnit TrySeekOfficialTroopPair(TroopUnit self, Context ctx)
        {
            TroopUnit result = null;
            TroopSquad targetSquad = TargetSquad as TroopSquad;
            TroopSquad ts = TroopUnitRef.TroopSquadRef;
            if (self.BaseData.is_commander)
            {
                if (targetSquad.minions.Count > 0)
                {
                    result = targetSquad.minions[0];
                }
            }
            else
            {
                if (targetSquad.minions.Count > 0)
                {
                    int offset = ts.minions.Count - 1 - ts.minions.IndexOf(self);
                    offset %= targetSquad.minions.Count;
                    result = targetSquad.minions[offset];
                }
            }
            if (result != null && !result.IsDead)
            {
                return result;
            }
            return null;
        }

        void SeekTargetInWallSquad(Context ctx)
        {
            // The wall squad's first unit becomes the target.
            SetTargetUnit(TargetSquad.Units[0], ctx);
        }

        void SeekTargetInArrowTowerSquad(Context ctx)
        {
        }
        void SeekTargetInManogelSquad(Context ctx)
        {
        }

        /// <summary>
        /// Nothing is done while the unit is casting or performing; otherwise it dispatches on
        /// melee or ranged.
        /// </summary>
        void VSTroopUnit(Context ctx)
        {
            TroopUnit self = TroopUnitRef;
            if (self._State == TroopUnit.State.Casting ||
                self._State == TroopUnit.State.Performing)
            {
                return;
            }

            if (TroopUnit.IsMelee(self))
            {
                HandleMeleeFight(self, ctx);
            }
            else
            {
                HandleRangeFight(self, ctx);
            }
        }

        /// <summary>
        /// Approaches a standing point and attacks once within tolerance of it. With
        /// trigger_UseAttackPosition, the point is the cached offset around the target and the
        /// tolerance comes from move speed. Otherwise the point is the target itself and the
        /// tolerance is atk_radius. Moving and rushing units stop on arrival and keep their gait
        /// while approaching; idle units walk; other states do nothing.
        /// </summary>
        void HandleMeleeFight(TroopUnit self, Context ctx)
        {
            SpaceInfo attackPos;
            float tolerance;
            if (BattleUtil.trigger_UseAttackPosition)
            {
                AttackPosition p = GetMeleeAttackPos(self, ctx);
                attackPos = p.spaceInfo;
                tolerance = p.tolerance;
            }
            else
            {
                attackPos = myTarget.position;
                tolerance = self.attr.atk_radius;
            }

            if (self._State == TroopUnit.State.Moving)
            {
                if (SpaceInfo.DistanceLessThan(self.position, attackPos, tolerance))
                {
                    self.StandStill();
                    HandleSkillUsing(self, ctx);
                }
                else
                {
                    self.MoveTo(attackPos);
                }
            }
            else if (self._State == TroopUnit.State.Rushing)
            {
                if (SpaceInfo.DistanceLessThan(self.position, attackPos, tolerance))
                {
                    self.StandStill();
                    HandleSkillUsing(self, ctx);
                }
                else
                {
                    self.RushTo(attackPos);
                }
            }
            else if (self._State == TroopUnit.State.Idle)
            {
                if (SpaceInfo.DistanceLessThan(self.position, attackPos, tolerance))
                {
                    HandleSkillUsing(self, ctx);
                }
                else
                {
                    self.MoveTo(attackPos);
                }
            }
        }

        /// <summary>
        /// Ranged units under forceUnanimous never move: they stop and fire from where they stand.
        /// Other ranged units close to within atk_radius of the target, inclusive, and then stop
        /// and fire.
        /// </summary>
        void HandleRangeFight(TroopUnit self, Context ctx)
        {
            if (self.forceUnanimous)
            {
                self.StandStill();
                HandleSkillUsing(self, ctx);
                return;
            }
            
            float dist = SpaceInfo.FastDistance(self.position, myTarget.position);
            if (self._State == TroopUnit.State.Moving)
            {
                if (dist <= self.attr.atk_radius)
                {
                    self.StandStill();
                    HandleSkillUsing(self, ctx);
                }
                else
                {
                    self.MoveTo(myTarget.position);
                }
            }
            else if (self._State == TroopUnit.State.Rushing)
            {
                if (dist <= self.attr.atk_radius)
                {
                    self.StandStill();
                    HandleSkillUsing(self, ctx);
                }
                else
                {
                    self.RushTo(myTarget.position);
                }
            }
            else if (self._State == TroopUnit.State.Idle)
            {
                if (dist <= self.attr.atk_radius)
                {
                    HandleSkillUsing(self, ctx);
                }
                else
                {
                    self.MoveTo(myTarget.position);
                }
            }
        }

        /// <summary>
        /// spaceInfo is the absolute standing point, recomputed on every call from the target's
        /// position plus offset. tolerance is the arrival radius.
        /// </summary>
        public class AttackPosition
        {	
            public SpaceInfo spaceInfo;
            public SpaceInfo.Offset offset;
            public float tolerance;
        }

        /// <summary>
        /// Built once per target. The tolerance is 1.5 ticks of travel at the faster of the two
        /// move speeds; for example, speeds 100 and 120 with tickInterval 0.1 give 18. The offset
        /// mirrors the target's own offset when the target is fighting back in melee; otherwise it
        /// comes from the sprinkler, according to commander or minion role.
        /// </summary>
        AttackPosition GetMeleeAttackPos(TroopUnit self, Context ctx)
        {
            TroopUnit target = myTarget as TroopUnit;
            Utils.AssertNotNull(new object[] { myTarget });
            if (meleeAttackPos == null)
            {
                meleeAttackPos = new AttackPosition();
                meleeAttackPos.tolerance = Math.Max(self.attr.move_speed, target.attr.move_speed) * ctx.tickInterval * 1.5f;
                SpaceInfo oppositePos = TryGetOppositeAttackPos(self, target, ctx);
                if (oppositePos != null)
                {
                    meleeAttackPos.spaceInfo = oppositePos;
                    meleeAttackPos.offset = new SpaceInfo.Offset(oppositePos.x - target.position.x, oppositePos.y - target.position.y);
                }
                else
                {
                    // Its coordinates are filled in below from the offset.
                    meleeAttackPos.spaceInfo = new SpaceInfo(0f, 0f);
                    if (self.BaseData.is_commander)
                    {
                        meleeAttackPos.offset = ctx.sprinkler.GetCommanderAttackOffset(self, target);
                    }
                    else
                    {
                        meleeAttackPos.offset = ctx.sprinkler.GetMinionAttackOffset(self, target);
                    }
                }
            }
            // The point follows the target on every call, so a moving target carries the standing
            // point with it.
            meleeAttackPos.spaceInfo.x = target.position.x + meleeAttackPos.offset.x;
            meleeAttackPos.spaceInfo.y = target.position.y + meleeAttackPos.offset.y;
            return meleeAttackPos;
        }

        void ClearAttackPosition()
        {
            meleeAttackPos = null;
        }

        /// <summary>
        /// Applies only when the target is a melee unit already attacking this unit and holding a
        /// cached position. In that case it returns target position minus the target's offset, so
        /// the pair's offsets are opposite. For example, a target at (100, 0) with offset (30, 0)
        /// gives (70, 0), which is offset (-30, 0).
        /// </summary>
        SpaceInfo TryGetOppositeAttackPos(TroopUnit self, TroopUnit target, Context ctx)
        {
            TroopUnitAI theAI = target.AI as TroopUnitAI;
            TroopUnit itemTarget = theAI.myTarget as TroopUnit;
            if (itemTarget == null || !TroopUnit.IsMelee(itemTarget))
            {
                return null;
            }

            if (itemTarget == self)
            {
                if (theAI.meleeAttackPos != null)
                {
                    return new SpaceInfo(0f, 0f)
                    {
                        x = target.position.x - theAI.meleeAttackPos.offset.x,
                        y = target.position.y - theAI.meleeAttackPos.offset.y
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// 计算当前攻击目标与朝向目标之间存在的障碍物
        /// </summary>
        /// <param name="self">计算行方</param>
        /// <param name="ctx">背景参数</param>
        public float CalculateObstacleOfCurrentTarget(TroopUnit self, Context ctx)
        {
            // Returns 0 when there is no living target. Otherwise it sums, over other troop units,
            // the distance between the two points where the self-to-target line meets a circle
            // around that unit. The circle's radius is the two units' seperateDesire values added
            // together. Only units that lie less than 0.95 × PI/2 off the line's direction, as
            // seen from both self and the target, are tested.
            if (myTarget == null || myTarget.IsDead)
                return 0f;

            float obstacle = 0f;

            float dx = myTarget.position.x - self.position.x;
            float dy = myTarget.position.y - self.position.y;

            float x0 = self.position.x;
            float y0 = self.position.y;

            float centerX = myTarget.position.x;
            float centerY = myTarget.position.y;

            const float PI = (float)Math.PI;
            const float threshold = (float)(Math.PI / 2.0) * 0.95f;

            ctx.ForEachTroopUnit(
                u =>
                {
                    if (u.Id != self.Id && u.Id != myTarget.Id)
                    {
                        float angleST = SpaceInfo.AngleFromOffset(dx, dy);
                        float angleSU = SpaceInfo.AngleFromOffset(u.position.x - self.position.x, u.position.y - self.position.y);
                        // Reverses angleST by adding or subtracting PI; for example, 0.5 becomes
                        // about 3.64.
                        float angleTS = angleST > PI ? angleST - PI : angleST + PI;
                        float angleTU = SpaceInfo.AngleFromOffset(u.position.x - myTarget.position.x, u.position.y - myTarget.position.y);

                        if (Math.Abs(angleST - angleSU) < threshold && Math.Abs(angleTS - angleTU) < threshold)
                        {
                            SpaceInfo.Offset p1;
                            SpaceInfo.Offset p2;
                            if (SpaceInfo.IntersectCircleAndLine(out p1, out p2, dy, dx, x0, y0, u.position.x, u.position.y,
                                self.BaseData.seperateDesire + u.BaseData.seperateDesire))
                            {
                                obstacle += (float)p1.Sub(p2).Magnitude();
                            }
                        }
                    }
                });

            return obstacle;
        }

        /// <summary>
        /// Uses the same casting guard as VSTroopUnit; the current target is used as a WallUnit.
        /// </summary>
        void VSWall(Context ctx)
        {
            TroopUnit self = TroopUnitRef;
            if (self._State == TroopUnit.State.Casting ||
                self._State == TroopUnit.State.Performing)
            {
                return;
            }

            if (TroopUnit.IsMelee(TroopUnitRef))
            {
                MeleeVSWall(myTarget as WallUnit, ctx);
            }
            else
            {
                RangeVSWall(myTarget as WallUnit, ctx);
            }
        }

        /// <summary>
        /// melee is the siege point captured on the wall, and melee2 is the standing point pulled
        /// back from it. ClearTargetUnit resets neither.
        /// </summary>
        SpaceInfo melee = null;
        SpaceInfo melee2 = null;

        public SpaceInfo Melee
        {
        	get { return melee; }
        }

        /// <summary>
        /// On the first call, reserves the best siege point and places the standing point 0.9 ×
        /// atk_radius back from it at a random angle within ±ANGLE_MAX. For example, atk_radius 100
        /// and angle 0 give a point 90 lower in x. Flocking separation and cohesion are switched
        /// off for the unit.
        /// </summary>
        void MeleeVSWall(WallUnit wall, Context ctx)
        {
            TroopUnit self = TroopUnitRef;
            if (melee == null)
            {
                melee = wall.GetBestMeleeSiegePoint(self);
                melee2 = melee.Clone();
                float a = UnityEngine.Random.Range(ANGLE_MIN, ANGLE_MAX);
                melee2.x -= self.attr.atk_radius * 0.9f * (float)Math.Cos(a);
                melee2.y -= self.attr.atk_radius * 0.9f * (float)Math.Sin(a);
                wall.CaptureMeleeSiegePoint(melee, self);
                self.flock.Cfg.willSeperate = false;
                self.flock.Cfg.willCohesion = false;
            }

            // Arrival requires being within 0.0001 of the standing point, and the skill is aimed
            // at the wall point melee.
            bool reach = SpaceInfo.DistanceLessThan(melee2, self.position, 0.0001f);
            switch (self._State)
            {
                case TroopUnit.State.Moving:
                case TroopUnit.State.Rushing:
                    {
                        if (reach)
                        {
                            self.StandStill();
                            HandleSkillUsing(self, ctx, melee);
                        }
                        else
                        {
                            if (self._State == TroopUnit.State.Moving)
                            {
                                self.MoveTo(melee2);
                            }
                            else
                            {
                                self.RushTo(melee2);
                            }
                        }
                        break;
                    }
                case TroopUnit.State.Idle:
                    {
                        if (reach)
                        {
                            HandleSkillUsing(self, ctx, melee);
                        }
                        else
                        {
                            self.MoveTo(melee2);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Ranged siege point drawn once at random from the wall; ClearTargetUnit does not reset
        /// it.
        /// </summary>
        SpaceInfo lockedRangeSiegePoint = null;

        public SpaceInfo LockedRangeSiegePoint
        {
        	get { return lockedRangeSiegePoint; }
        }

        /// <summary>
        /// Like MeleeVSWall, but the unit may stand anywhere within atk_radius of the locked point
        /// and fires through HandleRangeSkillUsingAgainstWall.
        /// </summary>
        void RangeVSWall(WallUnit wall, Context ctx)
        {
            TroopUnit self = TroopUnitRef;
            if (lockedRangeSiegePoint == null)
            {
                lockedRangeSiegePoint = wall.GetRandomRangeSiegePosition(ctx);
                self.flock.Cfg.willSeperate = false;
                self.flock.Cfg.willCohesion = false;
            }

            switch (self._State)
            {
                case TroopUnit.State.Moving:
                case TroopUnit.State.Rushing:
                    {
                        if (SpaceInfo.DistanceLessThan(self.position, lockedRangeSiegePoint, self.attr.atk_radius))
                        {
                            self.StandStill();
                            HandleRangeSkillUsingAgainstWall(self, wall, ctx);
                        }
                        else
                        {
                            if (self._State == TroopUnit.State.Moving)
                            {
                                self.MoveTo(lockedRangeSiegePoint);
                            }
                            else
                            {
                                self.RushTo(lockedRangeSiegePoint);
                            }
                        }
                        break;
                    }
                case TroopUnit.State.Idle:
                    {
                        if (SpaceInfo.DistanceLessThan(self.position, lockedRangeSiegePoint, self.attr.atk_radius))
                        {
                            HandleRangeSkillUsingAgainstWall(self, wall, ctx);
                        }
                        else
                        {
                            self.MoveTo(lockedRangeSiegePoint);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Like HandleSkillUsing, but requires a locked siege point and turns toward it only after
        /// starting the skill.
        /// </summary>
        void HandleRangeSkillUsingAgainstWall(TroopUnit self, WallUnit wall, Context ctx)
        {
            Utils.AssertNotNull(new object[] { myTarget });
            Utils.AssertNotNull(new object[] { lockedRangeSiegePoint });
            if (self.SkillAgent.IsBusy)
            {
                return;
            }

            foreach (SkillExecuter executer in self.SkillAgent.executers)
            {
                if (!executer.IsUseable)
                {
                    continue;
                }
                TargetingData targetingData = new TargetingData(executer.TTP);
                switch (executer.TTP)
                {
                    case SkillData.TargetType.SINGLE_UNIT:
                        {
                            targetingData.targetUnit = myTarget;
                            executer.StartToUse(targetingData);
                            self.RotateTo(lockedRangeSiegePoint);
                            return;
                        }

                    default:
                        throw new NotImplementedException();
                }
            }
        }
    }
}
