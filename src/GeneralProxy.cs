/*
 * Keeps the client's copy of the player's generals and works out what each one can do next. At
 * init it builds a GeneralFinalInfo per general_stats row, which turns table data and GameFormula
 * into attack, defence, life, grow rate and leadership for any level, enhance and evolve count.
 * Request methods send upgrade, skill, enhance, evolve and reborn messages and record in
 * _requestState which kind is pending. The two response handlers read that state to pick events
 * and to find newly unlocked skills, then reset it and rebuild the upgrade flags. Combo results
 * are cached per general name and combo id, and every list change clears both caches.
 */
using GDSKit;
using proto_structs;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeneralProxy : Proxy
{
	/// <summary>
	/// A fixed cost used by callers elsewhere; nothing in this class reads it.
	/// </summary>
	public const int BUY_SKILL_POINT_COST = 100;
    /// <summary>
    /// Upper bound on enhanseTimes. RefreshGeneralUpgradeFlag stops offering enhancement at this
    /// count, and GetCurNeedGrowthValue returns -1 once a general reaches it.
    /// </summary>
    public const int MAX_ENHANCE_TIMES = 50;
    /// <summary>
    /// Upper bound on evolveTimes. IsGeneralShouldEvolve returns false with a null row at this
    /// count, and RefreshGeneralUpgradeFlag stops checking both evolve and enhance once it is
    /// reached.
    /// </summary>
    public const int MAX_EVOLVE_TIMES = 5;

    /// <summary>
    /// Static description of one general type, built once per general_stats row in
    /// InitGeneralFinalInfos. Its stat methods take level, enhance and evolve counts as arguments
    /// rather than reading a live General, so the same object can project stats for any target
    /// state.
    /// </summary>
    public class GeneralFinalInfo
    {
        public string name;
        public string avatar;
        public int quality;
        public string recommendedTroop;
        public List<general_stats.composed_skill_information> skills;
        
        /// <summary>
        /// Default-constructed rows returned for an evolve or enhance count of zero or less, so the
        /// stat formulas always receive a non-null row with default field values instead of a table
        /// lookup.
        /// </summary>
        general_evolve zeroLevelEvolve = new general_evolve();
        general_growth zeroLevelEnhance = new general_growth();

        /// <summary>
        /// Finds the entry in this general's skill list whose skill_position equals pos and takes
        /// its skill_id. It then asks SkillGDSProxy for that skill's data at skillLevel.
        /// </summary>
        public SkillFinalInfo GetSkillFinalInfo(int pos, int skillLevel)
        {
            int skillId = skills.Find(skl => skl.skill_position == pos).skill_id;
            return App.ProxyMgr.SkillGDSProxy.GetSkillFinalInfo(skillId, skillLevel);
        }

        /// <summary>
        /// Returns the combined grow rate for the given counts; level is accepted but not used in
        /// the calculation.
        /// </summary>
        public int GetFinalEnhance(int level, int enhanceLevel, int evolveLevel)
        {
            general_stats gs = general_stats.GetInstance(name);
            general_evolve ge = GetEvolveGDS(evolveLevel, quality);
            general_growth gg = GetEnhanceGDS(enhanceLevel, quality);
            return FinalEnhance(gs, gg, ge);
        }

        /// <summary>
        /// GameFormula gets a base of 0, the enhance row's growth value and the evolve row's
        /// grow-rate increase. With zero enhance and evolve both rows are the shared defaults.
        /// </summary>
        int FinalEnhance(general_stats base_gds, general_growth enhance_gds, general_evolve evolve_gds) {
            return App.GameFormula.CalculateGeneralFinalEnhance(0, enhance_gds.generl_gowth_value, evolve_gds.increase_growrate);
        }

        /// <summary>
        /// Computes the grow rate first, because the final attack formula applies it on top of the
        /// base attack. The base attack comes from the table's initial value, coefficient, quality
        /// and level, and the evolve row adds its own attack increase.
        /// </summary>
        public int GetFinalAttack(int level, int enhanceLevel, int evolveLevel)
        {
            general_stats gs = general_stats.GetInstance(name);
            general_evolve ge = GetEvolveGDS(evolveLevel, quality);
            general_growth gg = GetEnhanceGDS(enhanceLevel, quality);

            // Enhance
            int fianlGrowRate = FinalEnhance(gs, gg, ge);

            int baseA = App.GameFormula.CalculateGeneralBaseAttack(gs.initial_attack, gs.coefficient_attack, quality, level);
            return App.GameFormula.CalculateGeneralFinalAttack(baseA, ge.increase_attack, fianlGrowRate, 0d);
        }

        /// <summary>
        /// Same pipeline as GetFinalAttack, using the life columns of the stats and evolve rows.
        /// </summary>
        public int GetFinalLife(int level, int enhanceLevel, int evolveLevel)
        {
            general_stats gs = general_stats.GetInstance(name);
            general_evolve ge = GetEvolveGDS(evolveLevel, quality);
            general_growth gg = GetEnhanceGDS(enhanceLevel, quality);

            int fianlGrowRate = FinalEnhance(gs, gg, ge);

            int baseL = App.GameFormula.CalculateGeneralBaseLife(gs.initial_life, gs.coefficient_life, quality, level);
            return App.GameFormula.CalculateGeneralFinalLife(baseL, ge.increase_life, fianlGrowRate, 0d);
        }

        /// <summary>
        /// Same pipeline as GetFinalAttack, using the defense columns.
        /// </summary>
        public int GetFinalDefence(int level, int enhanceLevel, int evolveLevel)
        {
            general_stats gs = general_stats.GetInstance(name);
            general_evolve ge = GetEvolveGDS(evolveLevel, quality);
            general_growth gg = GetEnhanceGDS(enhanceLevel, quality);

            int fianlGrowRate = FinalEnhance(gs, gg, ge);
            
            int baseD = App.GameFormula.CalculateGeneralBaseDefence(gs.initial_defense, gs.coefficient_defense, quality, level);
            return App.GameFormula.CalculateGeneralFinalDefence(baseD, ge.increase_defense, fianlGrowRate, 0d);
        }

        /// <summary>
        /// Unlike the other stats, leadership ignores the grow rate. Only the level-based base
        /// value and the evolve row's leadership increase go into the result; the enhance row is
        /// fetched but not used.
        /// </summary>
        public int GetFinalLeadership(int level, int enhanceLevel, int evolveLevel)
        {
            general_stats gs = general_stats.GetInstance(name);
            general_evolve ge = GetEvolveGDS(evolveLevel, quality);
            general_growth gg = GetEnhanceGDS(enhanceLevel, quality);

            int baseL = App.GameFormula.CalculateGeneralBaseLeadership(gs.initial_leadership, gs.coefficient_leadership, quality, level);
            return App.GameFormula.CalculateGeneralFinalLeadership(baseL, ge.increase_leadership);
        }

        /// <summary>
        /// Builds a name-to-value map of a live general's stats at its current level, enhance and
        /// evolve counts. Leadership is copied from the server's finalLeaderShip instead of being
        /// recomputed, and the growrate key is present only when includeGrowRate is true.
        /// </summary>
        public Dictionary<string, int> CreateCompatibleInfoDict(General ge, bool includeGrowRate=true)
        {
            Dictionary<string, int> compatibleInfoDict = new Dictionary<string, int>();
            compatibleInfoDict.Add("attack", GetFinalAttack((int)ge.level, ge.enhanseTimes, ge.evolveTimes));
            compatibleInfoDict.Add("defense", GetFinalDefence((int)ge.level, ge.enhanseTimes, ge.evolveTimes));
            compatibleInfoDict.Add("life", GetFinalLife((int)ge.level, ge.enhanseTimes, ge.evolveTimes));
            if (includeGrowRate)
                compatibleInfoDict.Add("growrate", GetFinalEnhance((int)ge.level, ge.enhanseTimes, ge.evolveTimes));
            // The cast truncates the server's leadership value to an int.
            compatibleInfoDict.Add("leadership", (int)ge.finalLeaderShip);
            return compatibleInfoDict;
        }

        /// <summary>
        /// Projects stats to a target level, enhance and evolve count, for example to preview an
        /// upgrade. Attack, defense, life and growrate come straight from the formulas at the
        /// target values.
        /// </summary>
        public Dictionary<string, int> CreateCompatibleInfoDict(General ge, int dstLevel, int dstEnhance, int dstEvolve, bool includeGrowRate = true)
        {
            Dictionary<string, int> compatibleInfoDict = new Dictionary<string, int>();
            compatibleInfoDict.Add("attack", GetFinalAttack(dstLevel, dstEnhance, dstEvolve));
            compatibleInfoDict.Add("defense", GetFinalDefence(dstLevel, dstEnhance, dstEvolve));
            compatibleInfoDict.Add("life", GetFinalLife(dstLevel, dstEnhance, dstEvolve));
            if (includeGrowRate)
                compatibleInfoDict.Add("growrate", GetFinalEnhance(dstLevel, dstEnhance, dstEvolve));

            if (ge != null)
            {
                // Leadership keeps any part of the server value that the formula does not explain.
                // If the server reports 150, the formula gives 120 at the current state and 140 at
                // the target, the offset is 30 and the result is 170.
                int curFinalLeadship = GetFinalLeadership((int)ge.level, ge.enhanseTimes, ge.evolveTimes);
                int influenceLeadship = (int)ge.finalLeaderShip - curFinalLeadship;
                compatibleInfoDict.Add("leadership", GetFinalLeadership(dstLevel, dstEnhance, dstEvolve) + influenceLeadship);
            }
            else
            {
                // With no live general there is no server value to compare with, so the pure
                // formula result is used.
                compatibleInfoDict.Add("leadership", GetFinalLeadership(dstLevel, dstEnhance, dstEvolve));
            }

            return compatibleInfoDict;
        }

        /// <summary>
        /// Counts of zero or below use the shared default row; positive counts look up the evolve
        /// row for that count and quality.
        /// </summary>
        private general_evolve GetEvolveGDS(int envolveLevel, int quality)
        {
            if (envolveLevel > 0)
                return general_evolve.GetInstance(envolveLevel, quality);
            else
                return zeroLevelEvolve;
        }

        /// <summary>
        /// Same rule as GetEvolveGDS, for the growth (enhance) rows.
        /// </summary>
        private general_growth GetEnhanceGDS(int enhanceLevel, int quality)
        {
            if (enhanceLevel > 0)
                return general_growth.GetInstance(enhanceLevel, quality);
            else
                return zeroLevelEnhance;
        }

    }

    /// <summary>
    /// Per-general flags filled by RefreshGeneralUpgradeFlag; a general counts as upgradable when
    /// any one of the three is true.
    /// </summary>
    public class GeneralUpgradeValue
    {
        public bool levelup;
        public bool enhanceOrEnvolve;
        public bool skillLevelup;
    }

    /// <summary>
    /// Result of GetRebornCompensation: amounts already multiplied by the quality's reborn
    /// multipliers and floored, plus the cost rows copied from the reborn table.
    /// </summary>
    public class RebornInfo
    {
        public string generalName;
        public ulong exp;
        public ulong growth;
        public ulong silver;
        public ulong fragment;
        /// <summary>
        /// item_name - value pairs
        /// </summary>
        public List<Tupple<string, ulong>> items;
        /// <summary>
        /// Taken unchanged from the general_reborn row for the general's quality.
        /// </summary>
        public general_reborn.composed_generl_reborn_consume[] consumes;
    } 

    /// <summary>
    /// Which request was sent last. The response handlers use it to decide which events to post and
    /// whether to diff skills, then set it back to None.
    /// </summary>
    private enum RequestState
    {
        None,
        Upgrading,
        SkillUpgrading,
        EnhanceAndEvolve
    }

    /// <summary>
    /// Keyed by general_name, filled once in InitGeneralFinalInfos. Dictionary.Add throws if two
    /// rows share a name.
    /// </summary>
    public Dictionary<string, GeneralFinalInfo> _generalFinalInfos = new Dictionary<string, GeneralFinalInfo>();
    /// <summary>
    /// Replaced in InitMaxLevel by the number of general_level rows, so the value 100 only holds
    /// before init.
    /// </summary>
    int _maxGeneralLevel = 100;
    private RpGeneralList _generalList;
    /// <summary>
    /// Keyed by general id and rebuilt from scratch on each RefreshGeneralUpgradeFlag. Ids that are
    /// missing read as not upgradable.
    /// </summary>
    private Dictionary<string, GeneralUpgradeValue> _generalUpgradable = new Dictionary<string, GeneralUpgradeValue>();
    /// <summary>
    /// Skill positions that rose or appeared during a level upgrade, keyed by general id. Entries
    /// accumulate until GetUnlockedSkillsAndRemove takes them.
    /// </summary>
    private Dictionary<string, List<uint>> _newlyUnlockedSkills = new Dictionary<string, List<uint>>();
    private RequestState _requestState;
    private bool _responseReceived;
    /// <summary>
    /// Set by UpgradeGeneralUnit so the response handlers can find the same general in the old and
    /// new data; cleared after a successful diff.
    /// </summary>
    private string _currentUpgradingGeneralId;
    /// <summary>
    /// Created lazily by the DBWrapper property; UpdateGenerals acts only once it exists.
    /// </summary>
    private SimpleKeyValueDBWrapper dbWrapper;
    
    /// <summary>
    /// Combo results per general name, built by GetGeneralComboByName and cleared by
    /// ClearComboCache whenever the general list changes.
    /// </summary>
    Dictionary<string, List<GeneralCombInfo>> _combCache = new Dictionary<string, List<GeneralCombInfo>>();
    /// <summary>
    /// Combo results per combo id, shared across names, so a combo listing several generals is
    /// built once per cache lifetime.
    /// </summary>
    private Dictionary<int, GeneralCombInfo> _combCacheInfo = new Dictionary<int, GeneralCombInfo>();
    
    public enum GeneralComboConditionType
    {
        AllLevel = 1,
        AllStar = 2,
    };

    /// <summary>
    /// Evaluation of one combo row against a set of generals. It records which required generals
    /// are present and splits the row's effect conditions into active and inactive lists.
    /// </summary>
    public class GeneralCombInfo
    {
        public general_combo gds;
        public List<GeneralComboEffect> activeEffect;
        public List<GeneralComboEffect> inactiveEffect;
        public List<string> had_generals;
        /// <summary>
        /// Sums of level and evolveTimes over the present generals; -1 means not yet computed.
        /// </summary>
        public int all_general_level = -1;
        public int all_general_star = -1;

		/// <summary>
		/// With a null row nothing is built and the lists stay null. With no squad, presence is
		/// checked against the proxy's full general list.
		/// </summary>
		public GeneralCombInfo(general_combo gds, List<General> squardGenerals=null)
        {
            if (gds != null)
            {
                this.gds = gds;
                activeEffect = new List<GeneralComboEffect>();
                inactiveEffect = new List<GeneralComboEffect>();
                had_generals = new List<string> ();
                // A name counts as present if any general in the chosen source has it. The lookup
                // matches by name, so repeated names in the condition are each matched separately.
                for (int i = 0; i < this.gds.composition_general_condition.Count; i++)
                {
                    string general_name = this.gds.composition_general_condition[i];
                    if (squardGenerals != null)
                    {
                        if(squardGenerals.Exists(g=>g.name == general_name))
                            had_generals.Add(general_name);
                    }
                    else
                    {
                        if(App.ProxyMgr.GeneralProxy.GeneralList.generalList.Exists(g=>g.name == general_name))
                            had_generals.Add(general_name);
                    }
                }
                // The combo applies only when every required name is present; with a missing one,
                // every effect condition goes to inactiveEffect.
                bool combo_is_available = had_generals.Count == this.gds.composition_general_condition.Count;

                if (all_general_star < 0 || all_general_level < 0)
                {
                    all_general_star = 0;
                    all_general_level = 0;
                    // Totals read each present name from the proxy's own list through
                    // GetGeneralByName, even when a squad was passed; names not found there add
                    // nothing. For example, present generals at levels 20 and 30 with evolveTimes
                    // 1 and 2 give a level total of 50 and a star total of 3.
                    for (int i = 0; i < had_generals.Count; i++)
                    {
                        var gne = App.ProxyMgr.GeneralProxy.GetGeneralByName(had_generals[i]);
                        if(gne == null) continue;
                        all_general_level += gne.level;
                        all_general_star += gne.evolveTimes;
                    }
                }
                
                // With the totals above, an AllLevel condition needing 40 becomes active and an
                // AllStar condition needing 5 stays inactive. On an available combo, a condition
                // of any other type lands in neither list.
                for (int j = 0; j < this.gds.composition_effect_condition.Length; j++)
                {
                    var effect_condition = this.gds.composition_effect_condition[j];
                    if(combo_is_available)
                    {
                        if (effect_condition.condition_type == (int)GeneralComboConditionType.AllLevel)
                        {
                            if (all_general_level >= effect_condition.condition_need)
                                activeEffect.Add(new GeneralComboEffect(effect_condition));
                            else
                                inactiveEffect.Add(new GeneralComboEffect(effect_condition));
                        }
                        else if (effect_condition.condition_type == (int)GeneralComboConditionType.AllStar)
                        {
                            if(all_general_star >= effect_condition.condition_need)
                                activeEffect.Add(new GeneralComboEffect(effect_condition));
                            else
                                inactiveEffect.Add(new GeneralComboEffect(effect_condition));
                        }
                    }
                    else
                    {
                        inactiveEffect.Add(new GeneralComboEffect(effect_condition));
                    }
                }
            }
        }

        /// <summary>
        /// True when at least as many names were matched as the row requires. It reads
        /// had_generals, which is null when the row was null.
        /// </summary>
        public bool IsOK
        {
            get
            {
                if (had_generals != null && had_generals.Count >= gds.composition_general_condition.Count)
                    return true;
                return false;
            }
        }
    }

    /// <summary>
    /// One effect condition of a combo: its type, the threshold it needs, and the buff ids it
    /// grants.
    /// </summary>
    public class GeneralComboEffect
    {
        public int cond_type;
        public int need_condition;
        public List<int> buffIds;

        /// <summary>
        /// A null condition leaves buffIds null. Otherwise the list starts empty and is filled from
        /// condition_effect.
        /// </summary>
        public GeneralComboEffect(general_combo.composed_composition_effect_condition condition)
        {
            if (condition != null)
            {
                if (buffIds == null)
                    buffIds = new List<int>();
                else
                    buffIds.Clear();

                cond_type = condition.condition_type;
                need_condition = condition.condition_need;
                // condition_effect is a '#'-separated list of integers, so "101#102" yields buff
                // ids 101 and 102. Convert.ToInt32 throws FormatException on any part that is not
                // a number, including an empty part from a doubled or trailing '#'.
                string[] buffid_s = condition.condition_effect.Split ('#');
                for (int i = 0; i < buffid_s.Length; i++) 
                {
                    buffIds.Add (Convert.ToInt32 (buffid_s [i]));
                }
            }
        }
    }
    
    /// <summary>
    /// The info map and max level come from static tables and are ready before the network
    /// listeners can deliver any general data.
    /// </summary>
    public override void DoInit()
    {
        InitGeneralFinalInfos();
        InitMaxLevel();
        RegisterNetworkHandlers();
    }
    
    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }
    
    /// <summary>
    /// GENERAL_LIST replaces the whole list and GENERAL_INFO replaces one general; both handlers
    /// finish by refreshing the upgrade flags.
    /// </summary>
    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(common.ResponseId.GENERAL_LIST, OnRpGeneralList);
        App.SocketMgr.AddListener(common.ResponseId.GENERAL_INFO, OnRpGeneralInfo);
    }
    
    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(common.ResponseId.GENERAL_LIST, OnRpGeneralList);
        App.SocketMgr.RmListener(common.ResponseId.GENERAL_INFO, OnRpGeneralInfo);
    }
    
    /// <summary>
    /// Null until the first GENERAL_LIST response arrives.
    /// </summary>
    public RpGeneralList GeneralList
    {
        get
        {
            return _generalList;
        }
    }
    
    /// <summary>
    /// Returns 0 both before the first list arrives and when the list inside is null.
    /// </summary>
    public int GetGeneralCount()
    {
        if (_generalList != null && _generalList.generalList != null)
        {
            return _generalList.generalList.Count;
        }
        else return 0;
    }
    
    /// <summary>
    /// Copies the skill array into a new list so lookups on GeneralFinalInfo do not depend on the
    /// table's array. The icon name is lowercased before it is stored.
    /// </summary>
    private void InitGeneralFinalInfos()
    {
        List<general_stats> gnrs = general_stats.Find(g => true);
        foreach (general_stats gs in gnrs)
        {
            GeneralFinalInfo gfi = new GeneralFinalInfo();
            gfi.name = gs.general_name;
            gfi.quality = gs.general_quality;
            gfi.avatar = gs.general_icon.ToLower();
            gfi.recommendedTroop = gs.recommend_troop;
            gfi.skills = new List<general_stats.composed_skill_information>(gs.skill_information);
            _generalFinalInfos.Add(gs.general_name, gfi);
        }
    }

    public Dictionary<string, GeneralProxy.GeneralFinalInfo> GeneralFinalInfos
    {
        get { return _generalFinalInfos; }
    }

    /// <summary>
    /// An unknown name raises Utils.Assert and then returns null, so callers may receive null.
    /// </summary>
    public GeneralFinalInfo GetGeneralFinalInfo(string generalName)
    {
        GeneralFinalInfo value = null;
        if(!_generalFinalInfos.TryGetValue(generalName, out value))
        {
            Utils.Assert(false, "Unknown general name : " + generalName);
        }
        return value;
    }

    /// <summary>
    /// The maximum level equals the row count of general_level, which assumes one row per level
    /// starting at 1.
    /// </summary>
    private void InitMaxLevel()
    {
        List<general_level> l = general_level.Find(x => true);
        _maxGeneralLevel = l.Count;
    }
    public int MaxGeneralLevel
    {
        get
        {
            return _maxGeneralLevel;
        }
    }
    
    /// <summary>
    /// Returns the first general with this id, or null. It requires that a general list has been
    /// received.
    /// </summary>
    public General GetGeneral(string id)
    {
        return _generalList.generalList.Find(g => g.id == id);
    }

    /// <summary>
    /// Returns the first owned general with this name, or null. It also requires a received list.
    /// </summary>
    public General GetGeneralByName(string name)
    {
        return _generalList.generalList.Find(g => g.name == name);
    }
    
    /// <summary>
    /// A general is offered for decomposition only if it is still at level 1, has enhanseTimes of 0
    /// or 1, is not in a march team, and no skill unlocked at level 1 has risen above level 1. The
    /// result is sorted by CompareGeneralForDecompose.
    /// </summary>
    public List<General> GetGeneralListForDecompose()
    {
        List<General> list = new List<General>();
        list = _generalList.generalList.FindAll(g =>
        {
            // Cheapest test first, so most higher-level generals are rejected before any skill
            // lookup.
            if ((int)g.level > 1) return false;
            List<GeneralSkillInfo> skillInfos = g.skillInfos;
            GeneralFinalInfo gfi = GetGeneralFinalInfo(g.name);

            // Only skills whose unlock level is 1 or less are checked; a position with no matching
            // skill info on the general is ignored.
            foreach (general_stats.composed_skill_information skillInfo in gfi.skills)
            {
                if(skillInfo.skill_unlock_level <= 1)
                {
                    GeneralSkillInfo gs = skillInfos.Find(s => (long)s.pos == skillInfo.skill_position);
                    if (gs != null && (int)gs.level > 1)
                    {
                        return false;
                    }
                }
            }
            if ((int)g.enhanseTimes > 1)
                return false;
            if (App.ProxyMgr.MarchTeamProxy.IsGeneralInTeam(g)) 
                return false;
            return true;
        }
        );
        // The assignment above replaces the empty list created first, so the sort runs on
        // FindAll's result.
        list.Sort((g1, g2) =>
        {
            return CompareGeneralForDecompose(g1.name, g2.name);
        });
        return list;
    }

    /// <summary>
    /// Higher quality first, then names ascending. Quality 5 against 3 gives CompareTo = 1, negated
    /// to -1, so the quality 5 general comes first.
    /// </summary>
    public int CompareGeneralForDecompose(string aname, string bname)
    {
        int aquality = App.GDSMgr.Getgeneral_stats(aname).general_quality;
        int bquality = App.GDSMgr.Getgeneral_stats(bname).general_quality;
        int ret = aquality.CompareTo(bquality);
        if (ret != 0) return -ret;

        return aname.CompareTo(bname);
    }
    
    /// <summary>
    /// Sorts a copy so the cached server list keeps its order.
    /// </summary>
    public List<General> GetGeneralListForGeneralHall()
    {
        List<General> li = new List<General>();
        li.AddRange(_generalList.generalList);
        li.Sort(new Comparison<General>(CompareGeneralForGeneralHall));
        return li;
    }
    
    /// <summary>
    /// Orders by quality, then level, then current exp, each descending, and finally by name
    /// ascending.
    /// </summary>
    private int CompareGeneralForGeneralHall(General a, General b)
    {
        int aquality = App.GDSMgr.Getgeneral_stats(a.name).general_quality;
        int bquality = App.GDSMgr.Getgeneral_stats(b.name).general_quality;
        int ret = aquality.CompareTo(bquality);
        if (ret != 0) return -ret;
        
        ret = ((int)(a.level)).CompareTo((int)(b.level));
        if (ret != 0) return -ret;
        
        ret = a.curexp.CompareTo(b.curexp);
        if (ret != 0) return -ret;
        
        return a.name.CompareTo(b.name);
    }
    
    /// <summary>
    /// Keeps only generals whose teamPosition is negative, sorted with the same ordering as the
    /// general hall.
    /// </summary>
    public List<General> GetGeneralListForMarchteam()
    {
        List<General> list = new List<General>();
        foreach (General g in _generalList.generalList)
        {
            if (g.teamPosition < 0)
                list.Add(g);
        }
        list.Sort(new Comparison<General>(CompareGeneralForMarchteam));
        return list;
    }

    /// <summary>
    /// Sorts the caller's list in place and returns that same list.
    /// </summary>
    public List<General> GetSortedGenerals(List<General> generals)
    {
        generals.Sort(new Comparison<General>(CompareGeneralForMarchteam));
        return generals;
    }

    private int CompareGeneralForMarchteam(General a, General b)
    {
        int aquality = App.GDSMgr.Getgeneral_stats(a.name).general_quality;
        int bquality = App.GDSMgr.Getgeneral_stats(b.name).general_quality;
        int ret = aquality.CompareTo(bquality);
        if (ret != 0) return -ret;

        ret = ((int)(a.level)).CompareTo((int)(b.level));
        if (ret != 0) return -ret;

        ret = a.curexp.CompareTo(b.curexp);
        if (ret != 0) return -ret;

        return a.name.CompareTo(b.name);
    }

    /// <summary>
    /// Scans every skill of every owned general; returns at least 1, including when no generals or
    /// skills exist.
    /// </summary>
    public uint GetTheMaxGeneralSkillLevel()
    {
        uint maxLevel = 1;
        foreach (General g in _generalList.generalList)
        {
            foreach (GeneralSkillInfo s in g.skillInfos)
            {
                if (s.level > maxLevel)
                    maxLevel = s.level;
            }
        }
        return maxLevel;
    }
    
    /// <summary>
    /// True if any stored flag set has at least one flag raised; it reflects the last
    /// RefreshGeneralUpgradeFlag call.
    /// </summary>
    public bool HasAnyGeneralUpgradable()
    {
        foreach(KeyValuePair<string, GeneralUpgradeValue> kvp in _generalUpgradable)
        {
            if(kvp.Value.levelup || kvp.Value.enhanceOrEnvolve || kvp.Value.skillLevelup)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsGeneralUpgradable(string generalId)
    {
        GeneralUpgradeValue val;
        if (_generalUpgradable.TryGetValue(generalId, out val))
        {
            return val.levelup || val.enhanceOrEnvolve || val.skillLevelup;
        }
        return false;
    }
    public bool CanGeneralLevelUp(string generalId)
    {
        GeneralUpgradeValue val;
        if (_generalUpgradable.TryGetValue(generalId, out val))
        {
            return val.levelup;
        }
        return false;        
    }

    public bool CanGeneralEnhanceOrEnvolve(string generalId)
    {
        GeneralUpgradeValue val;
        if (_generalUpgradable.TryGetValue(generalId, out val))
        {
            return val.enhanceOrEnvolve;
        }
        return false;
    }

    public bool CanGeneralSkillLevelUp(string generalId)
    {
        GeneralUpgradeValue val;
        if (_generalUpgradable.TryGetValue(generalId, out val))
        {
            return val.skillLevelup;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the upgradable flags for every general whose teamPosition is 0 or more. It then
    /// posts GeneralUpgradeInfoUpdated and lets GeneralFragmentProxy update its own flags, so
    /// callers should run it after any change to generals, player level, exp or resources.
    /// </summary>
    public void RefreshGeneralUpgradeFlag()
    {
        _generalUpgradable.Clear();
        
        RpPlayer player = App.ProxyMgr.PlayerProxy.player;
        int playerLevel = (int)player.level;
        bool enhanceIsLocked = playerLevel < App.GDSMgr.Getfunction_unlock("general_enhance").player_level;
        bool skillIsLocked = playerLevel < App.GDSMgr.Getfunction_unlock("general_skill").player_level;
        
        if (_generalList != null && _generalList.generalList != null)
        {
            foreach (General ge in _generalList.generalList)
            {
				// Generals with a negative teamPosition get no entry, so every Can... query
				// returns false for them.
				if (ge.teamPosition < 0)
						continue;
                GeneralUpgradeValue val = new GeneralUpgradeValue();
                
                if (ge.level < MaxGeneralLevel)
                {
                    general_level nextGeneralLevel = App.GDSMgr.Getgeneral_level((int)ge.level + 1);
                    // Level-up needs the general's exp plus the player's shared exp to reach the
                    // next level's requirement, and the general must stay below the player's
                    // level. At level 10 with curexp 50, shareExp 100 and a requirement of 120,
                    // the sum 150 passes if the player is above level 10.
                    val.levelup = ge.curexp + player.shareExp >= nextGeneralLevel.general_exp && ge.level < player.level;
                }
                else
                {
                    val.levelup = false;
                }
                
                if (!enhanceIsLocked)
                {
                    general_stats gmc = App.GDSMgr.Getgeneral_stats(ge.name);
                    
                    bool isEnvolvable = false;
                    bool isEnhanceable = false;
                    // Both checks below sit inside this branch, so a general at MAX_EVOLVE_TIMES
                    // gets no enhance or evolve flag.
                    if (ge.evolveTimes < GeneralProxy.MAX_EVOLVE_TIMES)
                    {
                        general_evolve nextGeneralEvolve = App.GDSMgr.Getgeneral_evolve((int)ge.evolveTimes + 1, gmc.general_quality);
                        // When the enhance count equals the next evolve row's required growth
                        // level, only evolving is possible. It needs enough fragments of this
                        // general and every listed item in the required quantity; the first
                        // shortfall stops the item loop.
                        if (ge.enhanseTimes == nextGeneralEvolve.generl_revolution_need_gowth_level)
                        {
                            isEnvolvable = true;
                            if(App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumberByGeneralName(ge.name) < nextGeneralEvolve.general_revolution_fragment_need)
                            {
                                isEnvolvable = false;
                            }
                            if (isEnvolvable && nextGeneralEvolve.generl_revolution_item_need != null)
                            {
                                foreach (var item in nextGeneralEvolve.generl_revolution_item_need)
                                {
                                    if (App.ProxyMgr.PlayerItemProxy.GetItemCount(item.item_name) < item.item_quantity)
                                    {
                                        isEnvolvable = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (ge.enhanseTimes < MAX_ENHANCE_TIMES)
                        {
                            // Below that threshold only enhancing is considered; it needs the
                            // player's growthPoint to cover the next growth row's cost for this
                            // quality.
                            general_growth nextGeneralGrowth = App.GDSMgr.Getgeneral_growth((int)ge.enhanseTimes + 1, gmc.general_quality);
                            if (player.growthPoint >= nextGeneralGrowth.generl_gowth_need_value)
                            {
                                isEnhanceable = true;
                            }
                        }
                    }
                    // A single flag covers both actions, because at any enhance count only one of
                    // them is checked.
                    val.enhanceOrEnvolve = isEnvolvable || isEnhanceable;
                }
                else
                {
                    val.enhanceOrEnvolve = false;
                }
                
                bool skillUpgradable = false;
                if (!skillIsLocked)
                {
                    // The first skill below the general's level whose next level is affordable in
                    // both skill points and silver sets the flag and ends the scan.
                    foreach (GeneralSkillInfo skillInfo in ge.skillInfos)
                    {
                        if (skillInfo.level < ge.level)
                        {
                            // Silver and skill points are read inside the loop, so they are
                            // fetched again for each candidate skill.
                            general_skill_levelup nextSkillData = App.GDSMgr.Getgeneral_skill_levelup((int)skillInfo.level + 1);
                            ulong silverAmount = App.ProxyMgr.CityProxy.GetResourceULong(CityProxy.ResType.SILVER);
                            int currentSkillPoint = App.ProxyMgr.PlayerProxy.GetCurrentSkillPoint(GameUtils.GetSkillPointPoolCapacity());
                            
                            if (currentSkillPoint >= nextSkillData.skill_point_cost && silverAmount >= (ulong)nextSkillData.silver_cost)
                            {
                                skillUpgradable = true;
                                break;
                            }
                        }
                    }
                }
                val.skillLevelup = skillUpgradable;

                // Add is safe here because the dictionary was cleared at the start and general ids
                // are expected to be unique in the list.
                _generalUpgradable.Add(ge.id, val);
            }
        }
        // upadte message entrance
        App.EventMgr.Post(EventId.GeneralUpgradeInfoUpdated, null);
        // The fragment proxy may be absent, so its flag update is skipped then.
        if (App.ProxyMgr.GeneralFragmentProxy != null)
        {
            App.ProxyMgr.GeneralFragmentProxy.UpdateComposableFlag();
        }
    }

    /// <summary>
    /// True if the general has any progress to give back: level above 1, any skill above level 1,
    /// or any enhance or evolve. The general must exist, or g is null.
    /// </summary>
    public bool Rebornable(string gnrName)
    {
        General g = GetGeneralByName(gnrName);
        if (g.level > 1) 
            return true;
        
        foreach (GeneralSkillInfo s in g.skillInfos) 
        {
            if (s.level > 1) 
                return true;
        }
        
        if (g.enhanseTimes > 0 || g.evolveTimes > 0) 
            return true;
        
        return false;
    }

    /// <summary>
    /// Each amount is summed from the tables for the progress the general has made, then multiplied
    /// by the reborn row for its quality and floored with Mathf.Floor.
    /// </summary>
    public RebornInfo GetRebornCompensation(string gnrName)
    {
        // exp = level chart and now
        // growth = after each enhance
        // silver = skill level chart
        // fragment = after each evolve
        // items = after each evolve

        General g = GetGeneralByName(gnrName);
        general_stats s = general_stats.GetInstance(gnrName);
        general_reborn rb = general_reborn.GetInstance(s.general_quality);

        ulong exp = 0;
        // Exp adds the general_level requirement of every level from 1 to the current level
        // inclusive, plus curexp. With a requirement of 0, 100 and 200 for levels 1 to 3, level 3
        // and curexp 40 give 340 before the multiplier.
        for (int i = 1; i <= g.level; i++)
            exp += (ulong)general_level.GetInstance(i).general_exp;
        exp += (ulong)g.curexp;
        exp = (ulong)Mathf.Floor(exp * rb.generl_reborn_exp_multiply);
        
        ulong growth = 0;
        // Growth adds the cost of each enhance from 1 to enhanseTimes for this quality; with no
        // enhances it stays 0.
        for (int i = 1; i <= g.enhanseTimes; i++) 
            growth += (ulong)general_growth.GetInstance(i, s.general_quality).generl_gowth_need_value;
        growth = (ulong)Mathf.Floor(growth * rb.generl_reborn_growth_multiply);

        ulong silver = 0;
        List<GeneralSkillInfo> skillInfos = g.skillInfos;
        List<general_stats.composed_skill_information> gss = new List<general_stats.composed_skill_information>(s.skill_information);
        
        // Silver adds the skill_levelup silver cost for levels 2 to the skill's current level
        // inclusive, so a skill at level 4 adds the costs of levels 2, 3 and 4. Levels with no row
        // are skipped.
        foreach (GeneralSkillInfo skillInfo in skillInfos)
        {
            int skillId = gss.Find(si => si.skill_position == (int)skillInfo.pos).skill_id;

            for (int i = 2; i < skillInfo.level + 1; i++)
            {
                general_skill_levelup sl = general_skill_levelup.GetInstance(i);
                if (sl != null)
                    silver += (ulong)sl.silver_cost;
            }
        }
        silver = (ulong)Mathf.Floor(silver * rb.generl_reborn_silver_multiply);
        
        ulong fragment = 0;
        for (int i = 1; i <= g.evolveTimes; i++) 
            fragment += (ulong)general_evolve.GetInstance(i, s.general_quality).general_revolution_fragment_need;
        fragment = (ulong)Mathf.Floor(fragment * rb.generl_reborn_fragment_multiply);

        // Items from every evolve step are totalled by item name before the multiplier, so two
        // steps needing 3 and 5 of the same item give 8, and the multiplier is applied once to 8.
        Dictionary<string, int> itemsDict = new Dictionary<string, int>();
        for (int i = 1; i <= g.evolveTimes; i++)
        {
            general_evolve ge = general_evolve.GetInstance(i, s.general_quality);
            if (ge.generl_revolution_item_need.Length > 0)
            {
                foreach (general_evolve.composed_generl_revolution_item_need item in ge.generl_revolution_item_need)
                {
                    if (itemsDict.ContainsKey(item.item_name))
                    {
                        itemsDict[item.item_name] += item.item_quantity;
                    }
                    else
                    {
                        itemsDict.Add(item.item_name, item.item_quantity);
                    }
                }
            }
        }
        // Each item total is multiplied and floored separately, so a total of 8 with a multiplier
        // of 0.5 returns 4.
        List<Tupple<string, ulong>> items = new List<Tupple<string, ulong>>();
        foreach (KeyValuePair<string, int> pair in itemsDict)
        {
            items.Add(new Tupple<string, ulong>(pair.Key,  (ulong)Mathf.Floor(pair.Value * rb.generl_reborn_item_multiply)));
        }
        RebornInfo info = new RebornInfo() { generalName = gnrName, exp = exp, growth = growth, silver = silver, fragment = fragment, items = items , consumes = rb.generl_reborn_consume};
        
        return info;
    }
    
    /// <summary>
    /// The server resolves the general by id, so the name must belong to an owned general; sc is
    /// passed to SocketMgr with the request.
    /// </summary>
    public void Reborn(string generalName, SocketMgr.SuccessCallback sc)
    {
        RqGeneral req = RequestVO.Create<RqGeneral>();
        req.cityId = App.ProxyMgr.CityProxy.city.id;
        req.generalId = GetGeneralByName(generalName).id;
        App.SocketMgr.SendProto<RqGeneral>(common.RequestId.H_PUT_REBORN_GENERAL, req.rqData.seqNum, req, true, sc, null);
    }
    
    /// <summary>
    /// Returns the growth cost of the next enhance for this quality, or -1 when the general is
    /// already at MAX_ENHANCE_TIMES.
    /// </summary>
    public int GetCurNeedGrowthValue( General ge, GeneralFinalInfo generalInfo)
    {
        if ((int)ge.enhanseTimes == GeneralProxy.MAX_ENHANCE_TIMES)
            return -1;

        general_growth generalGrowth = App.GDSMgr.Getgeneral_growth((int)ge.enhanseTimes + 1, generalInfo.quality);
        return generalGrowth.generl_gowth_need_value;
    }
    
    /// <summary>
    /// At MAX_EVOLVE_TIMES the out row is null and the result is false. Otherwise the out row is
    /// the next evolve step, and the result is true only when the enhance count equals that step's
    /// required growth level.
    /// </summary>
    public bool IsGeneralShouldEvolve(General ge, GeneralFinalInfo generalInfo, out general_evolve generalEvolve)
    {
        if ((int)ge.evolveTimes == GeneralProxy.MAX_EVOLVE_TIMES)
        {
            generalEvolve = null;
            return false;
        }
        
        generalEvolve = App.GDSMgr.Getgeneral_evolve((int)ge.evolveTimes + 1, generalInfo.quality);
        int generlRevolutionNeedGowthLevel = generalEvolve.generl_revolution_need_gowth_level;
        // An enhance count above the next evolve's requirement breaks the enhance-then-evolve
        // order the tables expect, so it throws instead of returning a value.
        if ((int)ge.enhanseTimes > generlRevolutionNeedGowthLevel)
        {
            throw new UnityException("More enhance before evolvement. " + ge.name);
        }
        
        return (int)ge.enhanseTimes == generlRevolutionNeedGowthLevel;
    }
    
    /// <summary>
    /// Marks the pending state so the GENERAL_INFO response posts GeneralEnhanceUpdated.
    /// </summary>
    public void EnhanceGeneral(string generalId)
    {
        RqGeneral req = RequestVO.Create<RqGeneral>();
        req.generalId = generalId;
        req.cityId = App.ProxyMgr.CityProxy.city.id;
        _requestState = RequestState.EnhanceAndEvolve;
        App.SocketMgr.SendProto<RqGeneral>(common.RequestId.H_PUT_ENHANCE_GENERAL, req.rqData.seqNum, req, true, null, null);
    }
    
    public void EvolveGeneral(string generalId)
    {
        RqGeneral req = RequestVO.Create<RqGeneral>();
        req.generalId = generalId;
        req.cityId = App.ProxyMgr.CityProxy.city.id;
        _requestState = RequestState.EnhanceAndEvolve;
        App.SocketMgr.SendProto<RqGeneral>(common.RequestId.H_PUT_ENVOLE_GENERAL, req.rqData.seqNum, req, true, null, null);
    }
    
    public void GetGeneralList()
    {
        RqCity req = RequestVO.Create<RqCity>();
        req.cityId = App.ProxyMgr.CityProxy.city.id;
        App.SocketMgr.SendProto<RqCity>(common.RequestId.H_GENERAL_LIST, req.rqData.seqNum, req, true, null, null);
    }  
    
    public void EngageGeneral(string type)
    {
        RqCity req = RequestVO.Create<RqCity>();
        req.cityId = App.ProxyMgr.CityProxy.city.id;
        App.SocketMgr.SendProto<RqCity>(common.RequestId.H_ENGAGE_GENERAL, req.rqData.seqNum, req, true, null, null);
    }
    
    /// <summary>
    /// The state and the general id must be set before sending, because the response handlers diff
    /// this general's skills to find the ones that rose.
    /// </summary>
    public void UpgradeGeneralUnit(string generalId)
    {
        _requestState = RequestState.Upgrading;
        RqGeneral req = RequestVO.Create<RqGeneral>();
        req.cityId = App.ProxyMgr.CityProxy.city.id;
        req.generalId = generalId;
        _currentUpgradingGeneralId = generalId;
        App.SocketMgr.SendProto<RqGeneral>(common.RequestId.H_UPGRADE_GENERAL, req.rqData.seqNum, req, true, null, null);
    }
    
    /// <summary>
    /// Each dictionary entry becomes one skill info: the key is the skill position and the value is
    /// the level amount sent to the server for that position.
    /// </summary>
    public void UpgradeGeneralSkill(string generalId, Dictionary<uint, uint> incrSkill)
    {
        _requestState = RequestState.SkillUpgrading;
        
        RqUpgradeGeneralSkill req = RequestVO.Create<RqUpgradeGeneralSkill>();
        req.generalId = generalId;
        
        foreach(KeyValuePair<uint, uint> kvp in incrSkill)
        {
            GeneralSkillInfo incr = new GeneralSkillInfo();
            incr.pos = kvp.Key;
            incr.level = kvp.Value;
            req.incrSkills.Add(incr);
        }
        App.SocketMgr.SendProto<RqUpgradeGeneralSkill>(common.RequestId.H_PUT_UPGRADE_GENERAL_SKILL, req.rqData.seqNum, req, true, null, null);
    }
    
    /// <summary>
    /// Returns the positions collected for this general and removes them, so a second call returns
    /// null until another upgrade adds more.
    /// </summary>
    public List<uint> GetUnlockedSkillsAndRemove(string generalId)
    {
        if(_newlyUnlockedSkills.ContainsKey(generalId))
        {
            List<uint> theList = _newlyUnlockedSkills[generalId];
            _newlyUnlockedSkills.Remove(generalId);
            return theList;
        }
        return null;
    }

    /// <summary>
    /// Keeps the previous list so an upgrade can be compared with it. The combo caches are cleared
    /// before the swap because combo results depend on owned levels and evolve counts.
    /// </summary>
    private void OnRpGeneralList(object vo)
    {
        RpGeneralList o = vo as RpGeneralList;
        RpGeneralList last = _generalList;

        ClearComboCache();
        _generalList = o;

        // After a level upgrade, any skill position whose level rose, or which did not exist
        // before, is recorded as newly unlocked for that general. Other responses only post
        // GeneralsReceived.
        if (_requestState == RequestState.Upgrading)
        {
            General oldGeneral = last.generalList.Find(g => g.id == _currentUpgradingGeneralId);
            General newGeneral = _generalList.generalList.Find(g => g.id == _currentUpgradingGeneralId);
            
            foreach (GeneralSkillInfo skillInfo in newGeneral.skillInfos)
            {
                GeneralSkillInfo oldSkillInfo = oldGeneral.skillInfos.Find(skl => skl.pos == skillInfo.pos);
                if (oldSkillInfo == null || oldSkillInfo.level < skillInfo.level)
                {
                    if(_newlyUnlockedSkills.ContainsKey(oldGeneral.id) == false)
                    {
                        _newlyUnlockedSkills.Add(oldGeneral.id, new List<uint>());
                    }
                    _newlyUnlockedSkills[oldGeneral.id].Add(skillInfo.pos);
                }
            }
            
            App.EventMgr.Post(EventId.GeneralUpgraded, null);
            App.EventMgr.Post(EventId.QuestsDataUpdated, null);
            _currentUpgradingGeneralId = null;
        }
        else
        {
            App.EventMgr.Post(EventId.GeneralsReceived, null);
        }
        
        // The state is reset before the flags are rebuilt, so a later unrelated response is not
        // mistaken for this request's reply.
        _requestState = RequestState.None;
        RefreshGeneralUpgradeFlag();
    }
    
    /// <summary>
    /// Replaces the matching general in the list with the server's copy. The upgraded general's old
    /// object is captured first, so the skill diff compares the old and new data.
    /// </summary>
    private void OnRpGeneralInfo(object vo)
    {
        RpGeneralInfo o = vo as RpGeneralInfo;
                
        General last = null;
        ClearComboCache();
        if(_generalList != null)
        {
            // Must run before the replacement loop; afterwards the list slot would already hold
            // the new object.
            last = _generalList.generalList.Find(g => g.id == _currentUpgradingGeneralId);
            for (int i = 0; i < _generalList.generalList.Count; i++)
            {
                if (_generalList.generalList [i].id == o.info.id)
                {
                    _generalList.generalList [i] = o.info;
                }
            }
        }
        
        // The pending state decides which events fire; with no pending request only the flags are
        // refreshed.
        switch (_requestState)
        {
            case RequestState.SkillUpgrading:
                App.EventMgr.Post(EventId.GeneralSkillUpgraded, null);
                App.EventMgr.Post(EventId.QuestsDataUpdated, null);
                break;
            
            case RequestState.Upgrading:
                General newGeneral = _generalList.generalList.Find(g => g.id == _currentUpgradingGeneralId);
                // The diff and its events need both the old and new copies of the upgraded
                // general; if either is missing, the upgrade events are not posted and the id
                // stays set.
                if (last != null && newGeneral != null)
                {
                    foreach (GeneralSkillInfo skillInfo in newGeneral.skillInfos)
                    {
                        GeneralSkillInfo oldSkillInfo = last.skillInfos.Find(skl => skl.pos == skillInfo.pos);
                        if (oldSkillInfo == null || oldSkillInfo.level < skillInfo.level)
                        {
                            if(_newlyUnlockedSkills.ContainsKey(last.id) == false)
                            {
                                _newlyUnlockedSkills.Add(last.id, new List<uint>());
                            }
                            _newlyUnlockedSkills[last.id].Add(skillInfo.pos);
                        }
                    }
                    
                    App.EventMgr.Post(EventId.GeneralUpgraded, null);
                    App.EventMgr.Post(EventId.QuestsDataUpdated, null);
                    _currentUpgradingGeneralId = null;
                }
                break;
            
            case RequestState.EnhanceAndEvolve:
                App.EventMgr.Post(EventId.GeneralEnhanceUpdated, null);
                break;
            
            default:
                break;
        }
        
        // Same reset-then-refresh order as in OnRpGeneralList.
        _requestState = RequestState.None;
        RefreshGeneralUpgradeFlag();
    }

    //NEW 显示逻辑
    public void AddOwnedGenerals(string generalId)
    {
        // Records the id in the player's key-value store, after which IsNew returns false for it.
        if (!DBWrapper.Contains(generalId))
            DBWrapper.Add(generalId, generalId);
    }

    /// <summary>
    /// A general counts as new until its id has been stored.
    /// </summary>
    public bool IsNew(string generalId)
    {
        return !DBWrapper.Contains(generalId);
    }
    
    /// <summary>
    /// Created on first use for the current player id and realm id, so stored ids are kept apart
    /// per player and realm. PlayerProxy.player must already be loaded.
    /// </summary>
    private SimpleKeyValueDBWrapper DBWrapper
    {
        get
        {
            if(dbWrapper == null)
            {
                PlayerProxy proxy = App.ProxyMgr.PlayerProxy;
                dbWrapper = SimpleKeyValueDBWrapper.CreateSpecific("message", proxy.player.id, proxy.player.realmId.ToString()); 
            }            
            return dbWrapper;
        }
    }

    /// <summary>
    /// Replaces the stored ids with the ids of every owned general, so none of them read as new. It
    /// does nothing until the wrapper has been created by an earlier use.
    /// </summary>
    public void UpdateGenerals()
    {
        if(dbWrapper != null)
        {
            dbWrapper.Clear();
            foreach (General g in _generalList.generalList)
            {
                DBWrapper.Add(g.id, g.id);
            }
        }
    }
		
		/// <summary>
		/// Builds a General from a unit group's hero fields and skill infos. No id is set, so it
		/// cannot be matched against the owned list by id.
		/// </summary>
		public static General CreateGeneralByUnitGroupInfo(UnitGroupInfo groupInfo)
		{
				General general = new General();
				general.name = groupInfo.hero_name;
				general.level = groupInfo.hero_level;
		    general.evolveTimes = (int)groupInfo.hero_evolve;
				general.enhanseTimes = (int)groupInfo.hero_enhance;
				general.finalLeaderShip = groupInfo.finalLeaderShip;
				general.skillInfos.AddRange(groupInfo.skillInfos);
				return general;
		}

    /// <summary>
    /// Returns a level 1 general with only a name and default values otherwise, for stat previews
    /// of an unowned general.
    /// </summary>
    public static General CreateOriginalGeneral(string generalName)
    {
        return new General(){ level = 1, name = generalName};
    }

    /// <summary>
    /// Both caches must be cleared together; otherwise per-name lists could hold combo objects that
    /// the per-id cache has dropped.
    /// </summary>
    private void ClearComboCache()
    {
        _combCache.Clear();
        _combCacheInfo.Clear();
    }

    /// <summary>
    /// Returns combos that list this general, evaluated against the owned list.
    /// </summary>
    public List<GeneralCombInfo> GetGeneralComboByName(string generalName)
    {
        List<GeneralCombInfo> currcombinfo = new List<GeneralCombInfo>();
        // A cache hit returns a new list with the cached entries, so callers can add or remove
        // entries without changing the cache; the combo objects themselves are shared.
        if (_combCache.ContainsKey (generalName))
        {
            currcombinfo.AddRange(_combCache [generalName]);
            return currcombinfo;
        }
        List<general_combo> general_combos = general_combo.Find (gcombo => {
            return gcombo.composition_general_condition.Contains(generalName);
        });

        List<GeneralCombInfo> combcache = new List<GeneralCombInfo> ();
        for (int i = 0; i < general_combos.Count; i++)
        {
            general_combo gcombo = general_combos [i];
            // Reuses a combo built for another general in the same cache lifetime, since its
            // result depends only on the owned list.
            if (_combCacheInfo.ContainsKey (gcombo.general_combo_id))
            {
                currcombinfo.Add(_combCacheInfo [gcombo.general_combo_id]);
                combcache.Add(_combCacheInfo [gcombo.general_combo_id]);
            }
            else
            {
                GeneralCombInfo combInfo = new GeneralCombInfo(gcombo);
                _combCacheInfo[gcombo.general_combo_id] = combInfo;
                currcombinfo.Add(combInfo);
                combcache.Add(combInfo);
            }
        }

        _combCache [generalName] = combcache;
        return currcombinfo;
    }

    /// <summary>
    /// Evaluates combos against a given squad instead of the owned list. It returns only combos
    /// whose required generals are all in the squad, each combo id at most once.
    /// </summary>
    public List<GeneralCombInfo> GetComboInfoBySquardGnerals(List<General> generals)
    {
        // A null squad gives an empty list rather than an exception.
        if (generals == null) return new List<GeneralCombInfo>();
        List<general_combo> allcombs = general_combo.Find (gcombo => {
            for (int i = 0; i < generals.Count; i++) 
            {
                var gnera = generals [i];
                string gnera_name = gnera.name;
                if(gcombo.composition_general_condition.Contains(gnera_name)) return true;
            }
            return false;
        });

        if (allcombs == null)
            return new List<GeneralCombInfo>();
        List<GeneralCombInfo> prepare_display_combos = new List<GeneralCombInfo>();

        List<int> had_combos = new List<int> ();
        for (int i = 0; i < allcombs.Count; i++)
        {
            GeneralCombInfo combinfo = new GeneralCombInfo(allcombs[i], generals);
            // Incomplete combos are dropped here, so effects shown for a squad always come from
            // combos that are fully present.
            if (combinfo.IsOK)
            {
                if(!had_combos.Contains(combinfo.gds.general_combo_id))
                {
                    prepare_display_combos.Add(combinfo);
                    had_combos.Add(combinfo.gds.general_combo_id);
                }
            }
        }
        return prepare_display_combos;
    }
}
