/*
 * Squad-level targeting for the battle simulation. BaseSquadAI holds the squad it drives and that
 * squad's current target. On each tick while its troop is idle, TroopSquadAI picks the best enemy
 * from the context's squads and switches the troop to MOVING. ForceSetTarget instead assigns a
 * target already inside attack radius and switches straight to FIGHTING, and ClearTargetSquad
 * drops the target.
 */
using System.Collections.Generic;

namespace V2
{
    public class BaseSquadAI : AI
    {
        protected BaseSquad squadRef;
        public BaseSquad targetSquad;

        public BaseSquad SquadRef
        {
            get
            {
                return squadRef;
            }
        }

        public BaseSquad TargetSquad
        {
            get
            {
                return targetSquad;
            }
        }

        public BaseSquadAI(BaseSquad self)
        {
            squadRef = self;
        }

        public virtual void UpdateTick(AIHost host, Context ctx)
        {
        }
    }

    public class TroopSquadAI : BaseSquadAI
    {
        public TroopSquadAI(BaseSquad self) : base(self)
        {
        }

        public TroopSquad Self
        {
            get
            {
                return squadRef as TroopSquad;
            }
        }

        public override void UpdateTick(AIHost host, Context ctx)
        {
            if (Self.IsIdle)
            {
                TrySeekTarget(ctx);
            }
        }

        /// <summary>
        /// Candidates must be undefeated, belong to another faction and pass Rule.WillAttack.
        /// </summary>
        private void TrySeekTarget(Context ctx)
        {
            var self = Self;
            var weightedTargets = new List<Tupple<BaseSquad, float, int>>();
            foreach (var i in ctx.squadDict)
            {
                if (i.Value.IsDefeated)
                    continue;
                if (i.Value.FactionId == self.FactionId)
                    continue;
                if (!Rule.WillAttack(self, i.Value))
                    continue;
                weightedTargets.Add(new Tupple<BaseSquad, float, int>(
                    i.Value, DistanceWeight(self, i.Value, ctx), DefaultThreat(self, i.Value, ctx)));
            }

            // When there is no candidate, the current target and state are left as they were.
            if (weightedTargets.Count == 0)
                return;

            Utils.Assert(weightedTargets.Count > 0, string.Empty);
            // Orders candidates by higher Rule.AttackPriority first, then higher threat, then
            // shorter distance. Two targets of equal priority and threat at distances 3 and 5 put
            // the one at 3 first.
            weightedTargets.Sort(delegate (Tupple<BaseSquad, float, int> x, Tupple<BaseSquad, float, int> y)
            {
                var xPrior = Rule.AttackPriority(self, x.Item1);
                var yPrior = Rule.AttackPriority(self, y.Item1);
                if (xPrior != yPrior)
                    return xPrior > yPrior ? -1 : 1;
                else if (x.Item3 != y.Item3)
                    return x.Item3 > y.Item3 ? -1 : 1;
                else
                    return x.Item2.CompareTo(y.Item2);
            }
            );

            targetSquad = weightedTargets[0].Item1;
            self.SetState(TroopSquad._State.MOVING, ctx);
        }

        private float DistanceWeight(BaseSquad host, BaseSquad target, Context ctx)
        {
            return SpaceInfo.Distance(host.Position, target.Position);
        }

        /// <summary>
        /// Threat is read from an optional "defaultWeights" table in userData, keyed by
        /// BattleUtil.TwoInt2Long(host.Id, target.Id). A missing table or key yields 0.
        /// </summary>
        private int DefaultThreat(BaseSquad host, BaseSquad target, Context ctx)
        {
            var result = 0;
            if (ctx.userData.ContainsKey("defaultWeights"))
            {
                var defaultWeights = ctx.userData["defaultWeights"]
                    as Dictionary<long, int>;
                defaultWeights.TryGetValue(BattleUtil.TwoInt2Long(host.Id, target.Id), out result);
            }
            return result;
        }

        public void ClearTargetSquad()
        {
            targetSquad = null;
        }

        /// <summary>
        /// host must be this AI's own TroopSquad, and sq must be a valid squad within
        /// self.attr.atk_radius. The asserts check these conditions before the state changes.
        /// </summary>
        public void ForceSetTarget(AIHost host, TroopSquad sq, Context ctx)
        {
            var self = host as TroopSquad;
            Utils.AssertNotNull(self);
            Utils.Assert(self.AI == this, string.Empty);
            Utils.AssertNotNull(sq);
            Utils.Assert(sq.IsValid, string.Empty);
            Utils.Assert(SpaceInfo.Distance(self.Position, sq.Position) <= self.attr.atk_radius, string.Empty);
            targetSquad = sq;
            self.SetState(TroopSquad._State.FIGHTING, ctx);
        }
    }
}
