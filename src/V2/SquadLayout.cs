/*
 * Computes where each minion of a troop squad stands: a grid of rows behind the squad's position,
 * rotated to its facing, plus a small random jitter fixed per squad and slot. Init must run first
 * to set the slot count and the column count from BattleConfig. Positions live in cached SpaceInfo
 * arrays per squad, which UpdateSquadLayout rewrites in place, so callers wanting a snapshot must
 * clone them.
 */
namespace V2 {
    using System.Collections.Generic;

    public class SquadLayout {
        Dictionary<TroopSquad, SpaceInfo.Offset[]> cachedOffsets = new Dictionary<TroopSquad, SpaceInfo.Offset[]>();
        Dictionary<TroopSquad, SpaceInfo[]> cachedData = new Dictionary<TroopSquad, SpaceInfo[]>();

        int columnBase = 1;
        int countBase = 1;

        #region Public Interface
        public SquadLayout() {
        }

        public void Init(BattleConfig cfg) {
            this.countBase = cfg.squadMinionCount;

            // Without a fixed column count, the column count is the smallest number whose square
            // reaches the slot count. Example: 10 slots give 4 columns (9 < 10 ≤ 16), and Rows
            // then gives 3.
            if (cfg.fixedSquadColumnNumber > 0) {
                this.columnBase = cfg.fixedSquadColumnNumber;
            } else {
                int col = 0;
                while(col * col < countBase) {
                    col++;
                }
                this.columnBase = col;
            }
        }

        public void Destroy() {
            this.cachedData.Clear();
            this.cachedOffsets.Clear();
        }

        public int Columns {
            get {
                return columnBase;
            }
        }

        public int Rows {
            get {
                // Ceiling division of slots by columns.
                return countBase / columnBase + (countBase % columnBase == 0 ? 0 : 1);
            }
        }

        public SpaceInfo GetUnitPos(TroopUnit tu, Context ctx) {
            if (tu.BaseData.is_commander) {
                return GetCommanderPos(tu.TroopSquadRef, ctx);
            } else {
                return GetMinionPos(tu.TroopSquadRef, tu.idxInMinion, ctx);
            }
        }

        /// <summary>
        /// Returns the squad's own Position instance, not a copy.
        /// </summary>
        public SpaceInfo GetCommanderPos(TroopSquad squad, Context ctx) {
            return squad.Position;
        }

        /// <summary>
        /// idx must be below the configured slot count. The first request for a squad builds its
        /// layout.
        /// </summary>
        public SpaceInfo GetMinionPos(TroopSquad squad, int idx, Context ctx) {
            if (!cachedData.ContainsKey(squad)) {
                UpdateSquadLayout(squad, ctx);
            }

            return cachedData[squad][idx];
        }

        public void UpdateSquadLayout(TroopSquad squad, Context ctx) {
            if (!cachedData.ContainsKey(squad)) {
                // The arrays are sized by the configured count, not by how many minions the squad
                // has. Jitter is drawn once here, in [−squadMinionTrivialOffset,
                // squadMinionTrivialOffset] on each axis. It is reused on every later update, so
                // minions keep their spread.
                var spaceData = new SpaceInfo[countBase];
                var offsetData = new SpaceInfo.Offset[countBase];

                float trivalBase = ctx.cfg.squadMinionTrivialOffset;

                for(int i = 0; i < spaceData.Length; i++) {
                    spaceData[i] = new SpaceInfo();
                    offsetData[i] = new SpaceInfo.Offset(UnityEngine.Random.Range(-trivalBase, trivalBase),
                                                         UnityEngine.Random.Range(-trivalBase, trivalBase));
                }

                cachedData.Add(squad, spaceData);
                cachedOffsets.Add(squad, offsetData);
            }

            var space = cachedData[squad];
            var offs = cachedOffsets[squad];

            for(int i = 0; i < countBase; i++) {
                // In the squad's local frame, row i/columnBase sits (row + 1) intervals back along
                // −x, and the columns are centred across y. Example with 4 columns: offsets of
                // −1.5, −0.5, 0.5 and 1.5 times squadMinionIntervalY. The 2D rotation by the squad
                // angle then turns this grid to the squad's facing.
                var x = (1 + i / columnBase) * -ctx.cfg.squadMinionIntervalX;
                var y = (i % columnBase + 0.5f - columnBase / 2.0f) * ctx.cfg.squadMinionIntervalY;

                float angle = squad.Position.angle;

                space[i].x = squad.Position.x + (float)(System.Math.Cos(angle) * x - System.Math.Sin(angle) * y);
                space[i].y = squad.Position.y + (float)(System.Math.Sin(angle) * x + System.Math.Cos(angle) * y);

                space[i].x += offs[i].x;
                space[i].y += offs[i].y;

                space[i].angle = angle;
            }
        }

        public int WhichRow(int idx) {
            return idx / columnBase;
        }
        #endregion

    }

}
