/*
 * Builds the starting data of a battle: the config, one attack skill per troop type, and the
 * squads of both sides, each with a commander and minion unit records. CreateInstance is the entry
 * point. It builds the skills first, because every unit creator attaches them. It then either
 * converts the server's group records or, when no record is given, assembles a fixed fictional
 * battle with preset squads, generals and a wall. Positions, faction ids and counter-restriction
 * tables come from the config, and this code also writes to it.
 */
using System;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

namespace V2
{
	public class Input
	{
		private delegate UnitData unitDataCreator(bool isCommander, int unitId);

		public const string CFG_FILE_PATH = "Assets/Resources/Battle/battle_cfg.json";

		public List<SquadData> squadArr = new List<SquadData>();
		public List<EffectData> effectArr = new List<EffectData>();
		public Dictionary<long, int> initialThreat = new Dictionary<long, int>();
		public BattleConfig cfg;
		public string attackerName;
		public string defenderName;
		public ulong timestamp;
		public bool isFiction;

		/// <summary>
		/// Whether each troop type charges its target; the archer types are the only ones that
		/// don't. CreateTroopSquadData reads this table, so an unknown type throws.
		/// </summary>
		private static Dictionary<string, bool> rushInfo = new Dictionary<string, bool>{
			{ "infantry", true },
			{ "pikeman", true },
			{ "cavalry", true },
			{ "archer", false },
			{ "pve_infantry", true },
			{ "pve_pikeman", true },
			{ "pve_cavalry", true },
			{ "pve_archer", false }
		};
		private static Dictionary<string, string> troopPrefabNameInfo = new Dictionary<string, string>{
			{ "infantry", "swordman_b" },
			{ "pikeman", "pikeman_b" },
			{ "cavalry", "cavalry_b" },
			{ "archer", "bowman_b" },
			{ "pve_infantry", "swordman_b" },
			{ "pve_pikeman", "pikeman_b" },
			{ "pve_cavalry", "cavalry_b" },
			{ "pve_archer", "bowman_b" },
		};
		
		/// <summary>
		/// Skill records built once by InitSkillData and shared by every unit of the matching troop
		/// type.
		/// </summary>
		private SkillData infantryAttack;
		private SkillData cavalryAttack;
		private SkillData pikemanAttack;
		private SkillData archerAttack;
		
		private static Dictionary<string, int> troopClassInfo;

