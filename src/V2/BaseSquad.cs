/*
 * Base type for battlefield squads: CreateSquad maps a SquadType to a TroopSquad or WallSquad, and
 * Init copies identity, faction and starting position from SquadData. Hp, Def, Units, IsDefeated,
 * ST and UpdateTick are virtual and throw NotImplementedException here, so each concrete squad
 * must override them. TakeDamage is shared and works only through the overridden Hp property.
 */
namespace V2 {
    using System.Collections.Generic;

    public class BaseSquad : AIHost, IEffectTarget {
        protected AI ai;
        private int id;
        private int factionId;
        private SquadData baseData;
        private SpaceInfo position;

        #region Public, Static/Factory Interfaces
        /// <summary>
        /// Any SquadType other than the two handled here throws NotImplementedException.
        /// </summary>
        public static BaseSquad CreateSquad(SquadType st) {
            switch (st) {
                case SquadType.TROOP_SQUAD: return new TroopSquad();
                case SquadType.WALL_SQUAD: return new WallSquad();
                default: throw new System.NotImplementedException();
            }
        }
        #endregion

        #region Public Interface
        public void AddEffect(ContinuousEffect eft) {
        }

        public void RemoveEffect(string eftType) {
        }

        /// <summary>
        /// A squad stays valid until it is defeated; TroopSquad.AttackMyTarget asserts this on its
        /// target before dealing damage.
        /// </summary>
        public bool IsValid {
            get {
                return !IsDefeated;
            }
        }

        public AI AI {
            get {
                return ai;
            }
        }

        public int Id {
            get {
                return id;
            }
        }

        public int FactionId {
            get {
                return factionId;
            }
        }

        public virtual SquadType ST {
            get { 
                throw new System.NotImplementedException();
            }
        }

        public SquadData BaseData {
            get {
                return baseData;
            }
        }

        public SpaceInfo Position {
            get {
                return position;
            }
        }

        public virtual List<BaseUnit> Units {
            get {
                throw new System.NotImplementedException();
            }
        }

        public virtual bool IsDefeated {
            get {
                throw new System.NotImplementedException();
            }
        }

        public virtual double Hp {
            get {
                throw new System.NotImplementedException();
            }
            set {
                throw new System.NotImplementedException();
            }
        }

        public virtual double Def {
            get {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Derived Init overrides call this first, because they read Position and BaseData right
        /// after it.
        /// </summary>
        public virtual void Init(SquadData data, Context ctx) {
            this.baseData = data;
            this.id = data.id;
            this.factionId = data.factionId;
            this.position = new SpaceInfo();
            
            this.position.x = data.x;
            this.position.y = data.y;
            // The attacker faction faces angle 0, which is toward +x. Every other faction faces π,
            // which is toward −x.
            this.position.angle = data.factionId == ctx.cfg.attackerFactionId ? 0 : (float)System.Math.PI;
        }

        public virtual void Destroy() {
        }

        public virtual void UpdateTick(Context ctx) {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Hp is read and written through the virtual property, so the subclass's own field
        /// changes. Example: Hp 10 and damage 12.3456 give −2.3456, which rounds to −2.346 and is
        /// then clamped to 0.
        /// </summary>
        public virtual void TakeDamage(double damage, Context ctx) {
            this.Hp -= damage;
            this.Hp = System.Math.Round(this.Hp, 3);
            this.Hp = System.Math.Max(0d, this.Hp);
        }
        #endregion
    }

}
