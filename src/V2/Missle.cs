/*
 * Simulates one projectile flying along a parabola from a start point to an aim point, then
 * applying its effects to the target on arrival. Callers construct it from base data, call Init,
 * then Loose to start flight, then Update every tick. Hooks report the launch, each moving step
 * and the hit. If the target becomes invalid in mid-flight, the missile still flies to a frozen
 * aim point and lands without effect. After the hit it clears its hooks and references and marks
 * itself destroyed.
 */
using System;

namespace V2
{
	public class Missle
	{
		public delegate void ActionHook(Missle self);

		/// <summary>
		/// Optional callbacks; all are cleared on destroy, so none fires after the hit.
		/// </summary>
		public Missle.ActionHook onLooseHook;
		public Missle.ActionHook onHitHook;
		public Missle.ActionHook onUpdateHook;

		private MissleBaseData baseData;
		private IEffectTarget target;
		private SpaceInfo initialPosition;
		private SpaceInfo curPosition = new SpaceInfo(0, 0);
		private float curPositionZ;
		private SpaceInfo lastPosition = new SpaceInfo(0, 0);	// used for CALCULATE missle direction
		private float lastPositionZ;
		private SpaceInfo aimPosition;
		private float aimPositionZ;
		private float speed;
		private bool isFlying;
		private bool isAbandoned;

		public Missle(MissleBaseData baseData) {
			this.baseData = baseData;
			this.speed = baseData.initialSpeed;
		}

		/// <summary>
		/// The aim SpaceInfo is kept by reference, so if the caller moves it the aim moves too,
		/// until Abandon clones it. The start is cloned. The previous position is set up to 0.5
		/// behind the start, away from the aim, and 0.5 lower, so the direction is defined before
		/// the first step.
		/// </summary>
		public void Init(IEffectTarget target, SpaceInfo dstPosition, SpaceInfo initialPos, float dstZ) {
			this.target = target;
			this.initialPosition = initialPos.Clone();
			this.curPosition = initialPos.Clone();
			this.curPositionZ = InitialZ;
			this.aimPosition = dstPosition;
			this.aimPositionZ = dstZ;

			SpaceInfo.Offset offset = new SpaceInfo.Offset(this.curPosition.x - this.aimPosition.x, this.curPosition.y - this.aimPosition.y);
			offset.Limit(0.5f);
			this.lastPositionZ = this.curPositionZ - 0.5f;
			this.lastPosition.x = this.curPosition.x + offset.x;
			this.lastPosition.y = this.curPosition.y + offset.y;
		}

		public MissleBaseData BaseData { get { return baseData; } }
		public IEffectTarget Target { get { return target; } }
		private float InitialZ
		{
			get { return baseData.initialZ; }
		}
		public float CurPositionZ { get { return curPositionZ; } }
		public SpaceInfo CurPosition { get { return curPosition; } }
		public float LastPositionZ { get { return lastPositionZ; } }
		public SpaceInfo LastPosition { get { return lastPosition; } }
		public SpaceInfo AimPosition { get { return aimPosition; } }

		public bool IsFlying { get { return this.isFlying; } }

		public void Loose() {
			this.isFlying = true;
			if (this.onLooseHook != null) {
				onLooseHook(this);
			}
		}
			
		/// <summary>
		/// Does nothing before Loose or after destroy. A missing or invalid target is abandoned
		/// once, and the flight continues.
		/// </summary>
		public void Update(float dt) {
			if (this.isFlying) {
				Utils.AssertNotNull(this.aimPosition);
				if (!this.isAbandoned) {
					bool isTargetInvalid = this.Target == null || !this.Target.IsValid;
					if (isTargetInvalid) { // abandon when target is not valid
						Abandon();
					}
				}

				DoUpdate(dt);
				if (CheckIfHit()) {
					Hit();
				} else if (this.onUpdateHook != null) {
					onUpdateHook(this);
				}
			}
		}

		private bool CheckIfHit() {
			// DoUpdate caps each step at the remaining offset, so the last step lands on the aim
			// and this threshold is met.
			return SpaceInfo.FastDistance(this.curPosition, this.aimPosition) < 0.0001f;
		}