		/// <summary>
		/// A null data means a fictional battle (isFiction true), and a null cfg is replaced by a
		/// default BattleConfig. A given config is used as is, so setting the counter-restriction
		/// map below changes the caller's object.
		/// </summary>
		public static Input CreateInstance(proto_structs.Battle data, BattleConfig cfg = null)
		{
			Input input = new Input ();
			if (cfg == null) {
				cfg = new BattleConfig();	
			}
			input.cfg = cfg;
			// Must run before any squad is built, because the unit creators add these skill
			// objects to each unit.
			input.InitSkillData (input.cfg);
			input.isFiction = null == data;
			if (data != null) {
				// The start time is multiplied by 1000, matching the millisecond server time used
				// for fictional battles.
				input.timestamp = data.startedAt * 1000;
                cfg.conterRestrictionMap = BattleConfig.conterRestrictionReal;
				for (int i = 0; i < data.attacker.groups.Count; i++) {
					proto_structs.UnitGroupInfo proto = data.attacker.groups[i];
					if (proto == null) {
						continue;
					}
					// The attacker group in slot pos gets squad id pos+1 and position index pos,
					// so slot 0 becomes squad 1 at index 0.
					input.squadArr.Add(input.CreateTroopSquadData(proto.pos+1, cfg.attackerFactionId, data.type, proto, cfg.squadInitialPosX[proto.pos], cfg.squadInitialPosY[proto.pos], cfg));
				}
				for (int i = 0; i < data.defender.groups.Count; i++) {
					proto_structs.UnitGroupInfo proto = data.defender.groups[i];
					if (proto == null) {
						continue;
					}
					// The defender slot pos gets id pos+101 and position index pos+5, so slot 0
					// becomes squad 101 at index 5; the position arrays must hold entries for both
					// sides.
					input.squadArr.Add(input.CreateTroopSquadData(proto.pos+101, cfg.defenderFactionId, data.type, proto, cfg.squadInitialPosX[proto.pos+5], cfg.squadInitialPosY[proto.pos+5], cfg));
				}
				if (data.defender.wall_hp > 0) {
					// A wall squad with id 10000 at (1400, 0) is added only when the defender has
					// wall hit points.
					input.squadArr.Add(input.CreateWallSquadData(10000, 1400f, 0f, (int)data.defender.wall_hp));
				}
                if (data.type == BattleType.BATTLE_TYPE_PRIVATE_RAID) {
                    input.attackerName = data.attacker_name;
                    // In private raids the defender name comes from a localization key instead of
                    // the record.
                    input.defenderName = DI18n.T("pvetile.pvetile1.name");
                } else {
                    input.attackerName = data.attacker_name;
                    input.defenderName = data.defender_name;
                }
			} else {
                cfg.conterRestrictionMap = BattleConfig.conterRestrictionFTE;
				// battle data to show a fiction battle

				// must use svr timestamp, must ensure svr time have synchronized
				input.timestamp = (ulong)App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;

				// Attackers are cavalry, three archer squads and cavalry, with 778 units each; the
				// defenders below have 485 units each. The ids 1-5 and 101-105 choose the position
				// slots in CreateFTESquadData.
				input.squadArr.Add(input.CreateFTECavalrySquad(input.cfg, 1, cfg.attackerFactionId, 778));
				input.squadArr.Add(input.CreateFTEArcherSquad(input.cfg, 2, cfg.attackerFactionId, 778));
				input.squadArr.Add(input.CreateFTEArcherSquad(input.cfg, 3, cfg.attackerFactionId, 778));
				input.squadArr.Add(input.CreateFTEArcherSquad(input.cfg, 4, cfg.attackerFactionId, 778));
				input.squadArr.Add(input.CreateFTECavalrySquad(input.cfg, 5, cfg.attackerFactionId, 778));

				input.squadArr.Add(input.CreateFTEInfantrySquad(input.cfg, 101, cfg.defenderFactionId, 485));
				input.squadArr.Add(input.CreateFTECavalrySquad(input.cfg, 102, cfg.defenderFactionId, 485));
				input.squadArr.Add(input.CreateFTECavalrySquad(input.cfg, 103, cfg.defenderFactionId, 485));
				input.squadArr.Add(input.CreateFTECavalrySquad(input.cfg, 104, cfg.defenderFactionId, 485));
				input.squadArr.Add(input.CreateFTEInfantrySquad(input.cfg, 105, cfg.defenderFactionId, 485));

                // Generals are assigned by list index: indexes 0-4 are the attacker squads and 5-9
                // the defenders, in the order added above. Reordering the Adds changes which squad
                // gets which general.
                input.squadArr[0].general_name = "Alisdair";
				input.squadArr[0].general_level = 100;
				input.squadArr[0].general_evolveTimes = 5;
				input.squadArr[1].general_name = "Valysca";
				input.squadArr[1].general_level = 100;
				input.squadArr[1].general_evolveTimes = 5;
				input.squadArr[2].general_name = "Alisdair";
				input.squadArr[2].general_level = 100;
				input.squadArr[2].general_evolveTimes = 5;
				input.squadArr[3].general_name = "Valysca";
				input.squadArr[3].general_level = 100;
				input.squadArr[3].general_evolveTimes = 5;
				input.squadArr[4].general_name = "Alisdair";
				input.squadArr[4].general_level = 100;
				input.squadArr[4].general_evolveTimes = 5;

				input.squadArr[5].general_name = "Sagard";
				input.squadArr[5].general_level = 100;
				input.squadArr[5].general_evolveTimes = 5;
				input.squadArr[6].general_name = "Griff";
				input.squadArr[6].general_level = 100;
				input.squadArr[6].general_evolveTimes = 5;
				input.squadArr[7].general_name = "Jarrett";
				input.squadArr[7].general_level = 100;
				input.squadArr[7].general_evolveTimes = 5;
				input.squadArr[8].general_name = "Sarka";
				input.squadArr[8].general_level = 100;
				input.squadArr[8].general_evolveTimes = 5;
				input.squadArr[9].general_name = "Boris";
				input.squadArr[9].general_level = 100;
				input.squadArr[9].general_evolveTimes = 5;

				// prepare arrow toward to wall, so damage will be 0
				input.squadArr.Add(input.CreateWallSquadData(10000, 1400f, 0f, 10000000));

				input.attackerName = "ATTACKER";
				input.defenderName = "DEFENDER";
			}
			return input;
		}

