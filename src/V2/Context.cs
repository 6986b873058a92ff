/*
 * Holds all mutable state of one battle and advances it one tick at a time. Engine.Launch builds a
 * Context and calls Init, which creates the squads from the input, sets up the layout, formula,
 * lattice, sprinkler and random source, and stores default threat pairs in userData. On each tick
 * the engine calls SetCommonFlags, then the stage machine, then DoUpdate (effects, missiles,
 * squads, each followed by corpse cleanup), then ClearCommonFlags. Destroy tears the battle down
 * when the engine enters its Ended stage.
 */
using System;
using System.Collections.Generic;
using static V2.BattleUtil;

namespace V2 {
/** 描述这一次的战斗现场
*
*/
public class Context {

	/// <summary>
	/// Set by Init and cleared by Destroy; read-only to others through EngineRef.
	/// </summary>
	private Engine engineRef;						// 时间通道指针
	/// <summary>
	/// Seconds per tick given to Init; global effects and missiles use it as their dt.
	/// </summary>
	public float tickInterval;						// 战斗计算的刷新间隔
	public BattleConfig cfg;						// 战场的逻辑配置参数
	public BattleRandom random;					// 随机发生器句柄
	private BattleFieldLattice lattice;				// 战场的物理场，用于排斥力的快速计算
	private BattleFormula formula;					// 战斗公式

	// 一次性作用状态数据
	private int squadDefeated;						// 战斗小队的死亡数
	// 战场数据
	public Dictionary<int, BaseSquad> squadDict = new Dictionary<int, BaseSquad>();			// 战场小队图
	/// <summary>
	/// Holds the same squads as squadDict, in input order; UpdateSquads walks this list so squads
	/// tick in a fixed order, and RemoveDeadUnits prunes both collections together.
	/// </summary>
	private List<BaseSquad> squadUpdateSeq = new List<BaseSquad>();							// 战斗小队的的Update的顺序
 	public List<ContinuousEffect> globalEffects = new List<ContinuousEffect>();				// 全局效果管理器
	public BattleSprinkler sprinkler = new BattleSprinkler();									  	// 战斗分拨器
	public Dictionary<string, object> userData = new Dictionary<string, object>();			// 用户数据

	public List<Missle> missles = new List<Missle>();										// 个体精灵管理器
	/// <summary>
	/// These three handlers are copied onto each missile in AddMissle.
	/// </summary>
	public Missle.ActionHook arrowLooseHandler;						// 箭支发射执行流
	public Missle.ActionHook arrowHitHandler;						// 箭支落地执行流
	public Missle.ActionHook arrowUpdateHandler;					// 箭支更新执行流

	// 战斗队伍在阵型中的站位
	public SquadLayout squadLayout = new SquadLayout();

	// CTX Property区域

	public Engine EngineRef {
		get { return engineRef; }
	}

	public BattleFieldLattice Lattice {
		get { return lattice; }
	}

	public BattleFormula Formula {
		get { return formula; }
	}

	/// <summary>
	/// Summed in Init from the hp of troop squads only; the sum starts from zero, so Init must run
	/// once per Context.
	/// </summary>
	public double AttackerTroopsMaxHP { get; set;}
	public double DefenderTroopsMaxHP { get; set;}

	public string AttackerName {get;set;}
	public string DefenderName {get;set;}

	// property
	public int SquadDefeated {
		get {
			return squadDefeated;
		}

	}
	// CTX Property区域 END


	// 更新规则，注意关联性，目前不允许换序
	public void DoUpdate() {
		// 0. 更新所有的全局效果
		UpdateGlobalEffects();

		// 1. Clean up dead units
		RemoveDeadUnits();

		// 2. Update missles，注意自觉更新速度，确保不会在MISSLE的倒数第二步发生触碰
		UpdateMissles();

		// Pruning again here means UpdateSquads does not visit squads that missile hits just
		// defeated, in ticks where CorpseCleanFlag is set.
		RemoveDeadUnits();

		// 3. Update squads
		UpdateSquads();

		// The last pass keeps defeated squads out of squadDict before the next tick's
		// SetCommonFlags reads it.
		RemoveDeadUnits();
	}

