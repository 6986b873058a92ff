/*
 * Turns server report and mail data into view models for the mail UI. BattleReport walks each
 * battle in a ReportContent and builds one BattleReportRoundInfo per battle, with a
 * BattleReportSideInfo for each side that also derives per-position losses. It compares sides with
 * the local player's id to set the win and hijack flags. MailVo holds one mail's header fields
 * plus its separately assigned mail or report content, and answers read, claim, deletion and
 * summary questions.
 */
using System;

/// <summary>
/// Battle report.
/// </summary>
public class BattleReportSideInfo
{
	public string playerId;
	public string playerName;
	public uint playerCamp;
	public string playerIcon;
	public int teamPower;
	public uint playerLvl;
	public string allianceId;
	public string allianceFlag;
	public string allianceTag;
 
	public Coord coord;

 
	public bool pvePoint;
	public string pveName;
	public uint pveLeve;

	//资源点类型
	public proto_structs.ResourceType resourceType;
	public uint resourceLevel;
	public bool isResource= false;

	public System.Collections.Generic.List<proto_structs.UnitGroupInfo> orgInfos;
	public System.Collections.Generic.List<proto_structs.UnitGroupInfo> hurtInfos;
	
	/// <summary>
	/// Copies the side's identity and builds hurtInfos from troopInfo.groups. Each position's loss
	/// is its original quantity minus the remaining quantity with the same pos in remains; for
	/// example, 500 sent and 320 remaining gives 180. A position with no remains entry counts its
	/// whole quantity as lost. remains must not be null.
	/// </summary>
	public BattleReportSideInfo (string id, string name, uint camp, string playerIco, uint level, int power, Coord cityCoord, 
		string plAllianceId, string plAllianceFlag, string plAllianceTag,
		bool isPvePoint, string peName, uint  peLevel,proto_structs.TroopInfo troopInfo,
		System.Collections.Generic.List<proto_structs.SimpleUnit> remains
		)
	{
		playerId = id;
		playerName = name;
		playerCamp = camp;
		
		allianceId = plAllianceId;
		allianceFlag = plAllianceFlag;
		allianceTag = plAllianceTag;
		
		pvePoint = isPvePoint;
		pveName = peName;
		pveLeve = peLevel;
		
		playerIcon = playerIco;
		playerLvl = level;
		
		teamPower = power;
		
		coord = cityCoord;
		
		// orgInfos is the same list object as troopInfo.groups, not a copy.
		orgInfos = troopInfo.groups;
		
		hurtInfos = new System.Collections.Generic.List<proto_structs.UnitGroupInfo>();
		
		foreach (var orgInfo in troopInfo.groups)
		{
			var newHurtInfo = new proto_structs.UnitGroupInfo();
			
			newHurtInfo.pos = orgInfo.pos;
			newHurtInfo.unit_level = orgInfo.unit_level;
			newHurtInfo.unit_name = orgInfo.unit_name;
			newHurtInfo.unit_qty = orgInfo.unit_qty;
			
			var remainSU = remains.Find( (su)=> {return su.pos == orgInfo.pos;});
			if( remainSU != null){
				newHurtInfo.unit_qty -= remainSU.quantity;
			}
			
			hurtInfos.Add( newHurtInfo);
		}
		
		
	}
	
	/// <summary>
	/// Marks the side as a resource point; isResource stays false unless this is called.
	/// </summary>
	public void SetResource(proto_structs.ResourceType _resourceType, uint _resourceLevel)
	{
		isResource = true;
		resourceType = _resourceType;
		resourceLevel = _resourceLevel;
	}

}



public class BattleReportRoundInfo
{
	public BattleReportSideInfo attacker;
	public BattleReportSideInfo defender;
	
	public bool isWin;
}


/// <summary>
/// Battle report.
/// </summary>
public class BattleReport
{
	public System.Collections.Generic.List<BattleReportRoundInfo>  roundList;

	public proto_structs.HijackInfo hijackInfo;
	public uint featsAttacker;
	public uint featsDefender;

	
	public ulong battleTime;
	public bool isHijacked = false;

	public bool isPlaceFlagFailed=false;
	public proto_structs.PlacedFlagStatus placedFlagStatus;

