/*
 * Combat unit that combines a state machine with skills, AI, flocking movement, an optional
 * start-of-battle speed leash and an optional cheer schedule. Init copies UnitData into attr and
 * builds the skill executers, the flocker and the leash. InitAI must then create the AI before
 * DoUpdate runs. Each DoUpdate advances skill cooldowns, then either the cheer timer or the leash
 * and movement, then the AI tick. State changes and moves are reported as signals, and the lattice
 * is updated after each move and on death.
 */
using System;


namespace V2
{
	public class TroopUnit : BaseUnit, AIHost
	{
		TroopUnitAI ai;
		public TroopUnitFlocker flock;
		public UnitAttr attr;
		DogLeashSimple leash;
		
		SkillAgent skillAgent = new SkillAgent();
		
		//ranged attacker is a column, which is not dense, so they are always unanimous.
		public bool forceUnanimous;
		
		public TroopUnit(){}

		/// <summary>
		/// Units whose attack radius is at most this value count as melee; for example, 150 is
		/// melee and 250 is ranged.
		/// </summary>
		const float meleeRadiusThreshold = 200f;
		
		public AI AI
		{
			get {return ai;}
		}
		
		/// <summary>
		/// Reports a facing for display: toward the target unit, or toward the current destination
		/// when the target is a wall. In any other case it returns false with angle 0.
		/// </summary>
		public bool FixedAngleOfRepresentation(out float angle)
		{
			if(ai.MyTarget != null)
			{
				if(ai.MyTarget is TroopUnit)
				{
					angle = SpaceInfo.AngleFromOffset(ai.MyTarget.position.x-position.x, ai.MyTarget.position.y-position.y);
					return true;
				}
				else if(ai.MyTarget is WallUnit)
				{
					if(ai.Destination != null)
					{
						angle = SpaceInfo.AngleFromOffset(ai.Destination.x-position.x, ai.Destination.y-position.y);
						return true;
					}
				}
			}
			
			angle = 0f;
			return false;
		}
		
		
		public SkillAgent SkillAgent
		{
			get {return skillAgent;}
		}
		
		public TroopSquad TroopSquadRef
		{
			get { return SquadRef as TroopSquad;}
		}

		public static bool IsMelee(TroopUnit u)
		{
			return u.attr.atk_radius <= meleeRadiusThreshold;
		}
		
		public override void Init(BaseSquad sq, UnitData data, SpaceInfo pos, Context ctx)
		{
			base.Init(sq, data, pos, ctx);
			
			attr = new UnitAttr();
			attr.atk 	= data.atk;
			attr.def 	= data.def;
			attr.hp 	= data.hp;
			attr.max_speed = data.max_move_speed;
			attr.move_speed = data.move_speed;
			attr.atk_radius 	= data.atk_radius;
			attr.atk_speed 		= data.atk_speed;
			
			bool isMelee =  attr.atk_radius <= meleeRadiusThreshold;
			
			// Ranged units under this trigger skip the per-skill random factor of 0.8 to 1.2 below
			// and use 1, so they act in step.
			if(!isMelee && BattleUtil.trigger_archerUnanimous)
			{
				forceUnanimous = true;
			}
			

			foreach(SkillData sd in data.skillDataList)
			{
				Skill s = new Skill(sd, this, forceUnanimous?1f:UnityEngine.Random.Range(0.8f, 1.2f));
				
				SkillExecuter se = new SkillExecuter(s);
				// Skill lifecycle callbacks drive the unit state: casting and performing set their
				// own states, while finish or interrupt release the unit back to Idle.
				se.onStartCasting 		= StartCastingHandler;
				se.onFinishCasting 		= FinishCastingHandler;
				se.onStartPerforming 	= StartPerformingHandler;
				se.onFinishPerforming 	= FinishPerformingHandler;
				se.onInterrupt			= InterruptHandler;
				
				skillAgent.AddExecuter(se);
			}
			FlockConfig cfg = new FlockConfig();
			cfg.maxSpeed = attr.max_speed;
			cfg.maxForce = attr.max_speed;
			cfg.sepDesire = data.seperateDesire;
			

			cfg.seperatorTrendFactor = ctx.cfg.flockSeperateFactor;
			cfg.cohesionTrendFactor = ctx.cfg.flockCohesionFactor;
			flock = new TroopUnitFlocker(this, cfg, ctx);
			
			// Reads idxInMinion, so the index must be assigned before Init. Units behind the first
			// row start slower: with 4 rows, row 1 starts at 0.75 of its speed and row 3 at 0.25.
			// The first row gets no leash.
			if(ctx.squadLayout.WhichRow(idxInMinion) > 0)
			{
				leash = new DogLeashSimple(this, ctx.cfg.dogLeashDuration, 1f-(float)ctx.squadLayout.WhichRow(idxInMinion)/(float)ctx.squadLayout.Rows);
			}
		}
		public override void Destroy()
		{
			ai.Destroy();
			ai = null;
			
			ClearSignalHandler();
			base.Destroy();
		}
	