		// 考察起始、结束、当前点的外侧景物在移动过程中的状态变化，会感觉抛物线的高度较起点大，远较终点为小。
		// 按牛顿中心差商对抛物线形状进行拟合；按完美抛物线对高度进行拟合
		private void DoUpdate(float dt) {
			SpaceInfo.Offset objectOffset = new SpaceInfo.Offset(this.aimPosition.x - this.initialPosition.x, this.aimPosition.y - this.initialPosition.y);
			float zDesire = GetZDesire(); // according curPosition, assume to reach aimPositionz

			// Each step covers at most speed·dt. The height change is clamped to that, the pitch
			// to ±45°, and the ground step to speed·dt·cos(pitch). With speed 400 and dt 0.05, a
			// 10-unit climb gives 30° and a ground step of at most about 17.3.
			float zOffset = zDesire - this.curPositionZ;
			float tmp = this.speed * dt;
			zOffset = BattleUtil.Clamp(zOffset, -tmp, tmp);
			float angle = (float)Math.Asin(zOffset / tmp);
			angle = BattleUtil.Clamp(angle, (-(float)Math.PI/4), ((float)Math.PI/4));
			SpaceInfo.Offset positionOffset = new SpaceInfo.Offset(this.aimPosition.x - this.curPosition.x, this.aimPosition.y - this.curPosition.y);
			positionOffset.Limit (tmp*(float)Math.Cos(angle));

			this.lastPosition.x = this.curPosition.x;
			this.lastPosition.y = this.curPosition.y;
			this.lastPositionZ = this.curPositionZ;
			this.curPositionZ = this.curPositionZ + zOffset;
			this.curPosition.Update (positionOffset.x, positionOffset.y);
		}

		private float GetZDesire() {
			SpaceInfo.Offset aimDirection = new SpaceInfo.Offset(this.aimPosition.x - this.initialPosition.x, this.aimPosition.y - this.initialPosition.y);
			float distance = aimDirection.Magnitude();
			return Parabola (InitialZ, this.aimPositionZ, distance, this.baseData.heightFactor, this.FlyProgress);
		}

		private float Parabola (float hSrc, float hDst, float distance, float factor, float progress) {
			float a = 0,
			b = 0,
			c = 0;
			// NO slope restriction
			// suppose hSrc==hDst
			c = hSrc;
			// suppose y_vertex = h + distance * factor
			factor = Math.Max(factor, Math.Max(hSrc, hDst) / distance * 1.3f + 0.0001f);
			// Builds y = a·p² + b·p + c through hSrc at p = 0 and hDst at p = distance, with its
			// vertex at height distance·factor. factor is first raised so that the vertex exceeds
			// 1.3 times the higher end. root is 1/(4(hSrc − vertex)), and b solves a·d² + b·d + c
			// = hDst with a = b²·root.
			float root = 1 / (4 * (hSrc - distance * factor));
			// suppose bzero_1 == 0, then bzero_2, the root will be combined
			b = (-distance - (float)Math.Sqrt(distance * distance - 4 * root * distance * distance * (hSrc - hDst))) / (2 * root * distance * distance);
			a = b * b * root;

			// Example: both ends at 30, distance 300 and factor 0.5 give a vertex of 150, root
			// −1/480, b 1.6 and a ≈ −0.00533, so the height is 150 at progress 0.5.
			float p = distance * progress;
			return a * p * p + b * p + c;
		}

		private float FlyProgress {
			get {
				float srcDis = SpaceInfo.FastDistance(this.initialPosition, this.curPosition),
				dstDis = SpaceInfo.FastDistance(this.curPosition, this.aimPosition);
				// The share of the path already covered: 0 at the start, 1 at the aim; 100 flown
				// with 300 left gives 0.25.
				return srcDis / (srcDis + dstDis);
			}
		}

		/// <summary>
		/// An abandoned missile applies no effects but still fires onHitHook and destroys itself.
		/// Otherwise a fresh effect from each effect record enters the target.
		/// </summary>
		private void Hit() { // then execute effect and will destroy
			if (!this.isAbandoned) {
				Utils.AssertNotNull(this.Target);
				Utils.Assert(this.Target.IsValid, string.Empty);
				foreach(var eftData in this.BaseData.eftDataList) {
					Effect erm = Effect.Create(eftData);
					erm.Enter(this.Target);
				}
			}
			if (this.onHitHook != null) {
				onHitHook(this);
			}
			this.DestroySelf();
		}

		private void Abandon() {
			Utils.Assert(!this.isAbandoned, string.Empty);
			target = null;
			aimPosition = aimPosition.Clone();
			isAbandoned = true;
		}

		private bool isDestroyed;
		public bool IsDestroyed { get { return this.isDestroyed; } }
		private void DestroySelf() {
			this.isFlying = false;
			this.onLooseHook = null;
			this.onUpdateHook = null;
			this.onHitHook = null;
			this.target = null;
			this.aimPosition = null;
			this.curPosition = null;
			this.isDestroyed = true;
		}
		
	}
}
