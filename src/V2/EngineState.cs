/*
 * Engine stage states. Approaching plays a cheer countdown and then enters Fighting. Fighting and
 * Sieging count battle ticks and choose a winner from the context flags. Cheering plays cheers for
 * the winner and retreats for the others, then enters Ended, whose Enter destroys the context. A
 * stage stays put by returning its own Code from CheckTransitions.
 */
using System;

using UnityEngine;

namespace V2 {
/**
* 当前Engine状态。
* 所有状态在Engine的构造函数中注册到状态机，默认状态为 Stage.Uninitialized
*
* @param param Engine的引用
* @param machine 包含当前状态类的机器
*/
public class EngineUninitializedStage : FSMState {
	// constructor
	public EngineUninitializedStage(object param, FSMMachine machine) : base ((int)Engine.Stage.Uninitialized, param, machine) {}

	// override
	public override void Update (float dt, Context ctx) {
		// Updating this stage throws, so the machine must leave it through Launch before any
		// update.
		throw new NotSupportedException();
	}
}

public class EngineApproachingStage : FSMState {
	protected Engine engineRef;

	// constructor
	public EngineApproachingStage(object param, FSMMachine machine) : base ((int)Engine.Stage.Approaching, param, machine) {
		this.engineRef = param as Engine;
	}
	
	// override
	public override void Enter (Context ctx) {
		base.Enter(ctx);

		// Every non-defeated troop squad starts cheering with its living units;
		// troopCheerAnimScalaDuration is indexed by troop type string and throws if that type has
		// no entry.
		foreach (var kvp in ctx.squadDict) {
			TroopSquad ts = kvp.Value as TroopSquad;

			if (ts == null || ts.IsDefeated) {
				continue;
			}

			ts.SetState(TroopSquad._State.CHEERING, ctx);
			foreach (var tu in ts.minions ) {
				if (tu.IsDead) {
					continue;
				}
				// Each unit draws its own random value between 0 and 5 for the third argument.
				tu.StartCheer(2.0f, 5.0f, UnityEngine.Random.Range(0.0f, 5f), ctx.cfg.troopCheerAnimScalaDuration[ts.BaseData.troop_type_str]);
			}
		}
	}

	// override
	public override void Exit (Context ctx) {
		base.Exit(ctx);

		// Reverses Enter: surviving squads go to IDLE and their living units stop cheering.
		foreach (var kvp in ctx.squadDict) {
			TroopSquad ts = kvp.Value as TroopSquad;

			if (ts == null || ts.IsDefeated) {
				continue;
			}

			ts.SetState(TroopSquad._State.IDLE, ctx);
			foreach (var tu in ts.minions ) {
				if (tu.IsDead) {
					continue;
				}
				tu.EndCheer();
			}
		}
	}

	// override
	public override void Update (float dt, Context ctx) {
		base.Update(dt, ctx);
		--engineRef.approachTicksRemain;
	}

	// override
	// 战斗不主动出发结束的信号，只由状态改变来刷新
	public override int CheckTransitions(float dt, Context ctx) {
		// With manipulateApproaching set, keepApproaching holds this stage and clearing it jumps
		// to Fighting regardless of the counter. Otherwise Fighting starts when the counter
		// reaches exactly 0, after 120 Updates with the default.
		if (engineRef.stageManipulator.manipulateApproaching) {
			if (!engineRef.stageManipulator.keepApproaching) {
				return (int)(Engine.Stage.Fighting);
			} else {
				return Code;
			}
		} else if (engineRef.approachTicksRemain == 0) {
			return (int)(Engine.Stage.Fighting);
		} else {
			return Code;
		}
	}
}

public class EngineFightingState : FSMState {
	
	protected Engine engineRef;

	// constructor
	public EngineFightingState(object param, FSMMachine machine) : base ((int)Engine.Stage.Fighting, param, machine) {
		this.engineRef = param as Engine;
		Utils.AssertNotNull(engineRef);
	}

	// override
	public override int CheckTransitions(float dt, Context ctx) {
		// Checks run in this order, so a timeout or the loss of all attackers gives the defender
		// the win even if defenders are gone too. The strict > first trips at battle tick 5401.
		if (engineRef.BattleTickCount > Engine.MAX_BATTLE_TICKS) {
			engineRef.WinnerFactionId = ctx.cfg.defenderFactionId;		// 防守方胜利
			return (int)Engine.Stage.Cheering;
		}

		if (!ctx.HaveAttackerTroops) {
			engineRef.WinnerFactionId = ctx.cfg.defenderFactionId;		// 防守方胜利
			return (int)Engine.Stage.Cheering;
		}


		if (!ctx.HaveDefenderTroops) {
			// Going to Sieging sets no winner; the siege stage decides it.
			if (ctx.HaveDefenceWall) {
				return (int)Engine.Stage.Sieging;
			}
			else {
				engineRef.WinnerFactionId = ctx.cfg.attackerFactionId;		// 进攻方胜利
				return (int)Engine.Stage.Cheering;
			}
		}

		return Code;
	}