		public void InitAI(TroopSquad sq, Context ctx)
		{
			ai = new TroopUnitAI(this);
			ai.Init(ctx);
		}
		
		public enum State
		{
			Idle		= 0,
			Dead		= 1,
			Moving		= 2,
			Rushing		= 3,
			Casting		= 4,
			Performing	= 5,
			Cheering	= 6,
		}
	
		public enum Abnormal
		{
			None		= 0,
			Confuse		= 1,
			Charm		= 2,
			Stuned		= 3,
			Paralyzed	= 4,
			Confined	= 5,
		}
		
		State state;
		Abnormal abnormal;
		
		public State _State
		{
			get {return state;}
		}
		
		public void SetState(State dst)
		{
			// Once Dead is set, IsDead is true and every later call returns here, so death is
			// final. Setting the current state again raises no signal.
			if(IsDead)return;
			if(state == dst)return;
			
			state = dst;
			
			// Entering Rushing sets both speeds to the base max times chargeSpeedFactor. Any other
			// state restores the base max, which overwrites the move_speed copied from data in
			// Init.
			if(dst == State.Rushing){
				attr.max_speed = BaseData.max_move_speed * ctxRef.cfg.chargeSpeedFactor;
				attr.move_speed = attr.max_speed;
			}
			else{
				attr.max_speed = BaseData.max_move_speed;
				attr.move_speed = attr.max_speed;
			}
			
			CallSignalHandler("StateChange");
		}
		
		void StartCastingHandler()
		{
			SetState(State.Casting);
		}
		void FinishCastingHandler()
		{
			ReleaseFromJob();
		}
		void StartPerformingHandler()
		{
			SetState(State.Performing);
		}
		void FinishPerformingHandler()
		{
			ReleaseFromJob();
		}
		void InterruptHandler()
		{
			ReleaseFromJob();
		}
		
		/// <summary>
		/// While a cheer scheduler exists it owns the Idle and Cheering states, so finishing a
		/// skill leaves the state as it is.
		/// </summary>
		void ReleaseFromJob()
		{
			if(cheerScheduler == null)
			{
				SetState(State.Idle);
			}
		}


		void SetAbnormal(Abnormal dst)
		{
			if(IsDead)return;
			
			abnormal = dst;
		}
		
		public Abnormal _Abnormal
		{
			get { return abnormal;}
		}
		
		public int idxInMinion;
		
		public CheerScheduler cheerScheduler;

		public override bool IsDead 
		{
			get { return state == State.Dead;}
		}
		
		public override void DoUpdate (Context ctx)
		{
			if(state == State.Dead)return;
			
			if(state == State.Dead) return;
			
			// Cooldown advances by tick divided by atk_speed; for example, tick 0.1 with atk_speed
			// 2 advances 0.05. executers[0] requires at least one skill in the unit's data.
			skillAgent.executers[0].UpdateCooldownTime(ctx.tickInterval / attr.atk_speed);
			UpdateSelf(ctx);
			
			ai.UpdateTick(this, ctx);
		}

		
		void UpdateSelf (Context ctx)
		{	
			skillAgent.Update (ctx.tickInterval/attr.atk_speed);
			
			//当尚在欢呼时，不在乎dog leash的约束
			if(cheerScheduler != null)
			{
				// Cheering units skip the leash countdown and movement for this tick.
				cheerScheduler.Update(ctx.tickInterval);
				return;
			}
			
			if(leash != null)
			{
				leash.Update(ctx.tickInterval);
				// The leash is dropped when its time runs out, and movement is unthrottled after
				// that.
				if(leash.IsExpired)
				{
					leash = null;
				}
			}
			
			if(state == State.Moving || state == State.Rushing)
			{
				// The step length is move_speed times tick, and the move methods receive it as
				// delta.
				Move (attr.move_speed*ctx.tickInterval, ctx);
				CallSignalHandler("Move");
			}
		}

		public void MoveTo(SpaceInfo dst)
		{
			
			ai.Destination = dst;
			
			SetState(State.Moving);
		}
		public void RushTo(SpaceInfo dst)
		{
			ai.Destination = dst;
			
			SetState(State.Rushing);
			
		}