		private SquadData CreateTroopSquadData(int id, int factionId, proto_structs.BattleType btp, proto_structs.UnitGroupInfo proto, float posX, float posY, BattleConfig cfg) {
			SquadData squad = new SquadData();
			squad.id = id;
			squad.type = SquadType.TROOP_SQUAD;
			squad.factionId = factionId;
			squad.general_name = proto.hero_name;
			squad.general_level = proto.hero_level;
			squad.general_evolveTimes = proto.hero_evolve;
			// Only the defender of a private raid is treated as a monster group; its troop type
			// comes from the monster stats table instead of unit_name.
			bool isPveAttack = (btp == proto_structs.BattleType.BATTLE_TYPE_PRIVATE_RAID && factionId == cfg.defenderFactionId)?true:false; 
			string troopTypeStr;
			int troopLevel;
			// Stats arrive scaled by 10000; life 1500000 gives 150 health per unit.
			double totalHealth = proto.life / 10000d;
			double atk;
			double atk_speed;
			double def;
			double atk_radius = proto.range / 10000d;
			double move_speed = proto.move_speed / 10000d;
			atk = proto.attack / 10000d;
			def = proto.defense / 10000d;
			atk_speed = proto.attack_speed / 10000d;
			troopTypeStr = proto.unit_name;
			troopLevel = proto.unit_level;
			if (isPveAttack) {
				GDSKit.monster_stats stats = GDSKit.monster_stats.GetInstance(proto.unit_name);
				troopTypeStr = stats.monster_type;
			}
            double unitHP = totalHealth;
            // The unit count must be positive. Squad health is per-unit health times count, so 150
            // health across 200 units gives 30000.
            Utils.Assert(proto.unit_qty > 0, string.Empty);
            double totalHP = unitHP * proto.unit_qty;
            squad.hp = totalHP;
            squad.unit_hp = unitHP;
			squad.atk_radius = atk_radius;
			squad.move_speed = move_speed;
			squad.atk = atk;
			squad.def = def;
			// Attack speed is stored as 1000/value: attack_speed 20000 gives 2.0 here and 500 on
			// the squad. The unit creator receives the 2.0 and inverts it the same way, so squad
			// and units agree.
			squad.atk_speed = 1000/atk_speed;
			squad.troop_type_str = troopTypeStr;
			squad.troop_level = troopLevel;
			squad.x = posX;
			squad.y = posY;
			// Throws if the troop type, which may be a monster type, is missing from rushInfo.
			squad.willRush = rushInfo[troopTypeStr];

			//number of squad's unit will be limited to no more than cfg.squadMinionCount
			int minionCount = Math.Min(cfg.squadMinionCount, cfg.UnitNumeric2LogicNumber((int)proto.unit_qty));
			// The commander reuses the squad id. Minions get id·1000 plus a 1-based index, so
			// squad 3 has minions 3001, 3002 and so on, and squad 101 starts at 101001. Every unit
			// carries per-unit health, not the squad total.
			squad.commanderData = this.CreateTroopUnitData(id, true, (factionId==cfg.attackerFactionId)?true:false, troopTypeStr, (float)atk, (float)def, (float)totalHealth, (float)atk_speed, (float)move_speed, (float)atk_radius);
			for (int i = 0; i < minionCount; i++) {
				int minionId=id*1000+(i+1);
				squad.minionData.Add(this.CreateTroopUnitData(minionId, false, (factionId==cfg.attackerFactionId)?true:false, troopTypeStr, (float)atk, (float)def, (float)totalHealth, (float)atk_speed, (float)move_speed, (float)atk_radius));
			}
			return squad;
		}
		
		/// <summary>
		/// Wall squads have no commander or minions. The faction comes from the instance's cfg
		/// field, so that field must be set before this is called.
		/// </summary>
		private SquadData CreateWallSquadData(int id, float posX, float posY, int hp) {
			SquadData squad = new SquadData();
			squad.id = id;
			squad.troop_type_str = "wall";
			squad.type = SquadType.WALL_SQUAD;
			squad.factionId = cfg.defenderFactionId;
			squad.hp = hp;
			squad.def = 0;
			squad.x = posX;
			squad.y = posY;
			return squad;
		}