	/** 初始化战场状态
	* Squad层显式地使用ID（而不是引用）
	*/
	public void Init(Engine eg, Input input, float dt) {
		// push reference
		this.engineRef = eg;
		this.tickInterval = dt;
		// cfg is stored first because the layout, lattice, sprinkler and faction checks below all
		// read it.
		this.cfg = input.cfg;

		// Layout cache
		squadLayout.Init(cfg);

		// (BattleFormula)
		if (input.isFiction) {
			this.formula = new FTEBattleFormula();
		} else {
			this.formula = new ProductBattleFormula();
		}

		// (BattleFieldLattice)
		this.lattice = new BattleFieldLattice(cfg.lattice_granularity);

		// 战斗数据传递（也就是攻击方的攻击偏移）
		this.sprinkler.InitAttackOffsets(cfg.attackerLayoutMode);

		// 构建Random
		this.random = new BattleUtil.BattleRandom();

		this.AttackerName = input.attackerName;
		this.DefenderName = input.defenderName;
		// 构建小队列表
		foreach (SquadData sd in input.squadArr) {
			// CreateSquad picks the concrete squad class from sd.type; Init then receives this
			// Context, which already has cfg, formula, lattice and random set.
			BaseSquad bs = BaseSquad.CreateSquad(sd.type);
			bs.Init(sd, this);

			// Dictionary.Add throws on a repeated key, so squad Ids in the input must be unique.
			squadDict.Add(bs.Id, bs);
			squadUpdateSeq.Add(bs);

			// Only troop squads are registered with the sprinkler and counted; a troop squad in
			// neither configured faction adds to neither HP total.
			if (bs.ST == SquadType.TROOP_SQUAD) {
				sprinkler.Register(bs as TroopSquad, this);

				if (bs.FactionId == cfg.attackerFactionId) {
					this.AttackerTroopsMaxHP += bs.BaseData.hp;
				} else if (bs.FactionId == cfg.defenderFactionId) {
					this.DefenderTroopsMaxHP += bs.BaseData.hp;
				}
			}
		}

		// 初始化默认的仇恨值接口
		if (input.initialThreat.Count > 0) {
			// Computing default threats needs random and the full squadDict, so it runs last.
			userData.Add("defaultWeights", input.initialThreat);
		} else {
			userData.Add("defaultWeights", CalculateInitialThreat());
		}

	}

	/**
	* 销毁战场相关，只能由Engine引用来访问
	*/
	public void Destroy() {
		// Called from EngineEndState.Enter; each squad runs its own Destroy before the dictionary
		// and update list are emptied.
		foreach (var kvp in squadDict) {
			kvp.Value.Destroy();
		}

		squadDict.Clear();
		squadUpdateSeq.Clear();
		squadLayout.Destroy();

		missles.Clear();
		globalEffects.Clear();
		userData.Clear();

		engineRef = null;
		random = null;
	}

	// =========== 以下是Context的<私有更新方法> ==============


	/**
	* 刷新所有的全局效果
	*/
	private void UpdateGlobalEffects() {
		ContinuousEffect.DoUpdateBatch(globalEffects, tickInterval);
	}
	

	/**
	* 刷新战场上的所有小队
	*/
	private void UpdateSquads() {
		// Squads update in input order, so an earlier squad's changes are visible to later squads
		// in the same tick.
		foreach (var squad in squadUpdateSeq) {
			squad.UpdateTick(this);
		}
	}


	/**
	* 检查战场上的每一个小队，然后把死的小队删掉
	*/
	public bool CorpseCleanFlag {
		// ClearCommonFlags resets this to false at the end of every engine tick, so cleanup only
		// runs in ticks where it was set after that.
		get;
		set;
	}

