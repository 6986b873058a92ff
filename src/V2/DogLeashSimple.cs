/*
 * Ramps a unit's speed linearly over duration, from initialSpeed times its move speed up to the
 * full move speed, with a per-unit random factor of 0.9 to 1.1.
 */
using UnityEngine;
using System;

namespace V2
{
	public class DogLeashSimple
	{		
		float output;
		TroopUnit unitRef;
		
		float duration;
		float timeleft;
		float leash;
		
		float factor = 1f;
		
		public DogLeashSimple (TroopUnit tu, float duration, float initialSpeed)
		{
			Utils.AssertNotNull(tu);
			unitRef = tu;
			this.duration = duration;
			this.timeleft = duration;
			
			leash = 1f - initialSpeed;
			factor = UnityEngine.Random.Range(0.9f, 1.1f);
		}
		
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
		
		
		public float GetSpeedOutput(float dx, float dy)
		{
			Utils.Assert(!IsExpired);
			// For example, initialSpeed 0.25 with half the time left gives 1 - 0.75*0.5 = 0.625 of
			// the speed.
			return factor*UnitSpeed*(1f - leash * timeleft / duration);
		}
	}
}
