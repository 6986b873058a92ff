/*
 * Drives one battle. Launch creates and initialises a Context and enters the Approaching stage.
 * Each Update sets the context flags, runs the stage machine, updates the context while running,
 * then clears the flags. While fighting it can also record per-tick squad rows and write them to a
 * CSV file once the battle ends.
 */
using System.Text;
using System.IO;

namespace V2 {
public class Engine {
	/// <summary>
	/// Divisor in CurrentTimeMS; TICK_INTERVAL is the matching 1/30 second.
	/// </summary>
	public const int FRAME_RATE = 30;
	public const string DUMP_FILE_PATH = "Assets/Resources/Battle/DumpFile/dump.csv";

	// string literal constants
	public const string signalMoved = "Move";
	public const string signalRotate = "Rotate";
	public const string signalStateChange = "StateChange";
	public const string signalDie = "Die";
	public const string signalHitted = "Hitted";
	public const string signalWallCollapse = "WallCollapse";
	public const string signalWallMeleeHit = "WallMeleeHit";
	public const string signalWallRangeHit = "WallRangeHit";
	public const string signalTimeout = "Timeout";


	public const float TICK_INTERVAL = 1.0f / 30;	// sec
	/// <summary>
	/// That is 5400 battle ticks, or 180 seconds at 30 ticks per second; only Fighting and Sieging
	/// call TickBattle, so approach and cheer time don't count.
	/// </summary>
	public const int MAX_BATTLE_TICKS = 90 * 60;
	/// <summary>
	/// Advanced only through TickBattle, unlike totalTicks, which grows on every Update.
	/// </summary>
	private int battleTickCount;					// number of battle ticks
	// timestamp
	private int totalTicks; 							// how many ticks in total RIGHT
	private ulong launchTimeMS;							// when engine launched
	// 内部状态
	public Context ctx;								// current active context

	// 自动化战斗测试组件
	bool dumpToFile;
	StringBuilder dumpFileSringBuilder;

	// 生命周期调整器
	public EngineStageManipulator stageManipulator = new EngineStageManipulator();

	// 子生命周期
	public int approachTicksRemain = 2 * 60;// 战斗引擎要经过 approachRemainTickss 个Tick之后进入 Fighting 状态
	/// <summary>
	/// The Cheering stage counts this down, and Ended follows when it reaches 0.
	/// </summary>
	public int cheerTicksRemain = 100;// 胜利方欢呼的 Tick 数目

	// 状态机,伪单例实现（懒散）
	FSMMachine stateMachine = new FSMMachine();
	// 状态机状态的总数目
	public enum Stage {
		Uninitialized = 0,
		Approaching = 1,
		Fighting = 2,
		Sieging = 3,
		Cheering = 4,
		Hijacking = 5,
		Departure = 6,
		Ended = 7,
	}

	// constructor
	public Engine() {
		// One state is registered per Stage value, each with that value as its Code, which is what
		// lets EngineStage cast Code back to Stage.
		stateMachine.AddState(new EngineUninitializedStage(this, stateMachine));
		stateMachine.AddState(new EngineApproachingStage(this, stateMachine));
		stateMachine.AddState(new EngineFightingState(this, stateMachine));
		stateMachine.AddState(new EngineSiegeState(this, stateMachine));
		stateMachine.AddState(new EngineCheerState(this, stateMachine));
		stateMachine.AddState(new EngineHijackState(this, stateMachine));
		stateMachine.AddState(new EngineDepatureState(this, stateMachine));
		stateMachine.AddState(new EngineEndState(this, stateMachine));

		stateMachine.SetDefaultState((int)Stage.Uninitialized);
	}

	// properties
	public string Id { get; private set; }
	/// <summary>
	/// False both before Launch and after Ended.
	/// </summary>
	public bool IsRunning { 
		get {
    		// 已初始化且尚未结束
    		return EngineStage != Stage.Uninitialized && EngineStage != Stage.Ended;
    	}
	}
	public bool IsFighting { 
		get {
    		// 正在Fighting或者Sieging
    		return EngineStage == Stage.Fighting || EngineStage == Stage.Sieging;
    	}
	}
	// 战斗时间tick
	public int BattleTickCount {
		get { return this.battleTickCount; }
	}
	public void TickBattle() { ++battleTickCount; }

	// 实际过去的时间（可以理解为让战斗加速）
	public int TotalTicks { get { return totalTicks; } }

	public ulong LaunchTimeMS {
		get { return launchTimeMS; }
	}

	// 现在战斗的时间点
	public ulong CurrentTimeMS {
		// Integer division truncates; for example, 45 ticks give 45000 / 30 = 1500 ms, while 1
		// tick gives 33 ms.
		get { return launchTimeMS + (ulong)(this.totalTicks * 1000L) / FRAME_RATE; }
	}

