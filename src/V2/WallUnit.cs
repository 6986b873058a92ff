/*
 * Models the wall in the battle simulation and hands attacking units positions beside it to
 * besiege from. Siege points are laid out lazily on first request along a line at the wall's x,
 * starting 2 above and 2 below its y and spreading outward. Their count is set by how many melee
 * or ranged units are in live troop squads at that moment. Melee points also record an occupant
 * and their distance to the wall, so GetBestMeleeSiegePoint can favour free, close points and
 * CaptureMeleeSiegePoint can claim one; ranged points are picked at random.
 */
using System;
using System.Collections.Generic;

namespace V2
{
    public class WallUnit : BaseUnit
    {
        /// <summary>
        /// Each entry holds the point, the occupying unit (null while free) and the distance from
        /// the wall's position.
        /// </summary>
        private List<Tupple<SpaceInfo, BaseUnit, float>> meleeSiegePoints = new List<Tupple<SpaceInfo, BaseUnit, float>>();
        private List<SpaceInfo> rangeSiegePoints = new List<SpaceInfo>();
        /// <summary>
        /// Finds a melee entry by its point for CaptureMeleeSiegePoint.
        /// </summary>
        private Dictionary<SpaceInfo, Tupple<SpaceInfo, BaseUnit, float>> index = new Dictionary<SpaceInfo, Tupple<SpaceInfo, BaseUnit, float>>();
        /// <summary>
        /// The wall counts as dead only once its squad is defeated.
        /// </summary>
        public override bool IsDead { get { return this.SquadRef.IsDefeated; } }
        public override void DoUpdate(Context ctx) { }
        public override void Init(BaseSquad squad, UnitData data, SpaceInfo pos, Context ctx)
        {
            base.Init(squad, data, pos, ctx);
        }

        private void DeployMeleeSiegePoints()
        {
            // Points are laid out once; later calls keep them even if troop counts change.
            if (this.meleeSiegePoints.Count > 0) { return; }
            int meleeCount = 0;
            foreach (var pair in this.ctxRef.squadDict)
            {
                if (pair.Value.ST != SquadType.TROOP_SQUAD)
                {
                    continue;
                }
                TroopSquad ts = pair.Value as TroopSquad;
                if (ts.IsDefeated) { continue; }
                // A squad is classed by its first unit, so each counted squad must have at least
                // one unit.
                if (TroopUnit.IsMelee(ts.Units[0] as TroopUnit))
                {
                    meleeCount += ts.Units.Count;
                }
            }
            // Example: 40 melee units give 21 points per side, with spacing 800/21 ≈ 38.1 capped
            // to 30 and jitter of ±6; with no melee units, one point sits 2 above the wall and one
            // 2 below.
            int pointNumber = meleeCount / 2 + 1;
            float height = 800f;
            float distance = height / pointNumber;
            distance = Math.Min(distance, 30f);
            float error = distance / 5f;
            float y = 2;
            // The upward run starts 2 above the wall, and each step adds the spacing plus a random
            // offset within ±error.
            for (int i = 0; i < pointNumber; i++)
            {
                this.RegisterMeleeSiegePoint(new SpaceInfo(this.position.x, this.position.y + y));
                y += distance + error * UnityEngine.Random.Range(-1f, 1f);
            }
            y = -2;
            for (int i = 0; i < pointNumber; i++)
            {
                this.RegisterMeleeSiegePoint(new SpaceInfo(this.position.x, this.position.y + y));
                y -= distance + error * UnityEngine.Random.Range(-1f, 1f);
            }
        }