		private UnitData CreateTroopUnitData(int id, bool isCommander, bool isAttacker, string troop_type_str, float atk, float def, float hp, float atk_spd, float move_spd, float atk_radius) {
			UnitData unit = new UnitData();
			unit.unit_id = id;
			unit.is_commander = isCommander;
			unit.is_attacker = isAttacker;
			unit.atk = atk;
			unit.def = def;
			unit.hp = hp;
			// Inverts the attack speed it receives, in the same way CreateTroopSquadData does for
			// the squad.
			unit.atk_speed = 1000/atk_spd;
			// Top speed is 20% above normal speed, so 50 gives 60.
			unit.max_move_speed = move_spd*1.2f;
			unit.move_speed = move_spd;
			unit.atk_radius = atk_radius;
			unit.prefab_name = troopPrefabNameInfo[troop_type_str];
			// Only the four base troop types are handled; any other string, including the pve
			// types, throws.
			switch(troop_type_str) {
			case "infantry":
				unit.seperateDesire = cfg.flockSeperateDesire_Swordman;
				unit.skillDataList.Add(infantryAttack);
				break;
			case "pikeman":
				unit.seperateDesire = cfg.flockSeperateDesire_Pikeman;
				unit.skillDataList.Add(pikemanAttack);
				break;
			case "cavalry":
				unit.seperateDesire = cfg.flockSeperateDesire_Cavalry;
				unit.skillDataList.Add(cavalryAttack);
				break;
			case "archer":
				unit.seperateDesire = cfg.flockSeperateDesire_Bowman;
				unit.skillDataList.Add(archerAttack);
				break;
			default:
				throw new Exception();
			}
			return unit;
		}

		/// <summary>
		/// One instant-damage effect record is shared by the three melee skills and the arrow, so
		/// changing it changes all of them. Each performTime lookup throws if the config lacks that
		/// troop key.
		/// </summary>
		private void InitSkillData(BattleConfig cfg) {
			infantryAttack = new SkillData();
			infantryAttack.performTime = cfg.troopAtkAnimScalaDuration["infantry"];
			infantryAttack.targetType = SkillData.TargetType.SINGLE_UNIT;
			infantryAttack.castTime = 0;
			infantryAttack.cooldownTime = 0.5f;
			infantryAttack.isNeedFace = true;
			EffectData eftInstantDamageData = new EffectData ();
			eftInstantDamageData.imp = EffectData.EffectImp.INSTANT_DAMAGE;
			infantryAttack.effectDataList.Add (eftInstantDamageData);

			cavalryAttack = new SkillData();
			cavalryAttack.performTime = cfg.troopAtkAnimScalaDuration["cavalry"];
			cavalryAttack.targetType = SkillData.TargetType.SINGLE_UNIT;
			cavalryAttack.castTime = 0;
			cavalryAttack.cooldownTime = 0.5f;
			cavalryAttack.isNeedFace = true;
			cavalryAttack.effectDataList.Add (eftInstantDamageData);

			pikemanAttack = new SkillData();
			pikemanAttack.performTime = cfg.troopAtkAnimScalaDuration["pikeman"];
			pikemanAttack.targetType = SkillData.TargetType.SINGLE_UNIT;
			pikemanAttack.castTime = 0;
			pikemanAttack.cooldownTime = 0.5f;
			pikemanAttack.isNeedFace = true;
			pikemanAttack.effectDataList.Add (eftInstantDamageData);

			// Archers deal no damage on cast. Their skill spawns an arrow missile that carries the
			// shared instant-damage effect and applies it on landing. Their cooldown is 1.5,
			// against 0.5 for the other troops.
			archerAttack = new SkillData();
			archerAttack.performTime = cfg.troopAtkAnimScalaDuration["archer"];
			archerAttack.recoverTimePercent = 0.6f;
			archerAttack.targetType = SkillData.TargetType.SINGLE_UNIT;
			archerAttack.castTime = 0;
			archerAttack.cooldownTime = 1.5f;
			archerAttack.isNeedFace = true;

			EffectData eftCreateMisslesData = new EffectData();
			eftCreateMisslesData.imp = EffectData.EffectImp.CREATE_MISSLE;
			eftCreateMisslesData.datas = new object[1];
			
			MissleBaseData arrow = new MissleBaseData();
			arrow.heightFactor = cfg.arrowHeightFactor;
			// Arrow speed is drawn once per Input, so every archer in the battle shares it.
			arrow.initialSpeed = UnityEngine.Random.Range(cfg.arrowSpeedMin, cfg.arrowSpeedMax);
			arrow.prefabName = "arrow";
			arrow.scaleFactor = 0.15f;
			arrow.initialZ = 30;
			arrow.maxTravel = 450;
			arrow.eftDataList.Add(eftInstantDamageData);
			
			eftCreateMisslesData.datas[0] = arrow;
			archerAttack.effectDataList.Add(eftCreateMisslesData);
		}

		private SquadData CreateFTEInfantrySquad(BattleConfig cfg, int id, int factionId, int unitCount)
		{
			// Preset squads get hard-coded stats and troop level 5. troop_type_str is set here
			// because CreateFTESquadData does not set it.
			SquadData sd = CreateFTESquadData("tex_battle_army_infantry", id, factionId, 472, 100, cfg.flockSeperateDesire_Swordman, 90, 1.4285715f, 51, 35, true, "swordman_b", infantryAttack, cfg.squadMinionCount, unitCount);
			sd.troop_type_str = "infantry";
			sd.troop_level = 5;
			return sd;
		}