		public void RotateTo(SpaceInfo dst)
		{
			float oldAngle = position.angle;
			
			position.PointTo(dst);
			
			float newAngle = position.angle;
			
			// A signal is raised only when the angle changes by more than 0.0001 radians.
			if(Math.Abs(oldAngle - newAngle) > 0.0001f)
				CallSignalHandler("Rotate");
		}
		
		public void RotateToAngle(float angle)
		{
			float oldAngle  = position.angle;
			position.angle = angle;
			
			if(Math.Abs(oldAngle - angle) > 0.0001f)
				CallSignalHandler("Rotate");
		}
		
		public void StartCheer(float minCooldown, float maxCooldown, float initial, float standardRuntime)
		{
			// Only one scheduler may exist at a time, so EndCheer must be called before another
			// cheer starts.
			Utils.Assert(null == cheerScheduler);
			
			cheerScheduler = new CheerScheduler(this);
			
			cheerScheduler.Init(minCooldown, maxCooldown, initial, standardRuntime);
		}
		
		public void EndCheer()
		{
			Utils.AssertNotNull(cheerScheduler);
			
			cheerScheduler.Destroy();
			cheerScheduler = null;
		}
		
		public void StartRetreat()
		{
			CallSignalHandler("Timeout", this);
		}
		
		public void StandStill()
		{
			ai.Destination = null;
			SetState (TroopUnit.State.Idle);
		}

		void MoveWithoutFlock(float delta, Context ctx)
		{
			SpaceInfo dst = ai.Destination;
			Utils.AssertNotNull(dst);
			
			float dist = SpaceInfo.Distance (position, dst);
			
			float dx = dst.x-position.x;
			float dy = dst.y-position.y;
			
			float realDist = Math.Min(dist, delta);
			// Steps are capped at the remaining distance, so the unit stops on the destination.
			// The early return on a near-zero step also prevents dividing by a zero dist below.
			if(realDist < 0.0001f)return;
			
			float moveX = dx / dist * realDist;
			float moveY = dy / dist * realDist;
			
			// A step that would leave the battlefield, using a margin of half the separation
			// distance, is dropped entirely for this tick.
			if(ctx.cfg.IsOutOfBattleField(position.x+moveX, position.y+moveY, flock.Cfg.sepDesire/2f))
			{
				return;
			}
			
			
			float oldX = position.x;
			float oldY = position.y;
			
			position.Update(moveX, moveY);

			// The old coordinates are passed so the lattice can move the unit's entry from where
			// it was.
			ctx.Lattice.UpdateTroopUnit(oldX,oldY,this);
		}
		
		
		public float SpeedPercent {
			get {
				return speedPercent;
			}
		}
		/// <summary>
		/// Ratio of the last step length to the nominal step delta. It is not updated when a step
		/// is rejected at the battlefield edge.
		/// </summary>
		float speedPercent = 1f;
		
		void MoveWithFlock(float delta, Context ctx)
		{
			SpaceInfo dst = ai.Destination;
			Utils.AssertNotNull(dst);
			
			float dist = SpaceInfo.Distance (position, dst);
			
			float dx = dst.x-position.x;
			float dy = dst.y-position.y;
			
			float realDist = Math.Min(dist, delta);
			
			SpaceInfo.Offset force = flock.Calculate (ctx.tickInterval);
			
			SpaceInfo.Offset moveOffset;
			if(realDist <= 0.0001f)
			{
				moveOffset = SpaceInfo.Offset.ZERO;
			}
			else{
				moveOffset = new SpaceInfo.Offset(dx/dist*realDist, dy/dist*realDist);
			}
			
			float ffFactor = 0;
			float aiFactor = 0;
			if(ai.TroopUnitRef.TroopSquadRef.IsFighting)
			{
				ffFactor = ctx.cfg.flockAffectFactorOnFight;
				aiFactor = ctx.cfg.aiAffectFactorOnFight;
			}
			else
			{
				ffFactor = ctx.cfg.flockAffectFactorOnMove;
				aiFactor = ctx.cfg.aiAffectFactorOnMove;
			}
			
			force.Mul(ffFactor);
			moveOffset.Mul(aiFactor);
			SpaceInfo.Offset finalMove = moveOffset.Add(force);

			finalMove.Limit(attr.max_speed*ctx.tickInterval);
			
			if(ctx.cfg.IsOutOfBattleField(position.x+finalMove.x, position.y+finalMove.y, flock.Cfg.sepDesire/2f))
			{
				return;
			}
			
			if(leash != null)
			{
				float output = leash.GetSpeedOutput(finalMove.x, finalMove.y);
				finalMove.Mul(output * ctx.tickInterval / delta);
			}
			
			speedPercent = finalMove.Magnitude()/delta;
			
			if(finalMove.Magnitude() < 0.0001f)return;
			
			
			float oldX = position.x;
			float oldY = position.y;
			
			position.Update(finalMove.x, finalMove.y);
			
			ctx.Lattice.UpdateTroopUnit(oldX,oldY,this);
		}
		