        private void DeployRangeSiegePoints()
        {
            if (rangeSiegePoints.Count > 0) { return; }
            int rangeCount = 0;
            foreach (var pair in this.ctxRef.squadDict)
            {
                if (pair.Value.ST != SquadType.TROOP_SQUAD)
                {
                    continue;
                }
                TroopSquad ts = pair.Value as TroopSquad;
                if (ts.IsDefeated) { continue; }
                if (!TroopUnit.IsMelee(ts.Units[0] as TroopUnit))
                {
                    rangeCount += ts.Units.Count;
                }
            }
            // Same layout as melee, but the spacing is not capped: 10 ranged units give 6 points
            // per side about 133 apart, jittered by ±26.7.
            int pointNumber = rangeCount / 2 + 1;
            float height = 800f;
            float distance = height / pointNumber;
            float error = distance / 5f;
            float y = 2;
            for (int i = 0; i < pointNumber; i++)
            {
                rangeSiegePoints.Add(new SpaceInfo(this.position.x, this.position.y + y));
                y += distance + error * UnityEngine.Random.Range(-1f, 1f);
            }
            y = -2;
            for (int i = 0; i < pointNumber; i++)
            {
                rangeSiegePoints.Add(new SpaceInfo(this.position.x, this.position.y + y));
                y -= distance + error * UnityEngine.Random.Range(-1f, 1f);
            }
        }

        private void RegisterMeleeSiegePoint(SpaceInfo s)
        {
            // Starts free, with its distance to the wall stored for sorting.
            Tupple<SpaceInfo, BaseUnit, float> t = new Tupple<SpaceInfo, BaseUnit, float>(s, null, SpaceInfo.Distance(this.position, s));
            this.meleeSiegePoints.Add(t);
            this.index.Add(s, t);
        }

        public SpaceInfo GetRandomRangeSiegePosition(Context ctx)
        {
            this.DeployRangeSiegePoints();
            // RandomInt excludes its upper bound, so Count lets the last point be picked too.
            int r = ctx.random.RandomInt(0, rangeSiegePoints.Count);
            return rangeSiegePoints[r];
        }

        public SpaceInfo GetBestMeleeSiegePoint(BaseUnit who)
        {
            this.DeployMeleeSiegePoints();

            // Free points sort before occupied ones, and within each group the point with the
            // smaller wall distance plus distance to who comes first.
            this.meleeSiegePoints.Sort((Tupple<SpaceInfo, BaseUnit, float> lhr, Tupple<SpaceInfo, BaseUnit, float> rhr) =>
            {
                bool lhsIsEmpty = (null == lhr.Item2);
                bool rhsIsEmpty = (null == rhr.Item2);
                if (lhsIsEmpty != rhsIsEmpty)
                {
                    return lhsIsEmpty ? -1 : 1;
                }
                float l = lhr.Item3 + SpaceInfo.Distance(who.position, lhr.Item1);
                float r = rhr.Item3 + SpaceInfo.Distance(who.position, rhr.Item1);
                return l.CompareTo(r);
            });

            int n = 0;
            foreach (var v in this.meleeSiegePoints)
            {
                if (v.Item2 == null)
                {
                    n++;
                }
                else
                {
                    break;
                }
            }
            // Picks among at most the first third of all points: with 42 points and 10 free, one
            // of the 10 best. When none are free or there are fewer than three points, n is 0 and
            // UnityEngine.Random.Range(0, 0) yields index 0.
            n = Math.Min(n, this.meleeSiegePoints.Count / 3);
            return this.meleeSiegePoints[UnityEngine.Random.Range(0, n)].Item1;
        }

        public void CaptureMeleeSiegePoint(SpaceInfo si, BaseUnit who)
        {
            // The point must come from this wall's melee list, or the dictionary lookup throws
            // KeyNotFoundException.
            Tupple<SpaceInfo, BaseUnit, float> t = index[si];
            if (t.Item2 == null)
            {
                t.Item2 = who;
            }
            else
            {
                // Claiming an occupied point is allowed only for its current occupant.
                Utils.Assert(t.Item2 == who, string.Empty);
            }
        }

        /**
         * Wall collapse.
         */
        public void Collapse()
        {
            // Sets the context's corpse cleanup flag before notifying listeners of the collapse.
            this.ctxRef.CorpseCleanFlag = true;
            this.CallSignalHandler("WallCollapse", null, null);
        }
    }
}