		private SquadData CreateFTEPikemanSquad(BattleConfig cfg, int id, int factionId, int unitCount)
		{
			SquadData sd = CreateFTESquadData("tex_battle_army_pikeman", id, factionId, 431, 100, cfg.flockSeperateDesire_Pikeman, 90, 1.4285715f, 58, 27, true, "pikeman_b", pikemanAttack, cfg.squadMinionCount, unitCount);
			sd.troop_type_str = "pikeman";
			sd.troop_level = 5;
			return sd;
		}

		private SquadData CreateFTECavalrySquad(BattleConfig cfg, int id, int factionId, int unitCount)
		{
			SquadData sd = CreateFTESquadData("tex_battle_army_cavalry", id, factionId, 359, 100, cfg.flockSeperateDesire_Cavalry, 135, 1.4285715f, 70, 23, true, "cavalry_b", cavalryAttack, cfg.squadMinionCount, unitCount);
			sd.troop_type_str = "cavalry";
			sd.troop_level = 5;
			return sd;
		}

		private SquadData CreateFTEArcherSquad(BattleConfig cfg, int id, int factionId, int unitCount)
		{
			// Archers differ from the other presets: attack radius 1500 instead of 100, and they
			// don't rush.
			SquadData sd = CreateFTESquadData("tex_battle_army_archer", id, factionId, 303, 1500, cfg.flockSeperateDesire_Bowman, 60, 0.8333333f, 52, 14, false, "bowman_b", archerAttack, cfg.squadMinionCount, unitCount);
			sd.troop_type_str = "archer";
			sd.troop_level = 5;
			return sd;
		}

		private SquadData CreateFTESquadData(string materialName, int id, int factionId, float hp, float radius, float sepDesire, float speed, float atkSpeed, int atk, int def, bool willRush, string prefabName, SkillData skd, int minionNumber, int unitCount)
		{
			SquadData sd = new SquadData ();
			sd.id = id;
			sd.type = SquadType.TROOP_SQUAD;
			sd.factionId = factionId;
			// Squad health is unit count times per-unit health: 778 cavalry at 359 each give
			// 279302.
			sd.hp = unitCount * hp;
			sd.unit_hp = hp;
			sd.atk_radius = radius;
			sd.move_speed = speed;
			// Unlike the proto path, the attack speed here is stored as given, not inverted.
			sd.atk_speed = atkSpeed;
			sd.atk = atk;
			sd.def = def;
			// Ids above 100 are defenders: 101 maps to position index 5 and 105 to index 9.
			// Attacker ids 1-5 map to indexes 0-4.
			if (id > 100) {
				sd.x = cfg.squadInitialPosX [id - 101 + 5];
				sd.y = cfg.squadInitialPosY [id - 101 + 5];
			} else {
				sd.x = cfg.squadInitialPosX [id - 1];
				sd.y = cfg.squadInitialPosY [id - 1];
			}
			sd.willRush = willRush;

			// The closure captures this call's stats, so the commander and minions get identical
			// values and differ only by id and commander flag. Unit attack speed is copied from
			// the squad.
			unitDataCreator unitDataCreator = delegate(bool isCommander, int unitId) {
				UnitData unit = new UnitData ();
				unit.unit_id = unitId;
				unit.atk = atk;
				unit.def = def;
				unit.hp = hp;
				unit.max_move_speed = speed * 1.2f;
				unit.atk_speed = (float)sd.atk_speed;
				unit.move_speed = speed;
				unit.atk_radius = radius;
				unit.is_commander = isCommander;
				unit.materialName_legacy = materialName;
				unit.is_attacker = factionId == cfg.attackerFactionId;
				unit.seperateDesire = sepDesire;
				unit.skillDataList.Add (skd);
				unit.prefab_name = prefabName;
				return unit;
			};
			sd.commanderData = unitDataCreator (true, id);

			// The minion count is recomputed from health over unit health, which is the unit count
			// (778 for the attacking cavalry), and is capped by cfg.squadMinionCount.
			minionNumber = Math.Min(cfg.squadMinionCount, cfg.UnitNumeric2LogicNumber((int)(sd.hp/sd.unit_hp)));
			for (int i = 0; i < minionNumber; i++) {
				sd.minionData.Add (unitDataCreator(false, id * 1000 + (i + 1)));
			}
			return sd;
		}
	}
}
