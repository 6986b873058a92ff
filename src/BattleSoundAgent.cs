/*
 * Chooses which battle sound effects play, based on the running engine's squads and on arrows
 * counted since the last check. Update does nothing until Enter enables it; after that, at most
 * every 100 ms, it snapshots the effects now playing by name and plays the start horn once
 * fighting begins. It also picks individual or massed bowman sounds from the arrow count, and
 * balances looping movement and combat sounds so each qualifying live squad has one sound tagged
 * with its id. The snapshot lists and arrow count are cleared after each check, and Exit stops the
 * music and several named effects.
 */
using System;
using System.Collections.Generic;

public class BattleSoundAgent
{
    /// <summary>
    /// Maps a squad's unit count to a wanted sound number.
    /// </summary>
    public delegate int SoundNumberDesireGetter(int unitNumber);
    public delegate bool TroopSquadFilter(V2.TroopSquad ts);

    private BattleEngineRunner runnerRef;
    private bool isEnabled;

    private const ulong CHECK_INTERVAL_MS = 100;

    private const string SOUND_BOWMAN_ATTACK_INDIVIDUAL = "se_battle_archerattack_individual";
    private const string SOUND_BOWMAN_ATTACK_UNANIMOUS = "se_battle_archerattack_unanimous";
    private const string SOUND_CAVALRY_MOVE = "se_battle_cavalrymove";
    private const string SOUND_WHINNY = "se_battle_horse";
    private const string SOUND_INFANTRY_ATTACK = "se_battle_infantryattack";
    private const string SOUND_INFANTRY_MOVE = "se_battle_infantrymove";
    private const string SOUND_BATTLE_HORN = "se_battle_start-2";

    private List<SoundMgr.Sound> bowmanAttacks = new List<SoundMgr.Sound>();
    private List<SoundMgr.Sound> cavalryMoves = new List<SoundMgr.Sound>();
    private List<SoundMgr.Sound> whinnys = new List<SoundMgr.Sound>();
    private List<SoundMgr.Sound> infantryAttacks = new List<SoundMgr.Sound>();
    private List<SoundMgr.Sound> infantryMoves = new List<SoundMgr.Sound>();

    private ulong lastCheckTimeMS;
    private int arrowCount;

    /// <summary>
    /// Per-squad working tables for ClusterSoundProcedure: CMDiff holds sounds wanted minus sounds
    /// playing, and CMNumber holds the MergeSoundNumber bucket; both are emptied at the end of each
    /// call.
    /// </summary>
    private Dictionary<int, int> CMDiff = new Dictionary<int, int>();
    private Dictionary<int, int> CMNumber = new Dictionary<int, int>();

    /// <summary>
    /// Set once the horn plays and never reset, so the horn sounds at most once per agent.
    /// </summary>
    private bool isHornPlayed;

    public BattleSoundAgent(BattleEngineRunner runnerRef)
    {
        Utils.AssertNotNull(runnerRef);
        this.runnerRef = runnerRef;
    }

    public void Enter()
    {
        this.isEnabled = true;
        App.SoundMgr.PlayBattleBgm();
    }

    public void Exit()
    {
        App.SoundMgr.StopAllBgm();
        App.SoundMgr.Stop(SOUND_BOWMAN_ATTACK_INDIVIDUAL);
        App.SoundMgr.Stop(SOUND_CAVALRY_MOVE);
        App.SoundMgr.Stop(SOUND_WHINNY);
        App.SoundMgr.Stop(SOUND_INFANTRY_ATTACK);
        App.SoundMgr.Stop(SOUND_INFANTRY_MOVE);
        App.SoundMgr.Stop(SOUND_BATTLE_HORN);
        this.isEnabled = false;
    }

    public void Update()
    {
        if (!this.isEnabled)
        {
            return;
        }
        ulong now = Utils.UnixTimeMS;
        // Limits refreshes to one per 100 ms; the first test also keeps the ulong subtraction from
        // wrapping when the clock reads at or before the last check.
        if (now <= this.lastCheckTimeMS || (now - this.lastCheckTimeMS) < CHECK_INTERVAL_MS)
        {
            return;
        }
        this.lastCheckTimeMS = now;
        this.RefreshSoundStates();
    }

    public void AddArrowCount()
    {
        if (!this.isEnabled)
        {
            return;
        }
        // Arrows pile up between refreshes and are reset by ResetSounds.
        this.arrowCount++;
    }