	// override
	public override void Update (float dt, Context ctx) {
		base.Update(dt, ctx);
		// Only this stage and Sieging advance the battle tick count.
		engineRef.TickBattle();
	}
}

public class EngineSiegeState : FSMState {

	protected Engine engineRef;

	public EngineSiegeState(object param, FSMMachine machine) : base ((int)Engine.Stage.Sieging, param, machine) {
		this.engineRef = param as Engine;
		Utils.AssertNotNull(engineRef);
	}

	public override int CheckTransitions (float dt, Context ctx)
	{
		Utils.AssertNotNull(!ctx.HaveDefenderTroops);

		if (engineRef.BattleTickCount > Engine.MAX_BATTLE_TICKS) {
			engineRef.WinnerFactionId = ctx.cfg.defenderFactionId;		// 防守方胜利
			return (int)Engine.Stage.Cheering;
		}

		if (!ctx.HaveAttackerTroops) {
			engineRef.WinnerFactionId = ctx.cfg.defenderFactionId;		// 防守方胜利
			return (int)Engine.Stage.Cheering;
		}

		// With attackers alive and no wall left, the attacker wins.
		if (!ctx.HaveDefenceWall) {
			engineRef.WinnerFactionId = ctx.cfg.attackerFactionId;		// 进攻方胜利
			return (int)Engine.Stage.Cheering;
		}

		return Code;
	}

	// override
	public override void Update (float dt, Context ctx) {
		base.Update(dt, ctx);
		engineRef.TickBattle();
	}
}


public class EngineCheerState : FSMState {

	protected Engine engineRef;

	public EngineCheerState(object param, FSMMachine machine) : base ((int)Engine.Stage.Cheering, param, machine) {
		this.engineRef = param as Engine;
		Utils.AssertNotNull(engineRef);
	}

	// override
	public override void Enter (Context ctx) {
		base.Enter(ctx);

		foreach (var kvp in ctx.squadDict) {
			TroopSquad ts = kvp.Value as TroopSquad;

			if (ts == null || ts.IsDefeated) {
				continue;
			}

			// Squads of the winning faction cheer; every other surviving troop squad, whatever its
			// faction, retreats.
			if (ts.FactionId == engineRef.WinnerFactionId) {
				ts.SetState(TroopSquad._State.CHEERING, ctx);
				foreach (var tu in ts.minions ) {
					if (tu.IsDead) {
						continue;
					}
					tu.StartCheer(0.8f, 1.6f, UnityEngine.Random.Range(0.0f, 3f),ctx.cfg.troopCheerAnimScalaDuration[ts.BaseData.troop_type_str]);
				}
			} else {
				ts.SetState(TroopSquad._State.RETREATING, ctx);
				foreach (var tu in ts.minions ) {
					if (tu.IsDead) {
						continue;
					}

					tu.StartRetreat();
				}
			}

		}
	}

	// override
	// 战斗不主动出发结束的信号，只由状态改变来刷新
	public override int CheckTransitions(float dt, Context ctx) {
		// Same override rule as Approaching: keepCheering holds the stage, otherwise the counter
		// reaching 0 enters Ended.
		if (engineRef.stageManipulator.manipulateCheering) {
			if (!engineRef.stageManipulator.keepCheering) {
				return (int)(Engine.Stage.Ended);
			} else {
				return Code;
			}
		} else if (engineRef.cheerTicksRemain == 0) {
			return (int)(Engine.Stage.Ended);
		} else {
			return Code;
		}
	}

	// override
	public override void Update (float dt, Context ctx) {
		base.Update(dt, ctx);
		--engineRef.cheerTicksRemain;
	}
}

public class EngineHijackState : FSMState {
	/// <summary>
	/// Hijacking and Departure keep the base behaviour, so they never leave on their own.
	/// </summary>
	public EngineHijackState(object param, FSMMachine machine) : base ((int)Engine.Stage.Hijacking, param, machine) {}
}

public class EngineDepatureState : FSMState {
	public EngineDepatureState(object param, FSMMachine machine) : base ((int)Engine.Stage.Departure, param, machine) {}
}

public class EngineEndState : FSMState {
	protected Engine engineRef;
	public EngineEndState(object param, FSMMachine machine) : base ((int)Engine.Stage.Ended, param, machine) {
		this.engineRef = param as Engine;
		Utils.AssertNotNull(engineRef);
	}

	public override void Enter (Context ctx)
	{
		base.Enter (ctx);
		// Destroys the Context the engine created in Launch.
		engineRef.ctx.Destroy();
	}

	public override void Exit(Context ctx) {
		// Leaving Ended throws, so Ended is final.
		throw new NotSupportedException();
	}
}

}