	/// <summary>
	/// Troop squads first drop their own dead units, then any defeated squad leaves squadDict;
	/// squadUpdateSeq is filtered by the same IsDefeated test so both hold the same squads.
	/// </summary>
	private void RemoveDeadUnits() {
		if (CorpseCleanFlag) {
			this.squadDefeated = Utils.RemoveAll<int, BaseSquad>(this.squadDict, (BaseSquad obj) => {
				if (obj is TroopSquad) {
					(obj as TroopSquad).RemoveDeadUnits(this);
				}

				return obj.IsDefeated;
			});

			this.squadUpdateSeq.RemoveAll((BaseSquad obj) => {
				return obj.IsDefeated;
			});
		}
	}

	public delegate void UnitIteratorProc(TroopUnit u);

	/// <summary>
	/// Visits only living units of troop squads, in squadDict order; the as-cast passes null to
	/// proc for a unit that is not a TroopUnit.
	/// </summary>
	public void ForEachTroopUnit(UnitIteratorProc proc) {
		foreach (var kvp in squadDict) {
			if (kvp.Value.ST != SquadType.TROOP_SQUAD) {
				continue;
			}

			foreach (var u in kvp.Value.Units) {
				if (u.IsDead) continue;
				proc(u as TroopUnit);
			}
		}
	}

	public void AddMissle(Missle m) {
		// Delegates are copied at this point, so reassigning a handler field later affects only
		// missiles added afterwards; Loose runs after the missile is already in the list.
		m.onLooseHook = this.arrowLooseHandler;
		m.onHitHook = this.arrowHitHandler;
		m.onUpdateHook = this.arrowUpdateHandler;
		missles.Add(m);

		m.Loose();
	}


	private void UpdateMissles() {
		// Each missile is updated and, if that update left it destroyed, removed in the same pass.
		missles.RemoveAll((Missle m) => {
			m.Update(tickInterval);

			return m.IsDestroyed;
		});
	}

	public bool HaveAttackerTroops {
		get;
		private set;
	}

	public bool HaveDefenderTroops {
		get;
		private set;
	}

	public bool HaveDefenceWall {
		get;
		private set;
	}

	/**
	* 设置FSMMachine的转移条件
	*/
	public void SetCommonFlags() {
		// Only ever sets flags to true and relies on ClearCommonFlags from the previous tick.
		// Defeated squads are skipped, and a living defender squad that is not a troop squad
		// counts as a wall. For example, defenders with a wall and no troops give HaveDefenceWall
		// true and HaveDefenderTroops false, which moves Fighting to Sieging.
		foreach (var kvp in squadDict) {
			var squad = kvp.Value;

			if (squad.IsDefeated)
				continue;

			if (squad.FactionId == cfg.attackerFactionId) {
				this.HaveAttackerTroops = true;
			}
			if (squad.FactionId == cfg.defenderFactionId) {
				if (squad.ST != SquadType.TROOP_SQUAD) {
					this.HaveDefenceWall = true;
				} else {
					this.HaveDefenderTroops = true;
				}
			}
		}
	}


	/**
	* 清除公共标记
	*/
	public void ClearCommonFlags() {
		// Also resets CorpseCleanFlag, so every flag is valid for one tick only.
		this.HaveAttackerTroops = false;
		this.HaveDefenderTroops = false;
		this.HaveDefenceWall = false;
		this.CorpseCleanFlag = false;
	}