    private void RefreshSoundStates()
    {
        // Fills the five lists with the sounds now playing, which the procedures below compare
        // against what they want.
        this.GetCurSounds();

        this.StartBattleHornProcedure();
        this.BowmanAttackProcedure();
        this.ClusterSoundProcedure(new SoundProcedureConfig(
                SOUND_CAVALRY_MOVE,
                true,
                this.cavalryMoves,
                (V2.TroopSquad ts) =>
                {
                    return (ts.BaseData.troop_type_str == "cavalry") &&
                           (ts.IsMoving || ts.IsRushing || ts.IsRetreating);
                },
                this.GetSoundNumberDesired_CavalryMoves));
        this.ClusterSoundProcedure(new SoundProcedureConfig(
                SOUND_INFANTRY_ATTACK,
                true,
                this.infantryAttacks,
                (V2.TroopSquad ts) =>
                {
                    return ts.IsFighting && (
                        "infantry" == ts.BaseData.troop_type_str ||
                        "pikeman" == ts.BaseData.troop_type_str ||
                        "cavalry" == ts.BaseData.troop_type_str);
                },
                this.GetSoundNumberDesired_InfantryAttack));
        this.ClusterSoundProcedure(new SoundProcedureConfig(
                SOUND_INFANTRY_MOVE,
                true,
                this.infantryMoves,
                (V2.TroopSquad ts) =>
                {
                    bool moving = (ts.IsMoving || ts.IsRushing || ts.IsRetreating);
                    bool type = (
                        "infantry" == ts.BaseData.troop_type_str ||
                        "pikeman" == ts.BaseData.troop_type_str ||
                        "bowman" == ts.BaseData.troop_type_str);
                    return (moving && type);
                },
                this.GetSoundNumberDesired_InfantryMove));

        // Each refresh thus starts from empty snapshot lists and a fresh arrow window.
        this.ResetSounds();
    }

    private void GetCurSounds()
    {
        App.SoundMgr.GetAllSoundsByName(SOUND_BOWMAN_ATTACK_INDIVIDUAL, this.bowmanAttacks);
        App.SoundMgr.GetAllSoundsByName(SOUND_CAVALRY_MOVE, this.cavalryMoves);
        App.SoundMgr.GetAllSoundsByName(SOUND_WHINNY, this.whinnys);
        App.SoundMgr.GetAllSoundsByName(SOUND_INFANTRY_ATTACK, this.infantryAttacks);
        App.SoundMgr.GetAllSoundsByName(SOUND_INFANTRY_MOVE, this.infantryMoves);
    }

    private void ResetSounds()
    {
        this.bowmanAttacks.Clear();
        this.cavalryMoves.Clear();
        this.whinnys.Clear();
        this.infantryAttacks.Clear();
        this.infantryMoves.Clear();
        this.arrowCount = 0;
    }

    private void StartBattleHornProcedure()
    {
        V2.Engine engine = this.runnerRef.AssociatedEngine;
        if (!this.isHornPlayed && engine.IsFighting)
        {
            App.SoundMgr.Play(SOUND_BATTLE_HORN, false, true);
            this.isHornPlayed = true;
        }
    }

    private void BowmanAttackProcedure()
    {
        const int unanimousThreshold = 16;
        // At 16 or more arrows in a window, one massed sound plays instead of individual ones.
        if (this.arrowCount >= unanimousThreshold)
        {
            this.BowmanAttackUnanimous();
        }
        else
        {
            this.BowmanAttackIndividual();
        }
    }

    private void BowmanAttackUnanimous()
    {
        App.SoundMgr.Play(SOUND_BOWMAN_ATTACK_UNANIMOUS);
    }

    private void BowmanAttackIndividual()
    {
        int want = this.GetSoundNumberDesired_BowmanAttack_Individual();
        // Only tops up: with want 4 and 1 already playing, 3 more start; sounds beyond want are
        // left playing.
        if (want > this.bowmanAttacks.Count)
        {
            for (int i = 0; i < want - this.bowmanAttacks.Count; ++i)
            {
                App.SoundMgr.Play(SOUND_BOWMAN_ATTACK_INDIVIDUAL);
            }
        }
    }

    private int GetSoundNumberDesired_BowmanAttack_Individual()
    {
        if (this.arrowCount == 0)
        {
            return 0;
        }
        // One individual sound per three arrows, and at least one: 1 arrow gives 1, 7 give 2, 15
        // give 5.
        return Math.Max(1, this.arrowCount / 3);
    }