	public int WinnerFactionId { get; set; }	// 赢家的阵营ID, 此值在战斗流开始的时候设置为0


	// public methods
	/** 开始一次引擎循环
	* id: 战斗的UID
	* input: 战场初始信息
	*/
	public void Launch(string id, Input input, bool dumpToFile = false) {
		// A fresh Context is built and initialised before the switch, because the Approaching
		// Enter walks ctx.squadDict.
		this.Id = id;
		launchTimeMS = input.timestamp;
		this.dumpToFile = dumpToFile;
		ctx = new Context();
		ctx.Init(this, input, Engine.TICK_INTERVAL);
		// 手动开始下一个Approaching动作
		stateMachine.SwitchTo((int)Stage.Approaching, ctx);
	}

	public void ForceStop() {
		// Entering Ended runs EngineEndState.Enter, which destroys the context.
		stateMachine.SwitchTo((int)Stage.Ended, ctx);
	}


	// 更新引擎
	public void Update() {
		DoUpdate();

		if (dumpToFile) {
			// Rows are appended only during Fighting or Sieging, and the file is written at Ended.
			if (IsFighting) {
				DumpTick();
			} else if (EngineStage == Stage.Ended) {
				FlushDump();
			}
		}
	}

// === 定期运行内部逻辑

	private void DumpTick() {
		// The builder is created on the first dumped tick and dropped by FlushDump.
		this.dumpFileSringBuilder = (dumpFileSringBuilder == null) ? new StringBuilder() : dumpFileSringBuilder;

		// Each tick yields one line. For Ids 1–5 and then 101–105 that exist and are IsValid, it
		// writes id, Hp, x, y and target squad Id, followed by an extra empty field. Squad 10000's
		// id and Hp come last.
		for (int i = 1; i <= 5; ++i) {
			if (ctx.squadDict.ContainsKey(i) && ctx.squadDict[i].IsValid) {
				BaseSquad squad = ctx.squadDict[i];
				this.dumpFileSringBuilder.Append(i.ToString());	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append(squad.Hp);	
				this.dumpFileSringBuilder.Append(',');
				
				this.dumpFileSringBuilder.Append(squad.Position.x);	
				this.dumpFileSringBuilder.Append(',');
				this.dumpFileSringBuilder.Append(squad.Position.y);	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append((squad.AI as TroopSquadAI).TargetSquad.Id);	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append(',');
			}
		}

		for (int i = 101; i <= 105; ++i) {
			if (ctx.squadDict.ContainsKey(i) && ctx.squadDict[i].IsValid) {
				BaseSquad squad = ctx.squadDict[i];
				this.dumpFileSringBuilder.Append(i.ToString());	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append(squad.Hp);	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append(squad.Position.x);	
				this.dumpFileSringBuilder.Append(',');
				this.dumpFileSringBuilder.Append(squad.Position.y);	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append((squad.AI as TroopSquadAI).TargetSquad.Id);	
				this.dumpFileSringBuilder.Append(',');

				this.dumpFileSringBuilder.Append(',');
			}
		}

		if (ctx.squadDict.ContainsKey(10000) && ctx.squadDict[10000].IsValid) {
			BaseSquad squad = ctx.squadDict[10000];
			this.dumpFileSringBuilder.Append("10000");	
			this.dumpFileSringBuilder.Append(',');
			
			this.dumpFileSringBuilder.Append(squad.Hp);
		}

		this.dumpFileSringBuilder.Append('\n');
	}

	private void FlushDump() {
		if (this.dumpFileSringBuilder == null) {
			return;
		}

		// WriteAllText replaces any existing file at DUMP_FILE_PATH.
		File.WriteAllText(DUMP_FILE_PATH, this.dumpFileSringBuilder.ToString());

		this.dumpFileSringBuilder.Length = 0;
		// Nulling the builder makes later Ended ticks return early instead of rewriting the file.
		this.dumpFileSringBuilder = null;
	}

	private void DoUpdate() {
		// Flags are set before the machine so CheckTransitions sees this tick's squads, and they
		// are cleared after the context update so nothing carries into the next tick.
		ctx.SetCommonFlags();
		stateMachine.UpdateMachine(Engine.TICK_INTERVAL, ctx);

		// IsRunning is read after the machine update, so a tick that ends in Ended skips
		// ctx.DoUpdate.
		if (IsRunning) {
			ctx.DoUpdate();
		}

		ctx.ClearCommonFlags();

		// Counts every Update in every stage; CurrentTimeMS derives from it.
		++totalTicks;
	}
//==========

	// 状态变化监听接口
	public delegate void SignalHandler(string signalCode, object param1, object param2);

	public Stage EngineStage {
		get {
			var fs = stateMachine.CurrentState;

			// No current state yet is reported as Uninitialized.
			if (null == fs) {
				return Stage.Uninitialized;
			}
			return (Stage)(fs.Code);
		}
	}
}
}