	// 计算初始化仇恨值
	private Dictionary<long, int> CalculateInitialThreat() {
		// threats maps a squad Id to its chosen target Id; reverse maps a target Id to a squad
		// that picked it.
		Dictionary<int, int> threats = new Dictionary<int, int>();
		Dictionary<int, int> reverse = new Dictionary<int, int>();

		// Squads that found no target, paired with the last left and right Ids they probed.
		List<KeyValuePair<BaseSquad, long>> bucket = new List<KeyValuePair<BaseSquad, long>>();

		// find the smallest and largest ID in dictionary
		int minIndex = 100;
		// Bounds come from Ids folded by subtracting 100 from any Id above 100, and they limit the
		// side search below.
		int maxIndex = 0;
		foreach (var key in squadDict.Keys) {
			int t = key > 100 ? key - 100 : key;
			minIndex = Math.Min(minIndex, t);
			maxIndex = Math.Max(maxIndex, t);
		}

		foreach (var kvp in squadDict) {
			BaseSquad sq = kvp.Value;
			// Squads with Id above 100 look at Id minus 100, and the rest look at Id plus 100; for
			// example, squad 3 first checks 103 and squad 103 checks 3.
			int dir = sq.Id > 100 ? -100 : 100;

			// if the enemy directly ahead exists, assign it as opponent
			if (squadDict.ContainsKey(sq.Id + dir)) {
				threats.Add(sq.Id, sq.Id + dir);

				// A direct match replaces any earlier reverse entry, so the latest direct picker
				// is kept.
				if (reverse.ContainsKey(sq.Id + dir)) {
					reverse.Remove(sq.Id + dir);
				}

				reverse.Add(sq.Id + dir, sq.Id);
			} else {
				// Otherwise the search widens by one on both sides each round; for example, squad
				// 103 tries 2 and 4, then 1 and 5. If exactly one side exists, that squad is
				// picked. If both exist at the same distance, the search stops with no pick and
				// the squad goes to the bucket.
				int left = sq.Id + dir - 1;
				int right = sq.Id + dir + 1;
				bool foundEnemy = false;

				while (!foundEnemy && (left >= minIndex || right <= maxIndex)) {
					bool haveLeft = squadDict.ContainsKey(left);
					bool haveRight = squadDict.ContainsKey(right);

					if (haveLeft && !haveRight) {
						threats.Add(sq.Id, left);

						// Side matches keep the first reverse entry rather than overwrite it.
						if (!reverse.ContainsKey(left)) {
							reverse.Add(left, sq.Id);
						}

						foundEnemy = true;
					} else if (haveRight && !haveLeft) {
						threats.Add(sq.Id, right);

						if (!reverse.ContainsKey(right)) {
							reverse.Add(right, sq.Id);
						}

						foundEnemy = true;
					} else if (haveLeft && haveRight) {
						break;
					} else {
						left--;
						right++;
					}
				}

				if (!foundEnemy) {
					bucket.Add(new KeyValuePair<BaseSquad, long>(sq, BattleUtil.TwoInt2Long(left, right)));
				}
			}
		}

		// A leftover squad that some other squad already targets targets that squad back, then
		// leaves the bucket.
		bucket.RemoveAll((KeyValuePair<BaseSquad, long> kvp) => {
			if (reverse.ContainsKey(kvp.Key.Id)) {
				threats.Add(kvp.Key.Id, reverse[kvp.Key.Id]);
				return true;
			}
			return false;
		});

		// first try to assign left or right
		foreach (var kvp in bucket) {
			int left;
			int right;
			BattleUtil.Long2TwoInt(kvp.Value, out left, out right);

			// If the last probed left Id already has a threats entry and right does not, the squad
			// takes right, and the reverse case takes left; otherwise random.RandomBool decides.
			bool haveLeft = threats.ContainsKey(left);
			bool haveRight = threats.ContainsKey(right);

			if (haveLeft && !haveRight) {
				threats.Add(kvp.Key.Id, right);
			} else if (!haveLeft && haveRight) {
				threats.Add(kvp.Key.Id, left);
			} else {
				// roll a ball
				threats.Add(kvp.Key.Id, random.RandomBool() ? left : right);
			}
		}

		// Each squad gets exactly one threats entry across the steps above, so the result holds
		// one pair per squad, keyed by TwoInt2Long(squad, target) with value 999.
		Dictionary<long, int> ret = new Dictionary<long, int>();
		foreach (var kvp in threats) {
			ret.Add(BattleUtil.TwoInt2Long(kvp.Key, kvp.Value), 999);
		}
		return ret;
	}


}
}
