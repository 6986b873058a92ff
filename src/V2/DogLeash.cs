/*
 * Throttles a unit's speed by how close its nearest squadmate ahead of it is. The value is
 * recomputed only every CHECK_BETWEEN_TICKS calls, and the cached result is returned in between.
 * Owners call Update each tick to run down the lifetime and must stop asking for speed once
 * IsExpired is true.
 */
using UnityEngine;
using System;

namespace V2
{
	/// 场景初始时士兵随机分布在duration内需要到达的位置，为了防止很多士兵在最短时间到达预定位置，因而挤做一团。
	/// 根据士兵和目标（友方士兵）的距离限制士兵的速度，
	/// 原理是友方士兵越远，应该减小的速度越大
	/// 
	/// 实际实现技巧性强，类似一根橡皮筋。士兵位置与其友方低阵位置之间有一定的距离限制，一旦超过限制，则减速
	/// 实际实现为 距离限制小于正常移动速度时，将移动速度减小为测量距离，减小后的速度可以满足dx,dy不增大，
	/// dx,dy大于某个夹角范围的逐步停止，
	/// dx,dy小于某个较小夹角范围的由于距离小于橡皮筋，则仅用减小的测量距离当做速度即可
	public class DogLeash
	{
		public const int CHECK_BETWEEN_TICKS = 10;
		
		int ticksTillNextCheck;
		float output;
		
		TroopUnit unitRef;
		float timeleft;
		float distanceThreshold;
		float factor = 1f;
		
		public DogLeash (TroopUnit tu, float duration, float distanceThreshold)
		{
			Utils.AssertNotNull(tu);
			unitRef = tu;
			this.timeleft = duration;
			this.distanceThreshold = distanceThreshold;
			factor = UnityEngine.Random.Range(0.9f, 1.1f);
			// A random starting offset spreads the recalculations of different units over
			// different ticks.
			ticksTillNextCheck = UnityEngine.Random.Range(0, CHECK_BETWEEN_TICKS);
		}
		
		static float MAX_DIVERAGE_ANGLE = (float)Math.Cos(Math.PI / 4);
		float UnitSpeed {
			get { return unitRef.attr.move_speed;}
		}
		public bool IsExpired
		{
			get { return timeleft <= 0;}
		}
		public void Update(float dt)
		{
			timeleft -= dt;
		}
		
		//动态调整与目标的约束距离，给了一个向中心汇聚的效果
		public void DecreaseDistanceThreshold(float f)
		{
			distanceThreshold *= f;
		}
		
		public float GetSpeedOutput(float dx, float dy)
		{
			Utils.Assert(!IsExpired);
			ticksTillNextCheck --;
			if(ticksTillNextCheck <= 0)
			{
				DoCalculateOutput(dx,dy);
				ticksTillNextCheck = CHECK_BETWEEN_TICKS;
			}
			return output;
		}
		void DoCalculateOutput(float dx, float dy)
		{
			output = 0f;
			
			SpaceInfo.Offset dOffset = new SpaceInfo.Offset(dx, dy);
			dOffset.Normalize();
			float distanceMin = float.MaxValue;
			
			foreach(var u in unitRef.TroopSquadRef.minions)
			{
				if(u.Id == unitRef.Id) continue;

				SpaceInfo.Offset offset = new SpaceInfo.Offset(u.position.x-unitRef.position.x, u.position.y-unitRef.position.y);
				
				if(Math.Abs(offset.x) > distanceThreshold ||
					Math.Abs(offset.y) > distanceThreshold) continue;
				
				// dOffset is unit length, so cosD is the offset's projection on the move
				// direction. Dividing by distance gives the cosine of the angle, so only
				// squadmates within 45 degrees ahead are counted.
				float cosD = dOffset.x*offset.x + dOffset.y*offset.y;
				if(cosD <= 0) continue;
				float distance = offset.Magnitude();
				float cosA = cosD / distance;
				if(cosA < MAX_DIVERAGE_ANGLE) continue; // within 45
				
				if(distance > distanceThreshold) continue;
				
				if(distance < distanceMin) distanceMin = distance;
			}
			
			float moveSpeed = unitRef.attr.move_speed * factor;
			
			// Scales speed by (nearest/threshold) squared; for example, threshold 10 and nearest 5
			// give 0.25 of the speed. When no squadmate qualifies, distanceMin stays at
			// float.MaxValue and the full randomized speed is used.
			if(distanceMin <= distanceThreshold)
			{
				float f1 = distanceMin*distanceMin;
				float f2 = distanceThreshold*distanceThreshold;
				moveSpeed *= f1/f2;
			}
			
			output = moveSpeed;
		}
	}
}