	/// <summary>
	/// Header fields come from the last battle in battleList, so the list needs at least one entry
	/// or indexing Count - 1 throws.
	/// </summary>
	public BattleReport (proto_structs.ReportContent content)
	{
		 isHijacked = false;
		hijackInfo =content.battleReportContent.battleList[content.battleReportContent.battleList.Count - 1].hijackInfo;
		featsAttacker=content.battleReportContent.battleList[content.battleReportContent.battleList.Count - 1].attackerGetFeats;
		featsDefender=content.battleReportContent.battleList[content.battleReportContent.battleList.Count - 1].defenderGetFeats;
		battleTime =content.battleReportContent.battleList[content.battleReportContent.battleList.Count - 1].startedAt;

		isPlaceFlagFailed=content.battleReportContent.isPlacedFlagFailed;
		placedFlagStatus=content.battleReportContent.placedFlagStatus;

		var absenteeList = content.battleReportContent.absenteeList;
		// isHijacked ends true if the local player's id is in absenteeList or, in the loop below,
		// is the defender of any battle.
		for(int i = 0; i < absenteeList.Count; i++)
		{
			if(absenteeList[i] == App.ProxyMgr.PlayerProxy.playerId)
			{
				isHijacked = true;
			}
		}
		
		roundList = new System.Collections.Generic.List<BattleReportRoundInfo>();
		
		for(int i=0 ; i< content.battleReportContent.battleList.Count ; ++i)
		{
			var battle = content.battleReportContent.battleList[i];
			
			if(battle.defender.player_id == App.ProxyMgr.PlayerProxy.playerId)
			{
				isHijacked = true;
			}
			
			// A winner_faction_id of 0 is treated as an attacker win.
			bool roundIsAttackerWin = battle.result.winner_faction_id == 0;  
			
			//显示记录名称和位置，如果是系统资源点或采集点或跨服点 ，显示点名与等级
			int defenderPower = 0;
			uint pointX = 0;
			uint pointY = 0;
			
			var attackerName = battle.attacker_name + DI18n.T("common.player_castle");
			var defenderName = string.Empty;
			uint pveLevel = 0;
			
			bool isDefenderPVE = false;
			
			
			// In a private raid the defender is a map point. Its name and level are looked up by
			// the battle's coordinates. Its power is computed by building a temporary MarchTeam
			// with one General per defender group and passing it to GetPowerByMarchTeam.
			if(battle.type == proto_structs.BattleType.BATTLE_TYPE_PRIVATE_RAID)
			{
				Coord pveCoord = new Coord((int)battle.x, (int)battle.y);
				defenderName =  App.ProxyMgr.MapProxy.GetPVEPointName( pveCoord);
				pveLevel = App.ProxyMgr.MapProxy.GetPVEPointLevel( pveCoord );
				
				var fakeTeam = new proto_structs.MarchTeam();
				for (int j = 0; j < battle.defender.groups.Count ; j++ )
				{
					var unitInfo = battle.defender.groups[j];
					var general = new proto_structs.General();
					general.name = unitInfo.hero_name;
					general.level = unitInfo.hero_level;
					general.unitType = unitInfo.unit_name;
					general.unitLevel = unitInfo.unit_level;
					general.unitQty = (ulong)unitInfo.unit_qty;
					general.teamPosition = unitInfo.pos;
					
					fakeTeam.generalList.Add(general);
				}
				
				defenderPower = (int)App.ProxyMgr.MarchTeamProxy.GetPowerByMarchTeam(fakeTeam, true);
				
				isDefenderPVE = true;
				
			}
			else
			{
				defenderPower = (int)battle.defender.power;
			}
			
			
			
			// Multi-battle reports and raids take each battle's own x/y, while a single non-raid
			// battle takes the report-level defender position. The attacker side always uses the
			// report-level attacker position.
			if(content.battleReportContent.battleList.Count > 1 || battle.type == proto_structs.BattleType.BATTLE_TYPE_PRIVATE_RAID)
			{
				pointX = battle.x;
				pointY = battle.y;
			}
			else
			{
				// follow old client code, which use battle_report_content to fill x / y instead of Battle
				pointX = content.battleReportContent.defender_x;
				pointY = content.battleReportContent.defender_y;
			}
			
			
			var roundInfo = new BattleReportRoundInfo();
			roundInfo.attacker = new BattleReportSideInfo(battle.attacker.player_id, battle.attacker_name, battle.attacker_camp, battle.attacker_icon, battle.attacker_level, (int)battle.attacker.power, 
			                                              new Coord((int)content.battleReportContent.attacker_x, (int)content.battleReportContent.attacker_y),
			                                              battle.attackerAllianceId, battle.attackerAllianceFlag, battle.attackerAllianceTag,
			                                              false ,string.Empty, 0, battle.attacker, battle.result.attacker_remains  );
			roundInfo.defender = new BattleReportSideInfo(battle.defender.player_id, battle.defender_name, battle.defender_camp, battle.defender_icon, battle.defender_level, defenderPower , 
			                                              new Coord((int)pointX, (int)pointY), 
			                                              battle.defenderAllianceId, battle.defenderAllianceFlag, battle.defenderAllianceTag,
			                                              isDefenderPVE, defenderName, pveLevel, battle.defender, battle.result.defender_remains );
			
			if( battle.type == proto_structs.BattleType.BATTLE_TYPE_WILD)
			{
				roundInfo.defender.SetResource(battle.location.resourceType, battle.location.resourceLevel);
			}
			
			// If the attacker won, the round is a win when the local player is the attacker.
			// Otherwise it is a win when the local player is not the attacker, so a defender who
			// held counts as winning.
			roundInfo.isWin = roundIsAttackerWin ? battle.attacker.player_id == App.ProxyMgr.PlayerProxy.playerId
				: battle.attacker.player_id != App.ProxyMgr.PlayerProxy.playerId;
			
			roundList.Add(roundInfo);
		}
	}
}


