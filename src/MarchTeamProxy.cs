/*
 * Holds the client's copy of the player's march teams and answers questions about them: lookups,
 * squad power, march speed and time, status checks and whether a team may march. The list arrives
 * from the server through OnRpMarchTeamList, which replaces it wholesale and posts events for
 * status changes. Most queries read that shared field directly, so they should run only after a
 * first list has arrived. Requests to create, update, dismiss, recall or reconfigure a team only
 * send a message and do not touch the local list. Power and speed are built from GDS tables,
 * general info and buffs read through App.ProxyMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GDSKit;

public class MarchTeamProxy : Proxy
{
	/// <summary>
	/// Latest march team list from the server. It is replaced by OnRpMarchTeamList and by the
	/// marchTeamList setter, and read by nearly every query below.
	/// </summary>
	private proto_structs.RpMarchTeamList _marchTeamList;

	public MarchTeamProxy()
	{}
	
	/// <summary>
	/// Registering here and unregistering in DoDestroy keep exactly one subscription to the team
	/// list response for the proxy's lifetime.
	/// </summary>
	public override void DoInit()
	{
		RegisterNetworkHandlers();
	}
	
	public override void DoDestroy()
	{
		UnRegisterNetworkHandlers();
	}

	public void RegisterNetworkHandlers()
	{
		App.SocketMgr.AddListener(common.ResponseId.MARCH_TEAM_LIST, OnRpMarchTeamList);
	}

	public void UnRegisterNetworkHandlers()
	{
		App.SocketMgr.RmListener(common.ResponseId.MARCH_TEAM_LIST, OnRpMarchTeamList);
	}

	public proto_structs.MarchTeam GetMarchTeamById(string marchTeamId)
	{
		// Reads _marchTeamList without a null check, so the list must have been received first;
		// the first team whose id matches is returned.
		if (_marchTeamList.marchTeam != null) {
			return _marchTeamList.marchTeam.Find((mt)=>{
				return mt.marchTeamId == marchTeamId;
			});
		}
		return null;
	}

	public List<proto_structs.MarchTeam> GetAllMarchTeam(string cityId = null)
	{
		// A null or empty cityId is the only accepted value; any other city id raises an
		// exception.
		if (string.IsNullOrEmpty(cityId)) {
			return _marchTeamList.marchTeam;
		}
		else {
			throw new UnityException("we dont have the second city at this moment.");
		}
	}

	/// <summary>
	/// Linear search of the team's generals; the first one whose teamPosition equals pos wins, and
	/// null means that slot is empty.
	/// </summary>
	public static proto_structs.General GetMarchTeamGeneralByPos(proto_structs.MarchTeam mt, uint pos)
	{
		for (int i = 0; i < mt.generalList.Count; i++) {
			if (mt.generalList[i].teamPosition == pos) {
				return mt.generalList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Get the team located at specific position.
	/// </summary>
	/// <returns>return null if no team found.</returns>
	/// <param name="cityId">City identifier.</param>
	public proto_structs.MarchTeam GetTeamAtPos(uint pos, string cityId = null)
	{
		if (string.IsNullOrEmpty(cityId)) {
			if (_marchTeamList == null || _marchTeamList.marchTeam == null){
				return null;
			}
			foreach (var team in _marchTeamList.marchTeam) {
				if (team.position == pos) {
					// Sorts the stored team's generalList in place by slot, ascending.
					// GetGeneralSprNameByMarchTeam sorts the same list by quality instead, so its
					// order depends on which of the two ran last.
					team.generalList.Sort((a, b)=>{
						return a.teamPosition.CompareTo(b.teamPosition);
					});
					return team;
				}
			}
			return null;
		}
		else {
			throw new UnityException("we dont have the second city at this moment.");
		}
	}

	public proto_structs.MarchTeam GetMostPowerTeam()
	{
		// The first team seeds the result and later teams replace it only when their power is
		// strictly higher, so on a tie the earliest team in the list is kept. An empty list
		// returns null.
		proto_structs.MarchTeam mostRecentPowerMarchTeam = null;
		foreach (var marchTeam in _marchTeamList.marchTeam) {
			if (mostRecentPowerMarchTeam == null) {
				mostRecentPowerMarchTeam = marchTeam;
			}
			else if (marchTeam.power > mostRecentPowerMarchTeam.power) {
				mostRecentPowerMarchTeam = marchTeam;
			}
		}
		return mostRecentPowerMarchTeam;
	}

	public proto_structs.MarchTeam GetAvailableTeam()
	{
        // Returns the first team in list order that is idle and whose generals carry at least one
        // troop in total; this is the same test CanMarch uses, written inline.
        foreach (var marchTeam in _marchTeamList.marchTeam) {
            if (IsTeamInIdle(marchTeam.status) && marchTeam.generalList.Count > 0) {
                ulong totalQty = 0;
                foreach (var ge in marchTeam.generalList) {
                    totalQty += ge.unitQty;
                }
                if (totalQty > 0) {
                    return marchTeam;
                }
            }
        }

		return null;
	}

    // The Monster code in gds will directly use the unit type.
    // In this function we need to do a convertion from unit type to general.
    // For Example: 
    // Type = "Warrior Level 1" General name = he general name that is displayed on char screen.
    // unitType = "inf_sw1"
    public proto_structs.MarchTeam GetPVEEnemyTeam(string tileName, int x, int y, int tileLevel)
	{
        // The raid count on this tile picks one of three formation stages in turn: no record gives
        // stage 1, and raidTimes 4 gives 4 % 3 + 1 = 2.
        var record = App.ProxyMgr.RaidRecordProxy.GetRaidRecord((uint)x, (uint)y);
        int stage = 1;
        if (record != null) {
            stage = (int)record.raidTimes % 3 + 1;
        }

        var unitFormation = App.GDSMgr.Getpve_unitformation(tileName, tileLevel, stage);
        var formations = unitFormation.squad;
        var generals = new proto_structs.MarchTeam();
        int i = 0;
        foreach (var f in formations) {
            var ge = new proto_structs.General();
            // The squad entries are read by field name through reflection, so the GDS squad type
            // must have fields with exactly these names.
            var t = f.GetType();
            ge.name = t.GetField("general_name").GetValue(f).ToString();
            ge.level = (int)t.GetField("general_level").GetValue(f);
            ge.unitType = t.GetField("pvetroop_name").GetValue(f).ToString();   // This name is different from troop_stats name.
			ge.unitQty = ulong.Parse(t.GetField("pvetroop_quantity").GetValue(f).ToString());
			// Slots come from a separate positions array that is indexed in step with the squad
			// entries, so both must be the same length.
			ge.teamPosition = unitFormation.positions[i];
            generals.generalList.Add(ge);
            i++;
        }
        // Power is computed before the troop names are rewritten below, so the monster stats
        // lookup in GetSquadPower uses the full pvetroop name as its key.
        generals.power = GetPowerByMarchTeam(generals, true);

        foreach (var ge in generals.generalList) {
            string troopType = ge.unitType;
            // Drops the first four characters and the last one to get the unit type, then reads
            // the last character as a one-digit level; for a value like "abcdxyz3" the type
            // becomes "xyz" and unitLevel 3.
            ge.unitType = troopType.Substring(4, troopType.Length - 5);
            ge.unitLevel = int.Parse(troopType.Substring(troopType.Length - 1, 1));
        }

        return generals;
	}

    /// <summary>
    /// Builds the reward icons for a PVE target from its configuration. The config is also handed
    /// back through the out parameter so the caller does not need a second lookup.
    /// </summary>
    public List<DropItemVO> GetPVEDrops(string name, out pve_configuration config)
    {
        var res = new List<DropItemVO>();
        config = App.GDSMgr.Getpve_configuration(name);
        // Reads the fields display_icon1 through display_icon4 by reflection; empty entries are
        // skipped, so the result holds between zero and four items.
        for (int i = 1; i < 5; i++) {
            string drop = config.GetType().GetField("display_icon" + i).GetValue(config).ToString();
            if (!string.IsNullOrEmpty(drop)) {
                // A name ending in "_fragment" or "_general" is treated as a general; the part
                // before the first underscore is used as the general's name and as the key for its
                // quality.
                if (drop.EndsWith("_fragment")) {
                    var dropVo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                    var generalName = drop.Split('_')[0];
                    dropVo.mGeneralInfo.name = generalName;
                    dropVo.quality = App.ProxyMgr.GeneralProxy.GeneralFinalInfos[generalName].quality;
                    dropVo.isShowCount = false;
                    dropVo.style = DropItemVO.DropStyle.NoCount;
                    res.Add(dropVo);
                }
                else if (drop.EndsWith("_general")) {
                    var dropVo = new DropItemVO(DropItemVO.DropType.GENERAL);
                    var generalName = drop.Split('_')[0];
                    dropVo.mGeneralInfo.name = generalName;
                    dropVo.quality = App.ProxyMgr.GeneralProxy.GeneralFinalInfos[generalName].quality;
                    dropVo.isShowCount = false;
                    dropVo.style = DropItemVO.DropStyle.NoCount;
                    res.Add(dropVo);
                }
                else {
                    // Any other name is treated as an item icon; like the general cases it is
                    // shown without a count.
                    var dropVo = DropItemVO.GetItemIconDropItemVO(drop);
					dropVo.style = DropItemVO.DropStyle.NoCount;
                    res.Add(dropVo);
                }
            }
		}
        return res;
    }

    /// <summary>
    /// Team power is the plain sum of each general's squad power. isMonster chooses between the
    /// monster stats used for PVE enemies and the player's troop stats with buffs.
    /// </summary>
    public ulong GetPowerByMarchTeam(proto_structs.MarchTeam mt, bool isMonster)
    {
        ulong power = 0;
        foreach (var ge in mt.generalList) {
            ulong squadPower = GetSquadPower(mt, ge, isMonster);
			power += squadPower;
        }
        return power;
    }

    /// <summary>
    /// Works out six final troop stats for one squad and feeds them to a power formula. Monsters
    /// use monster_stats keyed by the full unit type and pass 0 as the external buff. Player squads
    /// use troop_stats keyed by type and level plus two buff sources.
    /// </summary>
    private ulong GetSquadPower(proto_structs.MarchTeam team, proto_structs.General ge, bool isMonster)
    {
        var geStat = general_stats.GetInstance(ge.name);
        var finalInfo = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(ge.name);

        bool isArcher = false;
        double troopAttack = 0;
        double troopDefense = 0;
		double troopLife = 0;
		double troopAttackSpeed = 0;
		double troopMoveSpeed = 0;
        double troopAttackRange = 0;

        if (isMonster) {
            // Whether a squad counts as archer depends only on the substring "archer" in its unit
            // type; this decides which power formula is used at the end.
            isArcher = ge.unitType.Contains("archer");
            var monsterStat = monster_stats.GetInstance(ge.unitType);

            troopAttack = App.GameFormula.CalculateTroopFinalAttack(monsterStat.attack, finalInfo.GetFinalAttack(ge.level, 
                ge.enhanseTimes, ge.evolveTimes), ge.level, ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_ATK, 
                SkillFinalInfoDef.TriggerCondition.ALL), 0);
            troopDefense = App.GameFormula.CalculateTroopFinalDefence(monsterStat.defense, finalInfo.GetFinalDefence(ge.level, 
                ge.enhanseTimes, ge.evolveTimes), ge.level, ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_DEF, 
                SkillFinalInfoDef.TriggerCondition.ALL), 0);
            troopLife = App.GameFormula.CalculateTroopFinalLife(monsterStat.life, finalInfo.GetFinalLife(ge.level, 
                ge.enhanseTimes, ge.evolveTimes), ge.level,
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_HP, SkillFinalInfoDef.TriggerCondition.ALL), 0);
            troopAttackSpeed = App.GameFormula.CalculateTroopFinalAttackSpeed(monsterStat.attack_speed, 0, ge.level, 
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_ATK_SPEED, SkillFinalInfoDef.TriggerCondition.ALL), 0);
            troopMoveSpeed = App.GameFormula.CalculateTroopFinalMoveSpeed(monsterStat.move, 0, ge.level, 
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_MOVE_SPEED, SkillFinalInfoDef.TriggerCondition.ALL), 0);
            troopAttackRange = App.GameFormula.CalculateTroopFinalRange(monsterStat.range, 0, ge.level, 
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_ATK_RANGE, SkillFinalInfoDef.TriggerCondition.ALL), 0);
        } 
        else {
            isArcher = ge.unitType.Contains("archer");
            var troopStat = troop_stats.GetInstance(ge.unitType, ge.unitLevel);
            // Each player stat adds two buffs: the troop buff for this unit type, queried with
            // "[*]", and a squad interaction buff that depends on the whole team.
            double equipmentAttack = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("attack", ge.unitType, team);
            troopAttack = App.GameFormula.CalculateTroopFinalAttack(troopStat.txt_attack, finalInfo.GetFinalAttack(ge.level, 
                ge.enhanseTimes, ge.evolveTimes), ge.level, ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_ATK, 
                SkillFinalInfoDef.TriggerCondition.ALL), App.ProxyMgr.BuffDataProxy.GetTroopAttackBuff(ge.unitType, "[*]") 
                + equipmentAttack);

            double equipmentDef = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("defense", ge.unitType, team);
            troopDefense = App.GameFormula.CalculateTroopFinalDefence(troopStat.txt_defense, finalInfo.GetFinalDefence(ge.level,
                ge.enhanseTimes, ge.evolveTimes), ge.level, ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_DEF, 
                    SkillFinalInfoDef.TriggerCondition.ALL), App.ProxyMgr.BuffDataProxy.GetTroopDefenceBuff(ge.unitType, "[*]") + equipmentDef);

            double equipmentLife = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("life", ge.unitType, team);
            troopLife = App.GameFormula.CalculateTroopFinalLife(troopStat.txt_life, finalInfo.GetFinalLife(ge.level, 
                ge.enhanseTimes, ge.evolveTimes), ge.level,
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_HP, SkillFinalInfoDef.TriggerCondition.ALL), 
                App.ProxyMgr.BuffDataProxy.GetTroopLifeBuff(ge.unitType, "[*]") + equipmentLife);

            double equipmentAttackSpeed = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("attack_speed", ge.unitType, team);
            troopAttackSpeed = App.GameFormula.CalculateTroopFinalAttackSpeed(troopStat.txt_attackspeed, 
                0, ge.level, ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_ATK_SPEED, SkillFinalInfoDef.TriggerCondition.ALL), 
                App.ProxyMgr.BuffDataProxy.GetTroopAttackSpeedBuff(ge.unitType, "[*]") + equipmentAttackSpeed);

            double equipmentMoveSpeed = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("speed", ge.unitType, team);
            troopMoveSpeed = App.GameFormula.CalculateTroopFinalMoveSpeed(troopStat.txt_movespeed, 0, ge.level, 
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_MOVE_SPEED, SkillFinalInfoDef.TriggerCondition.ALL), 
                App.ProxyMgr.BuffDataProxy.GetTroopMoveSpeedBuff(ge.unitType, "[*]") + equipmentMoveSpeed);

            double equipmentRange = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("range", ge.unitType, team);
            troopAttackRange = App.GameFormula.CalculateTroopFinalRange(troopStat.txt_range, 0, ge.level, 
                ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_ATK_RANGE, SkillFinalInfoDef.TriggerCondition.ALL), 
                App.ProxyMgr.BuffDataProxy.GetTroopRangeBuff(ge.unitType, "[*]") + equipmentRange);
        }
        // Both multipliers come from the GDS multiplier table; only the archer formula takes the
        // range multiplier.
        double rangeMul = multiplier.GetInstance("archer_range_multiplier").value;
        double generalMul = multiplier.GetInstance("squadpower_multiplier").value;

        if (isArcher) {
            // unitQty is narrowed to int for the formula, and the double result is truncated to
            // ulong.
            return (ulong)App.GameFormula.CalculateSquadPower1((int)ge.unitQty, ge.level, 
                troopLife, troopAttack, troopDefense, troopAttackSpeed, troopMoveSpeed, troopAttackRange, rangeMul, generalMul);
        }
        else {
            return (ulong)App.GameFormula.CalculateSquadPower2((int)ge.unitQty, ge.level, 
                troopLife, troopAttack, troopDefense, troopAttackSpeed, troopMoveSpeed, troopAttackRange, generalMul);
        }
    }

    /// <summary>
    /// Picks the icon of the team's leading general. The team's generalList is sorted in place as a
    /// side effect, so callers see the reordered list afterwards.
    /// </summary>
    public string GetGeneralSprNameByMarchTeam(proto_structs.MarchTeam mt)
    {
        if (mt == null || mt.generalList.Count == 0) {
            return null;
        }

        mt.generalList.Sort(CompareGeneral);

        // The sprite name is "gnr_icon_" plus the lowercased name of whichever general sorts
        // first.
        return "gnr_icon_" + mt.generalList[0].name.ToLower();
    }

    /// <summary>
    /// Sort order: higher GDS quality first, then higher level, then more current exp, then name
    /// ascending. Each of the first three results is negated to put the larger value first; for two
    /// generals of equal quality, level 30 comes before level 20.
    /// </summary>
    private int CompareGeneral(proto_structs.General a, proto_structs.General b)
    {
        int result;
        int aGeneralGdsQuality = App.GDSMgr.Getgeneral_stats(a.name).general_quality;
        int bGeneralGdsQuality = App.GDSMgr.Getgeneral_stats(b.name).general_quality;
        result = aGeneralGdsQuality.CompareTo(bGeneralGdsQuality);
        if (result != 0) {
            return -result;
        }

        result = a.level.CompareTo(b.level);
        if (result != 0) {
            return -result;
        }

        result = a.curexp.CompareTo(b.curexp);
        if (result != 0) {
            return -result;
        }

        return a.name.CompareTo(b.name);
    }

	/// <summary>
	/// Determines whether this instance can march specified mt.
	/// </summary>
	/// <returns>0 if the team can march; -1 if it is not idle; -2 if it has no troops.</returns>
	/// <param name="mt">Mt.</param>
	public int CanMarch(proto_structs.MarchTeam mt)
	{
		// The idle check runs first, so a team that is both busy and empty returns -1, not -2.
		if (!IsTeamInIdle(mt.status)) {
			return -1;
		}

        // Total troops over all generals; a team with no generals, or whose generals all carry
        // zero units, gives -2.
        ulong troopCount = 0;
        if (mt.generalList.Count > 0) {
         foreach (var ge in mt.generalList) {
            troopCount += ge.unitQty;
         }
        }
		if (troopCount == 0) {
			return -2;
		}

        return 0;
    }

	/// <summary>
	/// Determines whether this instance can march the specified mt with confirmation popup.
	/// </summary>
	/// <returns><c>true</c> if this instance can march specified mt otherwise <c>false</c>.</returns>
	/// <param name="mt">Mt.</param>
	public bool CanMarchWithConfirmation(proto_structs.MarchTeam mt)
	{
		bool can = false;
		if (mt != null) {
			// Goes through App.ProxyMgr.MarchTeamProxy rather than this instance, so it relies on
			// that being the registered proxy.
			int res = App.ProxyMgr.MarchTeamProxy.CanMarch(mt);
			if (res == 0) {
				can = true;
			}
			else if (res == -1) {
				App.GUIMgr.OpenConfirmation(DI18n.T("errors.marchteam_not_idle"), null);
			}
            else if (res == -2) {
				App.GUIMgr.OpenConfirmation(DI18n.T("errors.marchteam_is_empty"), null);
			}	
		}
		else {
            // With no team selected, the message depends on whether any idle team with troops
            // exists: if one does the player is told to pick a squad, otherwise that they have
            // none.
            if (App.ProxyMgr.MarchTeamProxy.GetAvailableTeam() != null) {
			    App.GUIMgr.OpenConfirmation(DI18n.T("popup.no_squad_selected"), null);
            }
            else {
                App.GUIMgr.OpenConfirmation(DI18n.T("popup.player-have-no-marchteam"), null);
            }
		}
		// Only a result of 0 returns true; each failure case has already opened its own popup.
		return can;
	}

	public proto_structs.MarchTeam GetDefenseTeam()
	{
		// An empty defense team id on the city means no defense team, so the lookup is skipped.
		string teamId = App.ProxyMgr.CityProxy.city.defenseTeamId;
		if (string.IsNullOrEmpty(teamId)) {
			return null;
		}
		
		proto_structs.MarchTeam team = GetMarchTeamById(App.ProxyMgr.CityProxy.city.defenseTeamId);
		return team;
	}

    /// <summary>
    /// Direct access to the stored response; a value set here replaces the list without the status
    /// comparison and events that OnRpMarchTeamList performs.
    /// </summary>
    public proto_structs.RpMarchTeamList marchTeamList
    {
        get
        {
            return _marchTeamList;
        }
        set
        {
            _marchTeamList = value;
        }
    }

	public int ActiveSquadCount
	{
		get
		{
			// Finds the Hall of War building by comparing its name with the lowercased enum name.
			var building = App.ProxyMgr.CityProxy.GetBuilding((b)=>{
				return b.name == BuildingType.HallofWar.ToString().ToLower();
			});
			// With no Hall of War, or one at level 0, no squads are usable; otherwise the count
			// comes from the GDS row for the building's level.
			if (building == null || building.level == 0) {
				return 0;
			}
			var config = App.GDSMgr.Getbuilding_hallofwar((int)building.level);
			int squadCount = config.squad_count;
			return squadCount;
		}
	}

    public int GetUnlockSquadBuildingLv(int squadCount)
    {
        // Collects every Hall of War row that grants exactly squadCount squads. The code indexes
        // the result without checking, so at least one row must match.
        var gds = GDSKit.building_hallofwar.Find((b)=>{
            if (b.squad_count == squadCount) return true;
            return false;
        });

        //get the lowest level building.
        gds.Sort((a,b) => { return a.hallofwar_lv.CompareTo(b.hallofwar_lv); });
        return gds[0].hallofwar_lv;
    }

	/// <summary>
	/// Sum of unitQty over every general in every team; it goes through GetAllMarchTeam, so it uses
	/// the single current city.
	/// </summary>
	public ulong AssingedTroopCount
	{
		get
		{
			ulong count = 0;
			var list = GetAllMarchTeam();
			foreach(var team in list) {
				foreach(var ge in team.generalList) {
					count += ge.unitQty;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Gets the defense team position.
	/// </summary>
	/// <returns>Return -1 if no defence team.</returns>
	public int GetDefenseTeamPosition()
	{
		var team = GetDefenseTeam();
		if (team != null) {
			return (int)team.position;
		}
		else {
			return -1;
		}
	}

	public bool IsGeneralInTeam(proto_structs.General general)
	{
		// Generals are matched by id, not by name or reference, so a General object built
		// separately still matches.
		foreach (var team in _marchTeamList.marchTeam) {
			if (team.generalList.Find((g)=>{
				return g.id == general.id;
			})!=null) {
				return true;
			}
		}
		return false;
	}

	#region Network Request

	/// <summary>
	/// Copies each configured slot into the request and sends it. The local list is not changed
	/// here; it only changes when a new team list response arrives or the setter is used.
	/// </summary>
	public void CreateMarchTeam(MarchTeamVO marchTeamVo)
	{
		proto_structs.RqCreateMarchTeam rq = RequestVO.Create<proto_structs.RqCreateMarchTeam>();
		rq.cityId = marchTeamVo.cityId;
		rq.position = marchTeamVo.position;
		for (int i = 0; i < marchTeamVo.teamConfiguration.Count; i++) {
			var teamConf = marchTeamVo.teamConfiguration[i];
			var general = new proto_structs.GeneralInMarchTeam();
			general.generalId = teamConf.generalId;
			general.unitLevel = teamConf.unitLevel;
			general.unitType = teamConf.unitType;
			general.unitQty = teamConf.unitQty;
			general.teamPosition = teamConf.teamPosition;
			rq.generalInMarchTeam.Add(general);
		}
		App.SocketMgr.SendProto(common.RequestId.H_CREATE_MARCH_TEAM, rq.rqData.seqNum, rq, true, null, null);
	}

	/// <summary>
	/// Same per-slot copy as CreateMarchTeam, but it targets an existing team by marchTeamId
	/// instead of a position. suc is passed to SendProto as its success callback.
	/// </summary>
	public void UpdateMarchTeam(MarchTeamVO marchTeamVo, SocketMgr.SuccessCallback suc = null)
	{
		proto_structs.RqUpdateMarchTeam rq = RequestVO.Create<proto_structs.RqUpdateMarchTeam>();
		rq.cityId = marchTeamVo.cityId;
		rq.marchTeamId = marchTeamVo.marchTeamId;
		for (int i = 0; i < marchTeamVo.teamConfiguration.Count; i++) {
			var teamConf = marchTeamVo.teamConfiguration[i];
			var general = new proto_structs.GeneralInMarchTeam();
			general.generalId = teamConf.generalId;
			general.unitLevel = teamConf.unitLevel;
			general.unitType = teamConf.unitType;
			general.unitQty = teamConf.unitQty;
			general.teamPosition = teamConf.teamPosition;
			rq.generalInMarchTeam.Add(general);
		}
		App.SocketMgr.SendProto(common.RequestId.H_UPDATE_MARCH_TEAM, rq.rqData.seqNum, rq, true, suc, null);
	}

	public void DismissGeneralInMarchTeam(MarchTeamVO marchTeamVo)
	{
		proto_structs.RqDismissGeneralInMarchTeam rq = RequestVO.Create<proto_structs.RqDismissGeneralInMarchTeam>();
		rq.cityId = marchTeamVo.cityId;
		rq.marchTeamId = marchTeamVo.marchTeamId;
		// Only the first configuration entry is read; it names the general to remove.
		rq.generalId = marchTeamVo.teamConfiguration[0].generalId;

		App.SocketMgr.SendProto(common.RequestId.H_DISMISS_GENERAL_IN_MARCH_TEAM, rq.rqData.seqNum, rq, true, null, null);
	}

	/// <summary>
	/// Sends the same request type as SetAutoRefillMarchTeam; only the operation argument tells the
	/// two actions apart.
	/// </summary>
	public void SetDefenceMarchTeam(MarchTeamVO marchTeamVo, proto_structs.MarchTeamOperation operation)
	{
		proto_structs.RqUpdateMarchTeamOperation rq = RequestVO.Create<proto_structs.RqUpdateMarchTeamOperation>();
		rq.cityId = marchTeamVo.cityId;
		rq.marchTeamId = marchTeamVo.marchTeamId;
		rq.operation = operation;
		App.SocketMgr.SendProto(common.RequestId.H_UPDATE_MARCH_TEAM_OPERATION, rq.rqData.seqNum, rq, true, null, null);
	}

	public void SetAutoRefillMarchTeam(MarchTeamVO marchTeamVo, proto_structs.MarchTeamOperation operation)
	{
		proto_structs.RqUpdateMarchTeamOperation rq = RequestVO.Create<proto_structs.RqUpdateMarchTeamOperation>();
		rq.cityId = marchTeamVo.cityId;
		rq.marchTeamId = marchTeamVo.marchTeamId;
		rq.operation = operation;
		App.SocketMgr.SendProto(common.RequestId.H_UPDATE_MARCH_TEAM_OPERATION, rq.rqData.seqNum, rq, true, null, null);
	}

	/// <summary>
	/// Returns true as soon as the request is sent, whatever the server answers.
	/// </summary>
	public bool RecallMarchTeam(string marchTeamId)
	{
		proto_structs.RqRecallMarchTeam rq = RequestVO.Create<proto_structs.RqRecallMarchTeam>();
		rq.marchTeamId = marchTeamId;
		App.SocketMgr.SendProto(common.RequestId.H_RECALL_MARCH_TEAM, rq.rqData.seqNum, rq, true, null, null);
		return true;
	}

	#endregion

	/// <summary>
	/// Swaps in the new list first, then compares each new team with the old team of the same id.
	/// Teams that have no old counterpart raise no per-team events.
	/// </summary>
	private void OnRpMarchTeamList(object vo)
	{
		var rp = vo as proto_structs.RpMarchTeamList;

		var oldTeamList = _marchTeamList;
		_marchTeamList = rp;
		foreach (var team in _marchTeamList.marchTeam) {
			proto_structs.MarchTeam oldTeam = null;
			if (oldTeamList != null) {
				oldTeam = oldTeamList.marchTeam.Find((obj)=>{
					return obj.marchTeamId == team.marchTeamId;
				});
			}
			if (oldTeam != null) {
				if (team.status != oldTeam.status) {
					// Any status change posts the team's position, so listeners can refresh that
					// slot.
					App.EventMgr.Post(EventId.MarchTeamStatUpdated, team.position);
				}
				// The battle sound plays only on entering battle: the new status counts as battle
				// (attack or defender) and the old one did not.
				if (IsTeamInBattle(team.status) && !IsTeamInBattle(oldTeam.status)) {
					App.SoundMgr.Play("se_map_battlebegin");
				}
			}
		}
		// Posted after every response, whether or not any team changed.
		App.EventMgr.Post(EventId.MarchTeamsReceived, null);
	}

	/// <summary>
	/// This function judge if this marchteam is in defending to other players.
	/// Defence related operation can be used only when team status is not attack and api action is defence related action.
	/// To judge if this team is attacking, please use IsTeamInBattle.
	/// </summary>
	/// <returns><c>true</c>, if team in in defend to players, <c>false</c> otherwise.</returns>
	/// <param name="teamStatus">Team status</param>
	public static bool IsTeamInDefenderBattle(proto_structs.MarchTeamStatus teamStatus)
	{
		bool res = false;
		// Only TEAM_DEFENDER_BATTLE returns true. Every known status is listed, and any status not
		// listed throws, so adding a status means updating all five classifiers.
		switch(teamStatus) {
		case proto_structs.MarchTeamStatus.TEAM_LOCKED:
		case proto_structs.MarchTeamStatus.TEAM_IDLE:
		case proto_structs.MarchTeamStatus.TEAM_MARCHING:
		case proto_structs.MarchTeamStatus.TEAM_MINING:
		case proto_structs.MarchTeamStatus.TEAM_REINFORCE:
		case proto_structs.MarchTeamStatus.TEAM_RETREAT:
		case proto_structs.MarchTeamStatus.TEAM_BATTLE:
		case proto_structs.MarchTeamStatus.TEAM_WAITING:
			res = false;
			break;
		case proto_structs.MarchTeamStatus.TEAM_DEFENDER_BATTLE:
			res = true;
			break;
		default:
			throw new NotImplementedException(teamStatus.ToString());
		}
		return res;
	}

	/// <summary>
	/// This function judge if this marchteam is in battle to other players.
	/// </summary>
	/// <returns><c>true</c>, if team in battle as attacker, <c>false</c> otherwise.</returns>
	/// <param name="teamStatus">Team status.</param>
	public static bool IsTeamInBattle(proto_structs.MarchTeamStatus teamStatus)
	{
		bool res = false;
		// Despite the summary, both TEAM_BATTLE and TEAM_DEFENDER_BATTLE return true here.
		switch(teamStatus) {
		case proto_structs.MarchTeamStatus.TEAM_LOCKED:
		case proto_structs.MarchTeamStatus.TEAM_IDLE:
		case proto_structs.MarchTeamStatus.TEAM_MARCHING:
		case proto_structs.MarchTeamStatus.TEAM_MINING:
		case proto_structs.MarchTeamStatus.TEAM_REINFORCE:
		case proto_structs.MarchTeamStatus.TEAM_RETREAT:
		case proto_structs.MarchTeamStatus.TEAM_WAITING:
			res = false;
			break;
		case proto_structs.MarchTeamStatus.TEAM_BATTLE:
		case proto_structs.MarchTeamStatus.TEAM_DEFENDER_BATTLE:
			res = true;
			break;
		default:
			throw new NotImplementedException(teamStatus.ToString());
		}
		return res;
	}

	public static bool IsTeamInFighting(proto_structs.MarchTeamStatus teamStatus)
	{
		bool res = false;
		// Like IsTeamInBattle but TEAM_WAITING also counts, so waiting teams are treated as
		// fighting.
		switch(teamStatus) {
		case proto_structs.MarchTeamStatus.TEAM_LOCKED:
		case proto_structs.MarchTeamStatus.TEAM_IDLE:
		case proto_structs.MarchTeamStatus.TEAM_MARCHING:
		case proto_structs.MarchTeamStatus.TEAM_MINING:
		case proto_structs.MarchTeamStatus.TEAM_REINFORCE:
		case proto_structs.MarchTeamStatus.TEAM_RETREAT:
			res = false;
			break;
		case proto_structs.MarchTeamStatus.TEAM_BATTLE:
		case proto_structs.MarchTeamStatus.TEAM_WAITING:
		case proto_structs.MarchTeamStatus.TEAM_DEFENDER_BATTLE:
			res = true;
			break;
		default:
			throw new NotImplementedException(teamStatus.ToString());
		}
		return res;
	}

	public static bool IsTeamInMarching(proto_structs.MarchTeamStatus teamStatus)
	{
		bool res = false;
		// Both TEAM_MARCHING and TEAM_RETREAT count as marching, since a retreating team is also
		// on the road.
		switch(teamStatus) {
		case proto_structs.MarchTeamStatus.TEAM_LOCKED:
		case proto_structs.MarchTeamStatus.TEAM_IDLE:
		case proto_structs.MarchTeamStatus.TEAM_MINING:
		case proto_structs.MarchTeamStatus.TEAM_REINFORCE:
		case proto_structs.MarchTeamStatus.TEAM_BATTLE:
		case proto_structs.MarchTeamStatus.TEAM_WAITING:
		case proto_structs.MarchTeamStatus.TEAM_DEFENDER_BATTLE:
			res = false;
			break;
		case proto_structs.MarchTeamStatus.TEAM_MARCHING:
		case proto_structs.MarchTeamStatus.TEAM_RETREAT:
			res = true;
			break;
		default:
			throw new NotImplementedException(teamStatus.ToString());
		}
		return res;
	}

	public static bool IsTeamInIdle(proto_structs.MarchTeamStatus teamStatus)
	{
		bool res = false;
		// Only TEAM_IDLE is idle; TEAM_LOCKED and every other status are not, which is what
		// CanMarch and GetAvailableTeam depend on.
		switch(teamStatus) {
		case proto_structs.MarchTeamStatus.TEAM_LOCKED:
		case proto_structs.MarchTeamStatus.TEAM_MARCHING:
		case proto_structs.MarchTeamStatus.TEAM_MINING:
		case proto_structs.MarchTeamStatus.TEAM_REINFORCE:
		case proto_structs.MarchTeamStatus.TEAM_RETREAT:
		case proto_structs.MarchTeamStatus.TEAM_BATTLE:
		case proto_structs.MarchTeamStatus.TEAM_WAITING:
		case proto_structs.MarchTeamStatus.TEAM_DEFENDER_BATTLE:
			res = false;
			break;
		case proto_structs.MarchTeamStatus.TEAM_IDLE:
			res = true;
			break;
		default:
			throw new NotImplementedException(teamStatus.ToString());
		}
		return res;
	}

	/// <summary>
	/// Bundles the team and march kind so the speed helpers below take one argument.
	/// </summary>
	private class SpeedQueryVO
	{
		public proto_structs.MarchTeam mt;
		public proto_structs.MarchType marchType;
		public proto_structs.MarchSubType subType;
		public SpeedQueryVO(proto_structs.MarchTeam mt, proto_structs.MarchType marchType, proto_structs.MarchSubType subType)
		{
			this.mt = mt;
			this.marchType = marchType;
			this.subType = subType;	
		}
	}

	/// <summary>
	/// Returns an empty string for no team; otherwise a formatted duration from distance and the
	/// team's speed for this kind of march.
	/// </summary>
	public string GetMarchTime(long distance, proto_structs.MarchTeam mt, proto_structs.MarchType marchType, proto_structs.MarchSubType subType, bool isSameCamp = true)
	{
		if (mt == null) {
			return string.Empty;
		}
        SpeedQueryVO query = new SpeedQueryVO(mt, marchType, subType);
		
		int speed =  GetMarchSpeed(query, isSameCamp);
		
		//Save second per tile.
		int avgTimePerTile = Mathf.CeilToInt(3600.0f * (float)distance / (float)speed + 2.0f);//2 is the convert constant.
		return TimeFormatter.FormatH2M2S2Trim(avgTimePerTile);
	}

    public int GetMarchSpeedForUI(proto_structs.MarchTeam mt)
    {
        // Uses a fixed spy march and a non-same-camp query, so the march buff falls back to
        // "neither", the skill condition is ALL and the other-camp buff is applied.
        return GetMarchSpeed(new SpeedQueryVO(mt, proto_structs.MarchType.SPY_MARCH, proto_structs.MarchSubType.CITYWALL_TILE_REINFORECE), false);
    }

    private int GetMarchSpeed(SpeedQueryVO query, bool isSampCamp)
	{
		if (AppEnv.MarchTimeVerbose) {
			DebugLogger.LogError("Start Calculate March Speed.");
		}
		// The team's base speed is scaled by 8. For another camp it is then multiplied by 1 plus
		// the "march_speed_other_camp" buff and rounded up; base 50 gives 400, and with a 0.25
		// buff 500.
		int baseFactor = GetMarchTeamSpeed(query);
		baseFactor *= 8;
		if (!isSampCamp) {
			baseFactor = (int)System.Math.Ceiling(baseFactor * (1.0 + App.ProxyMgr.BuffDataProxy.GetBuff("march_speed_other_camp")));
		}
        if (AppEnv.MarchTimeVerbose) {
			DebugLogger.LogError("End Calculate March Speed.");
		}
		return baseFactor;
	}

	private int GetMarchTeamSpeed(SpeedQueryVO query)
	{
        // Transport marches use a fixed speed of 50 and ignore their generals.
        if (query.marchType == proto_structs.MarchType.TRANSPORT_MARCH) {
            return 50;
        }
        // The march-type buff is looked up before the loop, so an attack march with an unsupported
        // subtype throws even when the team has no generals.
        double squadTypeBuff = GetMarchSpeedBuff(query.marchType, query.subType);

		//go through every general to figure out the speed of the slowest one.
		int slowestSpeed = -1;
		foreach (var ge in query.mt.generalList) {
			int squadSpeed = GetSquadSpeed(ge, query, squadTypeBuff);
			if (slowestSpeed < 0 || squadSpeed < slowestSpeed) {
				slowestSpeed = squadSpeed;
			}
        }
		// A team with no generals leaves slowestSpeed at -1, which is clamped to 0.
		return Math.Max(0, slowestSpeed);
	}

	/// <summary>
	/// Squad speed = ceil(base move speed * (1 + skill boost + combo boost + team interaction buff
	/// + march-type buff)); base 100 with boosts 0.1, 0, 0.05 and 0.1 gives 125.
	/// </summary>
	private int GetSquadSpeed(proto_structs.General ge, SpeedQueryVO query, double buff)
	{
		var squadGds = troop_stats.GetInstance(ge.unitType, ge.unitLevel);
		double generalSpeedBoost = GetGeneralSkillSpeedBoost(ge, query.marchType, query.subType);
		double generalComboBoost = GetGeneralComboSpeedBoost(ge, query.mt);
		double squadTeamBoost = App.ProxyMgr.BuffDataProxy.GetSquadAttrInteractionBuff("speed", ge.unitType, query.mt);

		double speedFormula = squadGds.txt_movespeed * (1.0 + generalSpeedBoost + generalComboBoost + squadTeamBoost + buff);
		int squadSpeed = (int)System.Math.Ceiling(speedFormula);
		return squadSpeed;
	}

	private double GetMarchSpeedBuff(proto_structs.MarchType marchType, proto_structs.MarchSubType subType)
	{
		// Attack marches pick their buff key by subtype, and any subtype other than PVE or PVP
		// throws. Mining and frontier fortress marches have their own keys, and all other types
		// use "neither".
		switch (marchType) {
		case proto_structs.MarchType.ATTACK_MARCH:
                if (subType == proto_structs.MarchSubType.PVE_MARCH) {
                    return App.ProxyMgr.BuffDataProxy.GetMarchSpeedBuff("pve_raiding");
                }
                else if (subType == proto_structs.MarchSubType.PVP_MARCH) {
                    return App.ProxyMgr.BuffDataProxy.GetMarchSpeedBuff("siege");
                }
                else {
                    throw new NotSupportedException();
                }
		case proto_structs.MarchType.MINING_MARCH:
                return App.ProxyMgr.BuffDataProxy.GetMarchSpeedBuff("resource_gathering");
		case proto_structs.MarchType.FRONTIER_FORTRESS_MARCH:
                return App.ProxyMgr.BuffDataProxy.GetMarchSpeedBuff("front_fortress_raid");
        default:
			return App.ProxyMgr.BuffDataProxy.GetMarchSpeedBuff("neither");
		}
	}

	private double GetGeneralSkillSpeedBoost(proto_structs.General ge, proto_structs.MarchType marchType, proto_structs.MarchSubType subType)
	{
		// The skill trigger condition starts as ALL and is narrowed only for the march kinds
		// listed; unmatched subtypes keep ALL.
		var condition = SkillFinalInfoDef.TriggerCondition.ALL;
		switch(marchType) {
		case proto_structs.MarchType.ATTACK_MARCH:
			if (subType == proto_structs.MarchSubType.PVE_MARCH) {
				condition = SkillFinalInfoDef.TriggerCondition.PVE_ATTACK;
			}
			else if (subType == proto_structs.MarchSubType.PVP_MARCH) {
				condition = SkillFinalInfoDef.TriggerCondition.CITY_PVP_ATTACK;
			}
			break;
		case proto_structs.MarchType.MINING_MARCH:
			if (subType == proto_structs.MarchSubType.RES_ATTACK_MARCH) {
				condition = SkillFinalInfoDef.TriggerCondition.RESOURCE_PVP;
			}
			break;
		case proto_structs.MarchType.FRONTIER_FORTRESS_MARCH:
			condition = SkillFinalInfoDef.TriggerCondition.CITY_PVP_ATTACK;
			break;
		default:
			break;
		}
        general_stats geGds = GDSKit.general_stats.GetInstance(ge.name);
        return ge.GetSkillBoost(SkillFinalInfoDef.EffectCode.INCREATE_MOVE_SPEED, condition);
	}

	/// <summary>
	/// Adds the speed bonus of every combo this general belongs to; combos the team does not fully
	/// contain add 0.
	/// </summary>
	private double GetGeneralComboSpeedBoost(proto_structs.General ge, proto_structs.MarchTeam mt) {
		double cb = 0.0;

		general_stats geGds = GDSKit.general_stats.GetInstance(ge.name);
		var combos = App.ProxyMgr.GeneralProxy.GetGeneralComboByName(ge.name);
		foreach (var comboGds in combos) {
			cb += CheckGeneralCombo(comboGds.gds, mt);
		}

		return cb;
	}

	private double CheckGeneralCombo(GDSKit.general_combo comboGDS, proto_structs.MarchTeam mt) {
		double bb = 0.0;
		
		List<int> buffs = new List<int>();
		int lvSum = 0;
		int evolveSum = 0;
		
		// Every general the combo requires must be in the team by name, otherwise the combo gives
		// nothing. Levels and evolve counts of those generals are summed, such as levels 10 and 15
		// giving lvSum 25.
		foreach (var name in comboGDS.composition_general_condition) {
			var ge = mt.generalList.Find((general)=>{return general.name == name;});
			if (ge == null) {
				return 0.0;
			}
			lvSum += ge.level;
			evolveSum += ge.evolveTimes;
		}
		
		// Condition type 1 compares the level sum, type 2 the evolve sum, and any other type
		// throws. Each condition met adds its effect, parsed as a buff id; with lvSum 25 a need of
		// 20 is met.
		foreach (var c in comboGDS.composition_effect_condition) {
			if (c.condition_type == 1) {
				if (lvSum >= c.condition_need) {
					buffs.Add(int.Parse(c.condition_effect));
				}
			}
			else if (c.condition_type == 2) {
				if (evolveSum >= c.condition_need) {
					buffs.Add(int.Parse(c.condition_effect));
				}
			}
			else {
				throw new NotSupportedException();
			}
		}
		
		// Only buffs whose type is "speed" contribute; their values are summed into the combo's
		// speed boost.
		foreach (var buffId in buffs) {
			buff_table buff = buff_table.GetInstance(buffId);
			if (buff.buff_type == "speed") {
				bb += buff.buff_value;
			}
		}
		
		return bb;
	}
}
