/*
 * Computes the flocking force that TroopUnit adds to its AI steering. It combines a separation
 * push away from nearby units, found through the context's lattice, with a cohesion pull toward
 * the squad's target squad. Calculate sums both into acceleration, caps the result at maxForce and
 * scales it by the tick length. Separate and Align are further force terms that work from squad
 * lists and squad heading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace V2
{
	public class TroopUnitFlocker
	{
		TroopUnit unitRef;
		FlockConfig cfg;
		Context ctxRef;
		SpaceInfo.Offset acceleration = SpaceInfo.Offset.ZERO;
		
		public TroopUnitFlocker (TroopUnit unitRef, FlockConfig cfg, Context ctxRef)
		{
			this.unitRef = unitRef;
			this.cfg = cfg;
			this.ctxRef = ctxRef;
		}
		
		public FlockConfig Cfg{get {return cfg;}}
		
		public SpaceInfo.Offset Calculate(float dt)
		{
			Flock();
			float magnitude = SpaceInfo.FastDistance(acceleration.x, acceleration.y);
			// Caps the force length at maxForce; for example, maxForce 10 with magnitude 20 halves
			// both components.
			if (magnitude > cfg.maxForce)
			{
				float factor = cfg.maxForce / magnitude;
				acceleration.x *= factor;
				acceleration.y *= factor;
			}
			
			// Scaling by dt turns the force into a per-tick offset that the caller adds to the
			// move step.
			acceleration.x *= dt;
			acceleration.y *= dt;
			
			return acceleration;
		}
		
		
		void Flock()
		{
			bool fighting = true;
			
			if(cfg.willSeperate && fighting)
			{
				SpaceInfo.Offset separate = SeparateUsingLattice();
				acceleration.x += separate.x*cfg.seperatorTrendFactor;
				acceleration.y += separate.y*cfg.seperatorTrendFactor;

			}
			
			//cohesion只针对固定攻击id时有效，针对动态目标时无效
			if(cfg.willCohesion && fighting)
			{
				SpaceInfo.Offset cohesion = Cohesion();
				acceleration.x += cohesion.x*cfg.cohesionTrendFactor;
				acceleration.y += cohesion.y*cfg.cohesionTrendFactor;

			}
		}
		
		
		SpaceInfo.Offset SeparateUsingLattice()
		{
			SpaceInfo.Offset separate = SpaceInfo.Offset.ZERO;
			
			SpaceInfo self = unitRef.position;
			int num = 0;
			bool fightingFlag = unitRef.TroopSquadRef.IsFighting;
			bool ignoreFlockOfTargetSquad = BattleUtil.trigger_IgnoreFlockOfTargetSquad;

			TroopSquadAI tai = unitRef.TroopSquadRef.AI as TroopSquadAI;
			
			int targetSquadId = tai.targetSquad != null?tai.targetSquad.Id:-1;
			int mySquadId = unitRef.SquadRef.Id;
			for(NearByElementNode cs = ctxRef.Lattice.GetTroopUnitsNearBy(unitRef, cfg.sepDesire);
				cs!=null && cs.isValid;
				cs=cs.next){
				
				for(int i=0,cnt=cs.listLen; i<cnt; i++)
				{
					TroopUnit tu = cs.list[i];

					int tuSquadId = tu.squadRef.Id;
					
					if(tu.id == unitRef.id){
						continue;
					}
					
					// A squad that is not fighting is pushed only by its own units, while a
					// fighting squad is pushed by units of every squad.
					if(!fightingFlag)//被动的方阵affect主动方阵
					{
						if(mySquadId != tuSquadId)continue;
					}
					
					// Under this trigger, units of the targeted squad exert no push.
					if(ignoreFlockOfTargetSquad)
					{
						if(tuSquadId == targetSquadId)continue;
					}
					
					float dx = self.x - tu.position.x;
					float dy = self.y - tu.position.y;

					float fastAbsDx = dx > 0?dx:-dx;
					float fastAbsDy = dy > 0?dy:-dy;
					
					// The cheap per-axis test rejects far units before the distance is computed.
					if(fastAbsDx > cfg.sepDesire || fastAbsDy > cfg.sepDesire)continue;
					
					float distance = SpaceInfo.FastDistance(self, tu.position);
						
					if(distance > cfg.sepDesire || distance <= 0f)continue;
					
					// Two units at the same point have no direction to push along and are skipped; the push
					// is 1/distance, so it grows sharply at close range.
					float factor = 1f/distance;
					
					float forceFactor = 1f;
					// The push is at full strength up to half of sepDesire, then falls linearly to
					// zero at sepDesire; for example, sepDesire 20 and distance 15 give 1 - 5/10 =
					// 0.5.
					if(distance > cfg.sepDesire/2f){
						float f = cfg.sepDesire/2f;
						forceFactor = 1f-(distance-f)/f;
					}
					
					// Multiplying the offset by 1/distance makes it unit length, so each neighbour
					// adds a push of length maxForce*forceFactor pointing away from itself.
					float forceMod = cfg.maxForce*forceFactor*factor;
					dx *= forceMod; 
					dy *= forceMod;
					
					separate.x += dx; 
					separate.y += dy;
					
					num++;
				}
			}
			// The pushes are averaged over the neighbours counted, then capped at maxForce. With
			// no neighbours the result stays zero.
			if (num > 0) {
				
				float forceFactor = 1f/num;
				
				separate.x *= forceFactor; separate.y *= forceFactor;

				
				float magSep = SpaceInfo.FastDistance(Math.Abs(separate.x), Math.Abs(separate.y));

				if(magSep > cfg.maxForce)
				{
					forceFactor = cfg.maxForce/magSep;
					
					separate.x *= forceFactor;
					separate.y *= forceFactor;
				}
			}
			return separate;
		}
		
		/// <summary>
		/// Squad-based form of separation. It scans every squad in the context and skips squads
		/// whose position is farther than 6*sepDesire. Each nearby unit adds a normalized push of
		/// maxForce*forceFactor, and the pushes are averaged and capped as in the lattice version.
		/// </summary>
		SpaceInfo.Offset Separate()
		{
			SpaceInfo.Offset separate = SpaceInfo.Offset.ZERO;
			
			SpaceInfo self = unitRef.position;
			int num = 0;
			bool fightingFlag = unitRef.TroopSquadRef.IsFighting;
			
			foreach (var kvp in ctxRef.squadDict) {

				//My formation does not include it then skip this squad.
				if(!fightingFlag && unitRef.TroopSquadRef.Id != kvp.Value.Id)
				{
					continue;
				}
				
				if(BattleUtil.trigger_IgnoreFlockOfTargetSquad)
				{
					TroopSquadAI tai = unitRef.TroopSquadRef.AI as TroopSquadAI;
					if(tai.TargetSquad != null && tai.TargetSquad.Id == kvp.Value.Id)
					{
						continue;
					}
				}

				if(!SpaceInfo.DistanceLessThan(self, kvp.Value.Position, 6*cfg.sepDesire))continue;
				
				List<BaseUnit> units = kvp.Value.Units;
				for (int j=units.Count, i=0; i<j; ++i) {
					
					{
						BaseUnit other = units [i];
						
						if (other == unitRef) {
							continue;
						}
						
						float dx = self.x - other.position.x;
						float dy = self.y - other.position.y;

						dx = dx > 0?dx:-dx;
						dy = dy > 0?dy:-dy;
						
						if(dx > cfg.sepDesire || dy > cfg.sepDesire)continue;
						
						SpaceInfo.Offset diff = new SpaceInfo.Offset(self.x - other.position.x, self.y - other.position.y);
						float distance = SpaceInfo.FastDistance(self, other.position);
						
						float forceFactor = 1f;
						if(distance > cfg.sepDesire/2f){
							float f = cfg.sepDesire/2f;
							forceFactor = 1f-(distance-f)/f;
						}
						
						
						diff.Normalize();
						diff.Mul(cfg.maxForce*forceFactor);
						separate.Add(diff);
						num++;
					}
				}
			}
			if (num > 0) {
				separate.Mul(1f/num);

				separate.Limit(cfg.maxForce);
			}
			return separate;
		}
		
		/// <summary>
		/// Returns the squad's heading times its move speed, capped at maxForce.
		/// </summary>
		SpaceInfo.Offset Align()
		{
			TroopSquad sq = unitRef.TroopSquadRef;
			SpaceInfo.Offset sum = new SpaceInfo.Offset (
				(float)Math.Cos(sq.Position.angle)*sq.attr.move_speed,
				(float)Math.Sin(sq.Position.angle)*sq.attr.move_speed);
			sum.Limit (cfg.maxForce);
			return sum;
		}
		
		SpaceInfo.Offset Cohesion ()
		{
			TroopSquad self = unitRef.TroopSquadRef;
				BaseSquad target = (self.AI as TroopSquadAI).TargetSquad;
				if(target != null){
					SpaceInfo.Offset sum = new SpaceInfo.Offset(target.Position.x-unitRef.position.x, target.Position.y-unitRef.position.y);
				
					// r is five attack radii; for example, atk_radius 100 gives r 500 and a
					// no-pull square of half-side about 354 around the target squad's position.
					float r = unitRef.attr.atk_radius*5f;
					float r2 = r * 0.7071f;
					
					float magnitude = sum.Magnitude();
					
					float fastabsx = sum.x > 0?sum.x:-sum.x;
					float fastabsy = sum.y > 0?sum.y:-sum.y;

					if(fastabsx <= r2 && fastabsy <= r2)
					{
						return SpaceInfo.Offset.ZERO;
					}
					
					// Beyond r the pull is maxForce*(diff/atk_radius)^2/25. With atk_radius 100, a
					// unit 600 away gets maxForce/25 and one 1000 away gets maxForce. Outside the
					// square but within r, the pull is zero.
					float diff = magnitude - r;
					if(diff > 0)
					{
						float diffFactor = diff/unitRef.attr.atk_radius;
						
						sum.Normalize();
						//修改d这个公式能改善集散时的表现
						sum.Mul(cfg.maxForce*(diffFactor*diffFactor/25f));
						return sum;
					}
					
				}
			return SpaceInfo.Offset.ZERO;
		}
		
		void ApplyForce(SpaceInfo.Offset force)
		{
			acceleration.Add(force);
		}
	}
}
