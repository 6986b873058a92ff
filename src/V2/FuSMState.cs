/*
 * Base state for a machine whose states can be active together: alongside Enter, Exit and Update
 * it keeps an activation level, which CalculateActivation sets, GetActivation reads and
 * CheckBounds clamps.
 */
using UnityEngine;
using System;
using V2;


namespace V2 {
/** Fuzzy状态机状态类
* 模糊状态机（也成为功能状态机）的每个状态都是等概率地发生（平均分配概率）
* 适合于更新某些逻辑，而不是分化逻辑路径
* 伪多态定义：代表状态机的一个状态，把这些类组合起来形成一个可重叠的FSM生命周期
*/
public class FuSMState {
	private int code;
	private object param;
	private FuSMMachine machine;

	public FuSMState(int code, object param, FuSMMachine machine) {
		this.code = code;
		this.param = param;
		this.machine = machine;
	}

	// property
	public int Code { get { return code; } }
	public object Param { get { return param; } }
	public FuSMMachine Machine { get { return machine; } }

	/************
	* 基本逻辑 *
	************/
	public virtual void Enter(Context ctx) {}
	public virtual void Exit(Context ctx) {}
	public virtual void Update(float dt, Context ctx) {}

// Fu
	public virtual void Init(Context ctx) {}

	protected float activationLevel;	// 激励成都
	/// <summary>
	/// The base always sets and returns 0; subclasses override this to compute their own level.
	/// </summary>
	public virtual float CalculateActivation(Context ctx) { activationLevel = 0; return activationLevel; }

	public float GetActivation() { return activationLevel; }

	/// <summary>
	/// Max then Min clamp the level; for example, 1.3 with bounds 0 and 1 becomes 1. If lowerBound
	/// exceeds upperBound, the result is upperBound.
	/// </summary>
	public virtual void CheckBounds(float lowerBound, float upperBound) {
		activationLevel = Math.Max(activationLevel, lowerBound);
		activationLevel = Math.Min(activationLevel, upperBound);
	}
}
}
