/*
 * A squad made of a single WallUnit, with hp and def kept in plain fields. Init builds the wall
 * unit from the squad's id and position. The squad has no per-tick behaviour, and damage collapses
 * the wall once hp falls to about zero.
 */
namespace V2 {
    using System.Collections.Generic;

    public class WallSquad : BaseSquad {
        double hp;
        double def;

        WallUnit wall;

        List<BaseUnit> units = new List<BaseUnit>();

        #region Public Interface
        public WallSquad() {
        }

        public override SquadType ST {
            get {
                return SquadType.WALL_SQUAD;
            }
        }

        public override double Hp {
            get {
                return this.hp;
            }
            set {
                this.hp = value;
            }
        }

        public override double Def {
            get {
                return this.def;
            }
        }

        public override bool IsDefeated {
            get {
                // Hp at or below 1e-4 counts as defeated. TakeDamage clamps hp at 0, so this
                // threshold is reached exactly.
                return this.hp <= 1e-4f;
            }
        }

        public override void UpdateTick(Context ctx) {
        }

        public override void Init(SquadData data, Context ctx) {
            base.Init(data, ctx);

            this.hp = data.hp;
            this.def = data.def;

            this.wall = new WallUnit();
            // The wall's UnitData carries only the squad id, stored as unit_id.
            var tmp = new UnitData();
            tmp.unit_id = data.id;
            this.wall.Init(this, tmp, this.Position.Clone(), ctx);

            this.units.Add(this.wall);
        }

        public override void TakeDamage(double damage, Context ctx) {
            base.TakeDamage(damage, ctx);

            // Collapse is called on every damage call made while hp is at or near zero.
            if (this.IsDefeated) {
                this.wall.Collapse();
            }
        }

        public override List<BaseUnit> Units {
            get {
                return this.units;
            }
        }

        public WallUnit Wall {
            get {
                return wall;
            }
        }
        #endregion
    }

}
