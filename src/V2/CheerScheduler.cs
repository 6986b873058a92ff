/*
 * Drives one unit's cheer cycle by alternating two timers. A cooldown counts down while the unit
 * is Idle, then a cheering run lasts standardRuntime. After the run the unit returns to Idle and a
 * new cooldown is drawn between minCooldown and maxCooldown. The owning TroopUnit creates the
 * scheduler, calls Update every tick, and calls Destroy to leave the unit Idle.
 */
namespace V2{
	///士兵不由ai来manage欢呼状态，是出于以下因素的考虑：
	/// 1. 欢呼与否和目标关联性不大
	/// 2. 欢呼不涉及unit的运动，所以和move逻辑不相关
	/// 3. 欢呼状态虽然和对敌战斗没有直接关联，但和战役走向有关联，例如：战局不利时，则禁止欢呼，战局有利时，可以允许欢呼。
	/// 4. 欢呼状态和方阵的某种状态有关，欢呼是由方阵控制的。
	/// 5. 虽然不由ai来管，但是依然采用了cooldown机制，防止单位整体上同步欢呼
	public class CheerScheduler
	{
		TroopUnit unitRef;
		float minCooldown;
		float maxCooldown;
		float cooldownLeft; // 每次欢呼后会产生初始冷却，以防出现频繁欢呼
		float standardRuntime;
		float runtimeLeft;
		
		public CheerScheduler(TroopUnit tu)
		{
			Utils.AssertNotNull(tu);
			Utils.Assert(!tu.IsDead);
			unitRef = tu;
		}
		
		
		public void Init(float minCooldown, float maxCooldown, float initial, float standardRuntime)
		{
			this.minCooldown = minCooldown;
			this.maxCooldown = maxCooldown;
			this.standardRuntime = standardRuntime;
			
			unitRef.SetState(TroopUnit.State.Idle);
			
			// runtimeLeft is still 0 here, so Update starts in the cooldown branch and the first
			// cheer comes after initial seconds.
			cooldownLeft = initial;
		}
		
		public void Destroy()
		{
			unitRef.SetState(TroopUnit.State.Idle);
		}
		
		public void Update(float dt)
		{
			if(runtimeLeft > 0f){
				runtimeLeft -= dt;
				if(runtimeLeft <= 0f){
					Yeah();
				}
			}
			else{
				cooldownLeft -= dt;
				if(cooldownLeft <= 0f)
				{
					ComeOn();
				}
			}
		}
		
		void ComeOn()
		{
			cooldownLeft = 0f;
			unitRef.SetState(TroopUnit.State.Cheering);
			runtimeLeft = standardRuntime;
		}
		void Yeah()
		{
			runtimeLeft = 0f;
			unitRef.SetState(TroopUnit.State.Idle);
			cooldownLeft = UnityEngine.Random.Range(minCooldown, maxCooldown);
		}
	}
}