public class GatherReport
{
	public GatherReport(proto_structs.ReportContent content)
	{
		var gatherReport = content.gatherReportContent;
	}
}







/// <summary>
/// One mail as the list and dialog see it. A readAt of 0 means unread, and MailContent and
/// ReportContent are null until assigned.
/// </summary>
public class MailVo
{


	/// <summary>
	/// GetSummaryType parses these from the summary string, and Won compares against their numbers,
	/// so Battle_Won must stay 1 and ReinforceWon must stay 5.
	/// </summary>
	public enum SummaryType : int
	{
		Battle_Lose = 0,
		Battle_Won,
		Resource,
		Transport,
		Scout,
		ReinforceWon,
		ReinforceLose
	}



	public string id;
	public string recipientId;
	public string senderId;

	public string senderIcon;
	public string senderName;

	public proto_structs.MailType mailType;
	public string subject;
	public string summary;

	public string content;

	public bool markAsFavor;

	public bool hasAttachment;
	public bool attachmentClaimed;


	public ulong createdAt;
	public ulong readAt;

	public proto_structs.RpPlayerInfo senderInfo;

	private proto_structs.MailContent _mailContent;
	private proto_structs.ReportContent _reportContent;

	public proto_structs.MailContent MailContent
	{
		get{return _mailContent;	}
		set{ _mailContent = value;}
	}

	public proto_structs.ReportContent ReportContent
	{
		get{return _reportContent;}
		set{ _reportContent = value;}
	}

	/// <summary>
	/// Converts mailType to its integer and then to text, so a type with value 3 becomes "3", and
	/// looks that text up in MailProxy.reportTypes.
	/// </summary>
	public bool IsReport()
	{
		return App.ProxyMgr.MailProxy.reportTypes.Contains((Convert.ToInt32(mailType)).ToString());
	}

	public bool IsSystemMessage()
	{
		return mailType == proto_structs.MailType.PVE_BATTLE_REPORT ||
			mailType ==  proto_structs.MailType.PVP_BATTLE_REPORT ||
				mailType == proto_structs.MailType.SYSTEM_MAIL;
	}


	public bool HasAttachment()
	{
		return hasAttachment;
	}

	public bool HasRead()
	{
		return readAt != 0;
	}

	public bool HasClaimed()
	{
		return attachmentClaimed;
	}

	public bool HasMarked()
	{
		return markAsFavor;
	}

	/// <summary>
	/// Compares the summary text with "1" and "5", the Battle_Won and ReinforceWon values of
	/// SummaryType.
	/// </summary>
	public bool Won()
	{
		return summary == 1.ToString() || summary == 5.ToString();
	}


	/// <summary>
	/// Enum.Parse accepts a numeric string such as "1" or a member name, and throws when the
	/// summary is neither.
	/// </summary>
	public SummaryType GetSummaryType()
	{
		return (SummaryType)Enum.Parse(typeof(SummaryType), summary);
	}

	/// <summary>
	/// Deletion is refused only while an attachment exists and is still unclaimed.
	/// </summary>
	public bool CanBeDeleted()
	{
		return !(hasAttachment && !attachmentClaimed);
	}
	
}