    private void ClusterSoundProcedure(SoundProcedureConfig cfg)
    {
        V2.Engine engine = this.runnerRef.AssociatedEngine;
        // Each live troop squad that passes the filter wants exactly one sound, since
        // GetSoundNumberDummy always returns 1; Add throws if an id repeats.
        foreach (var pair in engine.ctx.squadDict)
        {
            V2.TroopSquad ts = pair.Value as V2.TroopSquad;
            if (ts == null || ts.IsDefeated)
            {
                continue;
            }
            if (cfg.squadFilter(ts))
            {
                this.CMDiff.Add(ts.Id, this.GetSoundNumberDummy(ts.Units.Count));
                this.CMNumber.Add(ts.Id, cfg.numberGetter(ts.Units.Count));
            }
        }
        foreach (var s in cfg.existSounds)
        {
            // Each playing sound carries its squad id in param and cancels one wanted sound, so
            // squads that no longer qualify go negative.
            int id = (int)s.param;
            if (!this.CMDiff.ContainsKey(id))
            {
                this.CMDiff.Add(id, 0);
            }
            this.CMDiff[id]--;
        }
        // Example: squad 7 starts moving with no sound, giving diff 1, so one looping sound tagged
        // 7 starts; once it stops moving, that sound makes diff -1 and one matching sound is
        // stopped.
        foreach (var kvp in this.CMDiff)
        {
            if (kvp.Value > 0)
            {
                for (int i = 0; i < kvp.Value; ++i)
                {
                    float vol = this.CMNumber[kvp.Key] / (float)numbers[9];
                    // The squad id is passed as the sound's param, which is how later refreshes
                    // match the sound back to its squad.
                    App.SoundMgr.Play(cfg.soundName, cfg.isLoop, false, kvp.Key);
                }
            }
            else if (kvp.Value < 0)
            {
                for (int i = 0; i < -kvp.Value; ++i)
                {
                    string soundName = cfg.soundName;
                    // Stops a sound whose param is this squad id and whose name is this
                    // procedure's sound, once for each surplus.
                    App.SoundMgr.Stop(obj =>
                    {
                        if (!(obj.param is int))
                        {
                            return false;
                        }
                        int id = (int)obj.param;
                        return (id == kvp.Key && obj.name == soundName);
                    });
                }
            }
        }
        // Emptied so the next procedure and the next refresh can Add the same squad ids again.
        this.CMDiff.Clear();
        this.CMNumber.Clear();
    }

    /// <summary>
    /// Bundles one looping effect's name, its current snapshot list, which squads want it and how
    /// many.
    /// </summary>
    private class SoundProcedureConfig
    {
        public SoundNumberDesireGetter numberGetter;
        public TroopSquadFilter squadFilter;
        public List<SoundMgr.Sound> existSounds;
        public string soundName;
        public bool isLoop;

        public SoundProcedureConfig(string soundName, bool isLoop,
                                    List<SoundMgr.Sound> existSounds,
                                    TroopSquadFilter squadFilter,
                                    SoundNumberDesireGetter numberGetter)
        {
            this.numberGetter = numberGetter;
            this.squadFilter = squadFilter;
            this.existSounds = existSounds;
            this.soundName = soundName;
            this.isLoop = isLoop;
        }
    }

    /// <summary>
    /// Upper bounds of the unit-count buckets used by MergeSoundNumber.
    /// </summary>
    private static int[] numbers = {2, 3, 5, 8, 12, 17, 23, 30, 38, 45};

    private int GetSoundNumberDummy(int unitNumber)
    {
        return 1;
    }

    private int GetSoundNumberDesired_CavalryMoves(int unitNumber)
    {
        return MergeSoundNumber(unitNumber);
    }

    private int GetSoundNumberDesired_Whinny(int unitNumber)
    {
        return MergeSoundNumber(unitNumber);
    }

    private int GetSoundNumberDesired_InfantryAttack(int unitNumber)
    {
        return MergeSoundNumber(unitNumber);
    }

    private int GetSoundNumberDesired_InfantryMove(int unitNumber)
    {
        return MergeSoundNumber(unitNumber);
    }

    /// <summary>
    /// Returns the index of the first bound above n, plus one: 1 unit gives 1, 10 gives 5, 44 gives
    /// 10, 45 or more gives 11, and zero or less gives 0.
    /// </summary>
    private static int MergeSoundNumber(int n)
    {
        if (n <= 0)
        {
            return 0;
        }
        for (int i = 0; i < numbers.Length; ++i)
        {
            if (n < numbers[i])
            {
                return i + 1;
            }
        }
        return numbers.Length + 1;
    }
}