		void MoveWithFlock_Optimized(float delta, Context ctx)
		{
			SpaceInfo dst = ai.Destination;
			
			float dist = SpaceInfo.Distance (position, dst);
			
			float dx = dst.x-position.x;
			float dy = dst.y-position.y;
			
			// When the destination is farther than one step, the offset is shortened to length
			// delta; for example, dist 100 and delta 5 scale it by 0.05. A closer destination is
			// reached in this step.
			if(delta < dist)
			{
				float f = delta/dist;
				dx *= f;
				dy *= f;
			}
			SpaceInfo.Offset force = flock.Calculate (ctx.tickInterval);
			
			float forceX = force.x;
			float forceY = force.y;
			
			float ffFactor = 0f;
			float aiFactor = 0f;
			
			if(TroopSquadRef.IsFighting)
			{
				ffFactor = ctx.cfg.flockAffectFactorOnFight;
				aiFactor = ctx.cfg.aiAffectFactorOnFight;
			}
			else
			{
				ffFactor = ctx.cfg.flockAffectFactorOnMove;
				aiFactor = ctx.cfg.aiAffectFactorOnMove;
			}
			
			forceX *= ffFactor;
			forceY *= ffFactor;
			
			dx *= aiFactor;
			dy *= aiFactor;
			
			float finalMoveX = forceX+dx;
			float finalMoveY = forceY+dy;
			float absMoveX = finalMoveX < 0f? -finalMoveX : finalMoveX;
			float absMoveY = finalMoveY < 0f? -finalMoveY : finalMoveY;
			
			float fastMagnitude = SpaceInfo.FastDistance(absMoveX, absMoveY);
			
			//limit
			if(fastMagnitude > attr.max_speed*ctx.tickInterval)
			{
				float f2 = attr.max_speed*ctx.tickInterval/fastMagnitude;
				finalMoveX *= f2;
				finalMoveY *= f2;
				fastMagnitude *= f2;
			}
			
			if(ctx.cfg.IsOutOfBattleField(position.x+finalMoveX, position.y+finalMoveY, flock.Cfg.sepDesire/2f))
			{
				return;
			}
			
			if(leash != null)
			{
				// delta is move_speed times tick, so tick/delta turns the leash speed into a
				// fraction of move_speed. For example, a leash output of 0.625 times move_speed
				// scales the step by 0.625.
				float output = leash.GetSpeedOutput(finalMoveX, finalMoveY) * ctx.tickInterval / delta;
				finalMoveX *= output;
				finalMoveY *= output;
				fastMagnitude *= output;
			}
			
			speedPercent = fastMagnitude/delta;
			
			if(fastMagnitude < 0.0001f)return;
			
			float oldX = position.x;
			float oldY = position.y;
			
			position.Update(finalMoveX, finalMoveY);
			
			ctx.Lattice.UpdateTroopUnit(oldX,oldY,this);
			
		}
		
		
		void Move(float delta, Context ctx)
		{
			if(BattleUtil.trigger_UseFlocking)
			{
				MoveWithFlock_Optimized(delta, ctx);
			}
			else
			{
				MoveWithoutFlock(delta, ctx);
			}
		}

		public void Die(Context ctx)
		{
			// Releases attacker counts: this unit's own counter is zeroed, and the target it was
			// attacking loses one attacker.
			ResetAttackerCount();
			if(ai.MyTarget!=null && ai.MyTarget.IsValid)
			{
				ai.MyTarget.DecAttackerCount();
			}
			
			leash = null;
			effects.Clear();
			
			// State becomes Dead before the Die signal, so handlers see IsDead as true. The
			// handler is cleared afterwards, so no further signals are sent.
			SetState(State.Dead);

			//告诉所有与其有关的对象，目标死亡了～
			CallSignalHandler("Die");
			
			ClearSignalHandler();
			
			ctx.Lattice.UnRegisterTroopUnit(this);
			
			TroopSquadRef.UnitDeadFlag = true;
			
			ctx.CorpseCleanFlag = true;
		}
		
	}
	
	
	
	
}
