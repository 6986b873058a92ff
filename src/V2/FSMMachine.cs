using System;
using System.Collections.Generic;

namespace V2 {
/** 有限状态机：同一时刻只有一个当前状态；状态按 FSMState.Code 登记与切换 */
public class FSMMachine {
	private Dictionary<int, FSMState> states = new Dictionary<int, FSMState>();
	private FSMState currentState;
	private FSMState defaultState;

	public FSMMachine() {}

	// null until the first switch or update
	public FSMState CurrentState { get { return currentState; } }

	// a second state with the same code replaces the first
	public void AddState(FSMState state) {
		states[state.Code] = state;
	}

	// the state the machine starts from when it is updated with no current state
	public void SetDefaultState(int code) {
		defaultState = Find(code);
	}

	// leaves the current state (if any) and enters the one with this code
	public void SwitchTo(int code, Context ctx) {
		FSMState next = Find(code);
		if (currentState != null) {
			currentState.Exit(ctx);
		}
		currentState = next;
		currentState.Enter(ctx);
	}

	/** 每帧：先问当前状态要不要切换（返回自己的 Code 为保持），切换后再 Update 当前状态 */
	public void UpdateMachine(float dt, Context ctx) {
		if (currentState == null) {
			currentState = defaultState;
		}
		if (currentState == null) {
			return;
		}

		int goal = currentState.CheckTransitions(dt, ctx);
		if (goal != currentState.Code) {
			SwitchTo(goal, ctx);
		}
		currentState.Update(dt, ctx);
	}

	private FSMState Find(int code) {
		FSMState state;
		if (!states.TryGetValue(code, out state)) {
			throw new ArgumentException("FSMMachine: no state with code " + code);
		}
		return state;
	}
}
}
