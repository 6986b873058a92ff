/*
 * Base state for the engine's finite state machine: holds a Code, a param and its owning machine.
 * Enter, Exit and Update do nothing by default, and CheckTransitions returns the Code of the state
 * to go to, its own Code meaning stay.
 */
using UnityEngine;


namespace V2 {
/** 有限状态机状态类（基本类型）；
* 代表状态机的一个状态，把这些类组合起来形成一个不重叠的FSM生命周期
*/
// 状态类
public class FSMState {
	private int code;
	private object param;
	private FSMMachine machine;

	// constructor

	public FSMState(int code, object param, FSMMachine machine) {
		this.code = code;
		this.param = param;
		this.machine = machine;
	}

	// property
	public int Code { get { return code; } }
	public object Param { get { return param; } }
	public FSMMachine Machine { get { return machine; } }

	// virtual method
	public virtual void Enter(Context ctx) {}
	public virtual void Exit(Context ctx) {}
	public virtual void Update(float dt, Context ctx) {}
	// return int: FSMState.Code
	public virtual int CheckTransitions(float dt, Context ctx) { return Code; }
}
}
