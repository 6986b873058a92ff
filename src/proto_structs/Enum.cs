/*
 * Declares the integer-valued enumerations that travel as protobuf-net contracts: genders, chat
 * channels and message kinds, quest, recharge and growth fund states, incident points, item kinds,
 * locales, mail categories and operations, and march lines, states, kinds and team operations.
 * Each type carries a ProtoContract name, and each member carries a ProtoEnum name and value that
 * match its own C# name and constant. The serializer therefore writes a member as its integer and
 * reads that integer back into the same constant. Several types give two names to one number, and
 * since only the number is sent, either name reads back as the same value. There is no state and
 * there are no methods here.
 */
namespace proto_structs
{

	/// <summary>
	/// Numbered from 1, so default(GenderType), which is what an unset C# field holds, is 0 and
	/// names no member.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"GenderType")]
	public enum GenderType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"MALE", Value=1)]
		MALE = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"FEMALE", Value=2)]
		FEMALE = 2
	}
	
	/// <summary>
	/// Starts at 0, unlike GenderType, so a zeroed field already reads as NOT_EXISTS. The states
	/// run 0, 1, 2 as NOT_EXISTS, NOT_CLAIMED and CLAIMED.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"FirstRechargeStatusType")]
	public enum FirstRechargeStatusType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"NOT_EXISTS", Value=0)]
		NOT_EXISTS = 0,
				
		[global::ProtoBuf.ProtoEnum(Name=@"NOT_CLAIMED", Value=1)]
		NOT_CLAIMED = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CLAIMED", Value=2)]
		CLAIMED = 2,

		// Another name of NOT_EXISTS: nothing recharged yet.
		[global::ProtoBuf.ProtoEnum(Name=@"NO_BEGIN_RECHARGE", Value=0)]
		NO_BEGIN_RECHARGE = NOT_EXISTS
	}
	
	/// <summary>
	/// Six channels numbered 1 to 6 with no zero member, so a zeroed or unset value matches none of
	/// them in a switch.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"ChatChannelType")]
	public enum ChatChannelType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"CH_PLAYER", Value=1)]
		CH_PLAYER = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CH_REALM", Value=2)]
		CH_REALM = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CH_GROUP", Value=3)]
		CH_GROUP = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CH_ALLIANCE", Value=4)]
		CH_ALLIANCE = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CH_CAMP", Value=5)]
		CH_CAMP = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CH_SYSTEM", Value=6)]
		CH_SYSTEM = 6
	}
	
	/// <summary>
	/// Two kinds, 1 and 2. A value of 0 or 3 still casts without error but is not defined, and
	/// Enum.IsDefined returns false for it.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"ChatMsgType")]
	public enum ChatMsgType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"TEXT", Value=1)]
		TEXT = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"VOICE", Value=2)]
		VOICE = 2
	}
	
	/// <summary>
	/// Starts at 0, so the default value of a field of this type is DONATE_TODAY rather than an
	/// unnamed number.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"DonateListType")]
	public enum DonateListType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"DONATE_TODAY", Value=0)]
		DONATE_TODAY = 0,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DONATE_HISTORY", Value=1)]
		DONATE_HISTORY = 1
	}
	
	/// <summary>
	/// BATTLE is 0 and is therefore the default of an unset field. Only CHANGE_SIDE has to be sent
	/// as a non-zero number.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"FFortressLogType")]
	public enum FFortressLogType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"BATTLE", Value=0)]
		BATTLE = 0,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CHANGE_SIDE", Value=1)]
		CHANGE_SIDE = 1
	}
	
	/// <summary>
	/// The numbers do not follow the order in which a quest moves through these states. For
	/// example, status &lt; STATUS_CLAIMED is true for STATUS_COMPLTED (1) but false for
	/// STATUS_UNFINISHED (3), so compare these by equality rather than by size.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"DailyQuestStatus")]
	public enum DailyQuestStatus
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"STATUS_COMPLTED", Value=1)]
		STATUS_COMPLTED = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"STATUS_CLAIMED", Value=2)]
		STATUS_CLAIMED = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"STATUS_UNFINISHED", Value=3)]
		STATUS_UNFINISHED = 3
	}
	
	/// <summary>
	/// Six refresh kinds numbered 0 to 5 without gaps, with NONE at 0, so a zeroed field means
	/// DAILY_KINGDOM_QUEST_REFRESH_TYPE_NONE.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"DailyKingdomQuestRefreshType")]
	public enum DailyKingdomQuestRefreshType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_REFRESH_TYPE_NONE", Value=0)]
		DAILY_KINGDOM_QUEST_REFRESH_TYPE_NONE = 0,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_REFRESH_TYPE_DAILY", Value=1)]
		DAILY_KINGDOM_QUEST_REFRESH_TYPE_DAILY = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_REFRESH_TYPE_NORMAL", Value=2)]
		DAILY_KINGDOM_QUEST_REFRESH_TYPE_NORMAL = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_REFRESH_TYPE_ADV", Value=3)]
		DAILY_KINGDOM_QUEST_REFRESH_TYPE_ADV = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_REFRESH_TYPE_AFTER_CLAIMED", Value=4)]
		DAILY_KINGDOM_QUEST_REFRESH_TYPE_AFTER_CLAIMED = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_REFRESH_TYPE_FREE", Value=5)]
		DAILY_KINGDOM_QUEST_REFRESH_TYPE_FREE = 5
	}
	
	/// <summary>
	/// Unlike DailyQuestStatus, these values rise in the order NONE 0, UNFINISHED 1, COMPLETED 2,
	/// CLAIMED 3. For example, status &gt;= DAILY_KINGDOM_QUEST_STATUS_COMPLETED holds for exactly
	/// 2 and 3.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"DailyKingdomQuestStatus")]
	public enum DailyKingdomQuestStatus
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_STATUS_NONE", Value=0)]
		DAILY_KINGDOM_QUEST_STATUS_NONE = 0,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_STATUS_UNFINISHED", Value=1)]
		DAILY_KINGDOM_QUEST_STATUS_UNFINISHED = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_STATUS_COMPLETED", Value=2)]
		DAILY_KINGDOM_QUEST_STATUS_COMPLETED = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_STATUS_CLAIMED", Value=3)]
		DAILY_KINGDOM_QUEST_STATUS_CLAIMED = 3,

		// Another name of NONE: a quest offered but not taken yet.
		[global::ProtoBuf.ProtoEnum(Name=@"DAILY_KINGDOM_QUEST_STATUS_INITIAL", Value=0)]
		DAILY_KINGDOM_QUEST_STATUS_INITIAL = DAILY_KINGDOM_QUEST_STATUS_NONE
	}
	
	/// <summary>
	/// Uses the same 1, 2, 3 layout as DailyQuestStatus, so a conversion through int maps each name
	/// to its counterpart there. For example, CONTINUOUS_RECHARGE_STATUS_UNFINISHED (3) becomes
	/// STATUS_UNFINISHED.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"ContinuousRechargeQuestStatus")]
	public enum ContinuousRechargeQuestStatus
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"CONTINUOUS_RECHARGE_STATUS_COMPLTED", Value=1)]
		CONTINUOUS_RECHARGE_STATUS_COMPLTED = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CONTINUOUS_RECHARGE_STATUS_CLAIMED", Value=2)]
		CONTINUOUS_RECHARGE_STATUS_CLAIMED = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CONTINUOUS_RECHARGE_STATUS_UNFINISHED", Value=3)]
		CONTINUOUS_RECHARGE_STATUS_UNFINISHED = 3
	}
	
	/// <summary>
	/// Also follows the 1, 2, 3 layout of DailyQuestStatus, so the same ordering caveat holds:
	/// UNFINISHED (3) is numerically above both COMPLTED (1) and CLAIMED (2).
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"GrowthFundQuestStatus")]
	public enum GrowthFundQuestStatus
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"GROWTHFUND_STATUS_COMPLTED", Value=1)]
		GROWTHFUND_STATUS_COMPLTED = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"GROWTHFUND_STATUS_CLAIMED", Value=2)]
		GROWTHFUND_STATUS_CLAIMED = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"GROWTHFUND_STATUS_UNFINISHED", Value=3)]
		GROWTHFUND_STATUS_UNFINISHED = 3
	}
	
	/// <summary>
	/// Numbered 1 through 41 without gaps, then jumps to 99 for the last member. A cast from any
	/// int in 42 to 98 still gives a value of this type, but it names no member and Enum.IsDefined
	/// reports false.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"IncidentPointType")]
	public enum IncidentPointType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_FIRST_LOGIN", Value=1)]
		INCIDENTPOINTTYPE_FIRST_LOGIN = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ITEMS_USE", Value=2)]
		INCIDENTPOINTTYPE_ITEMS_USE = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ITEM_BUY", Value=3)]
		INCIDENTPOINTTYPE_ITEM_BUY = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ITEM_BUYANDUSE", Value=4)]
		INCIDENTPOINTTYPE_ITEM_BUYANDUSE = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_RECHARGE", Value=5)]
		INCIDENTPOINTTYPE_RECHARGE = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_GOLDMINE", Value=6)]
		INCIDENTPOINTTYPE_GOLDMINE = 6,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ACTIVITYQUEST", Value=7)]
		INCIDENTPOINTTYPE_ACTIVITYQUEST = 7,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_QUEST", Value=8)]
		INCIDENTPOINTTYPE_QUEST = 8,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_MAIL_ATTACHMENT", Value=9)]
		INCIDENTPOINTTYPE_MAIL_ATTACHMENT = 9,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_DAILYQUEST", Value=10)]
		INCIDENTPOINTTYPE_DAILYQUEST = 10,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_MARCH", Value=11)]
		INCIDENTPOINTTYPE_MARCH = 11,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_SWEEPBATTLE", Value=12)]
		INCIDENTPOINTTYPE_SWEEPBATTLE = 12,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_PVE", Value=13)]
		INCIDENTPOINTTYPE_PVE = 13,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ACTIVENESS", Value=14)]
		INCIDENTPOINTTYPE_ACTIVENESS = 14,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_SIGN_MONTH", Value=15)]
		INCIDENTPOINTTYPE_SIGN_MONTH = 15,
				
		/// <summary>
		/// 16 is a different value from INCIDENTPOINTTYPE_GROWTHFUND (39). The two names compare
		/// unequal and serialize as different numbers.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_GROWTH_FUND", Value=16)]
		INCIDENTPOINTTYPE_GROWTH_FUND = 16,
				
		/// <summary>
		/// 17 is distinct from INCIDENTPOINTTYPE_UPGRADELEVEL (38), so a check against one name
		/// does not catch the other.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_UPGRADE_LEVEL", Value=17)]
		INCIDENTPOINTTYPE_UPGRADE_LEVEL = 17,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_CONTINUOUS_RECHARGE", Value=18)]
		INCIDENTPOINTTYPE_CONTINUOUS_RECHARGE = 18,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_BUILDING", Value=19)]
		INCIDENTPOINTTYPE_BUILDING = 19,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_RESEARCH", Value=20)]
		INCIDENTPOINTTYPE_RESEARCH = 20,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_TRAIN", Value=21)]
		INCIDENTPOINTTYPE_TRAIN = 21,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ACC", Value=22)]
		INCIDENTPOINTTYPE_ACC = 22,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_NEWSATELLITECITY", Value=23)]
		INCIDENTPOINTTYPE_NEWSATELLITECITY = 23,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_LUCK_DRAW", Value=24)]
		INCIDENTPOINTTYPE_LUCK_DRAW = 24,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_BLACKMARKET_BUY", Value=25)]
		INCIDENTPOINTTYPE_BLACKMARKET_BUY = 25,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_BLACKMARKET_REFRESH", Value=26)]
		INCIDENTPOINTTYPE_BLACKMARKET_REFRESH = 26,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_DAILY_KINGDOM_QUESTS", Value=27)]
		INCIDENTPOINTTYPE_DAILY_KINGDOM_QUESTS = 27,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ENERGY_BUYTIMES", Value=28)]
		INCIDENTPOINTTYPE_ENERGY_BUYTIMES = 28,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_GENERAL_REBIRTH", Value=29)]
		INCIDENTPOINTTYPE_GENERAL_REBIRTH = 29,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_GENERAL_SKILL_POINT", Value=30)]
		INCIDENTPOINTTYPE_GENERAL_SKILL_POINT = 30,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_GENERAL_EVOLVE", Value=31)]
		INCIDENTPOINTTYPE_GENERAL_EVOLVE = 31,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ALLIANCEWARE", Value=32)]
		INCIDENTPOINTTYPE_ALLIANCEWARE = 32,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_CREATE_ALLIANCE", Value=33)]
		INCIDENTPOINTTYPE_CREATE_ALLIANCE = 33,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ACTIVATE_GROWTH_FUND", Value=34)]
		INCIDENTPOINTTYPE_ACTIVATE_GROWTH_FUND = 34,
				
		/// <summary>
		/// 35 is separate from INCIDENTPOINTTYPE_RECHARGE (5),
		/// INCIDENTPOINTTYPE_CONTINUOUS_RECHARGE (18) and INCIDENTPOINTTYPE_SUMRECHARGE_ACTIVITY
		/// (37). Each of them is its own number on the wire.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_FIRST_RECHARGE", Value=35)]
		INCIDENTPOINTTYPE_FIRST_RECHARGE = 35,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_FFORTRESSSCORE", Value=36)]
		INCIDENTPOINTTYPE_FFORTRESSSCORE = 36,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_SUMRECHARGE_ACTIVITY", Value=37)]
		INCIDENTPOINTTYPE_SUMRECHARGE_ACTIVITY = 37,
				
		/// <summary>
		/// Shares no value with INCIDENTPOINTTYPE_UPGRADE_LEVEL despite the near-identical name:
		/// this one is 38 and the other is 17.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_UPGRADELEVEL", Value=38)]
		INCIDENTPOINTTYPE_UPGRADELEVEL = 38,
				
		/// <summary>
		/// Is 39, while INCIDENTPOINTTYPE_GROWTH_FUND is 16 and
		/// INCIDENTPOINTTYPE_ACTIVATE_GROWTH_FUND is 34. Three separate numbers share similar
		/// names.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_GROWTHFUND", Value=39)]
		INCIDENTPOINTTYPE_GROWTHFUND = 39,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_PLAYER_DONATE", Value=40)]
		INCIDENTPOINTTYPE_PLAYER_DONATE = 40,
				
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_PLAYER_RENAME", Value=41)]
		INCIDENTPOINTTYPE_PLAYER_RENAME = 41,
				
		/// <summary>
		/// The only member outside 1 to 41. Code that loops from 1 to the highest contiguous value
		/// will not reach it.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"INCIDENTPOINTTYPE_ERROR_BACKTOPLAYER", Value=99)]
		INCIDENTPOINTTYPE_ERROR_BACKTOPLAYER = 99
	}
	
	/// <summary>
	/// Two numbering groups live in one type. The ITEM_ members use 1 to 14, and the later members
	/// reuse numbers from that range, so a name from one group compares equal to any name from the
	/// other that has the same number.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"ItemType")]
	public enum ItemType
	{
			
		/// <summary>
		/// Shares 1 with RESOURCE and Resource, so a value of 1 matches all three names and
		/// equality tests cannot tell them apart.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_NORMAL", Value=1)]
		ITEM_NORMAL = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_GENERAL", Value=2)]
		ITEM_GENERAL = 2,
				
		/// <summary>
		/// Shares 3 with TELEPORT. A deserialized 3 equals both, and ToString may give either name
		/// because .NET does not fix which name it returns for a shared value.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_GENERAL_FRAGMENTS", Value=3)]
		ITEM_GENERAL_FRAGMENTS = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_FOOD", Value=4)]
		ITEM_FOOD = 4,
				
		/// <summary>
		/// Shares 5 with BUFF, so ItemType.ITEM_WOOD == ItemType.BUFF is true.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_WOOD", Value=5)]
		ITEM_WOOD = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_SILVER", Value=6)]
		ITEM_SILVER = 6,
				
		/// <summary>
		/// Shares 7 with GENERAL_EXP, which is not the same number as ITEM_GENERAL_EXP.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_GOLD", Value=7)]
		ITEM_GOLD = 7,
				
		/// <summary>
		/// Is 8, the same number as GENERAL_EXTEND and GENERAL_GROWTH_POINT, so all three names
		/// stand for one value.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_GENERAL_EXP", Value=8)]
		ITEM_GENERAL_EXP = 8,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_GENERAL_GROWTH_POINT", Value=9)]
		ITEM_GENERAL_GROWTH_POINT = 9,
				
		/// <summary>
		/// Shares 10 with ALLIANCE_MOVECITY_ITEM.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_GENERAL_EXPLOIT", Value=10)]
		ITEM_GENERAL_EXPLOIT = 10,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_VIP_EXP", Value=11)]
		ITEM_VIP_EXP = 11,

		/// <summary>
		/// 12 to 14 have no second name, so only these ITEM_ members, together with ITEM_FOOD at 4,
		/// keep a single meaning.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_UNIT_NORMAL", Value=12)]
		ITEM_UNIT_NORMAL = 12,

		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_EQUIPMENT", Value=13)]
		ITEM_EQUIPMENT = 13,

		[global::ProtoBuf.ProtoEnum(Name=@"ITEM_PET", Value=14)]
		ITEM_PET = 14,

		// Kinds of bag items (the item_type column of item.csv, numbered as PlayerItemType), which the item screens switch on.
		// Resource and GENERAL_GROWTH_POINT are other names of RESOURCE and GENERAL_EXTEND.
		[global::ProtoBuf.ProtoEnum(Name=@"RESOURCE", Value=1)]
		RESOURCE = 1,

		/// <summary>
		/// Differs from RESOURCE only in letter case. C# treats the two as distinct identifiers, so
		/// both compile, and Enum.Parse with ignoreCase set yields 1 for either spelling.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"Resource", Value=1)]
		Resource = RESOURCE,

		/// <summary>
		/// Is 5, equal to ITEM_WOOD. A switch over ItemType cannot list both case BUFF and case
		/// ITEM_WOOD, because C# rejects two case labels with the same constant.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"BUFF", Value=5)]
		BUFF = 5,

		/// <summary>
		/// Is 3, equal to ITEM_GENERAL_FRAGMENTS. The members of this second group are declared in
		/// the order 1, 1, 5, 3, 10, 7, 8, 8, so their declaration order is not their numeric
		/// order.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"TELEPORT", Value=3)]
		TELEPORT = 3,

		/// <summary>
		/// Is 10, equal to ITEM_GENERAL_EXPLOIT, so the wire value alone does not say which of the
		/// two names was meant.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"ALLIANCE_MOVECITY_ITEM", Value=10)]
		ALLIANCE_MOVECITY_ITEM = 10,

		/// <summary>
		/// Is 7, equal to ITEM_GOLD and not to ITEM_GENERAL_EXP, which is 8. The similar names do
		/// not share a number.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"GENERAL_EXP", Value=7)]
		GENERAL_EXP = 7,

		/// <summary>
		/// Is 8 and so equals ITEM_GENERAL_EXP. GENERAL_GROWTH_POINT takes its constant from this
		/// member.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"GENERAL_EXTEND", Value=8)]
		GENERAL_EXTEND = 8,

		/// <summary>
		/// The attribute repeats 8 by hand while the C# constant follows GENERAL_EXTEND, so
		/// changing one of them does not change the other.
		/// </summary>
		[global::ProtoBuf.ProtoEnum(Name=@"GENERAL_GROWTH_POINT", Value=8)]
		GENERAL_GROWTH_POINT = GENERAL_EXTEND
	}
	
	/// <summary>
	/// Two kinds, 1 and 2, with no zero member, so a zeroed field matches neither TYPE_ITEM nor
	/// TYPE_GENERAL.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"LuckyDrawPondInfoType")]
	public enum LuckyDrawPondInfoType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"TYPE_ITEM", Value=1)]
		TYPE_ITEM = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"TYPE_GENERAL", Value=2)]
		TYPE_GENERAL = 2
	}
	
	/// <summary>
	/// Thirteen locales numbered 1 to 13 without gaps and with no zero member.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"Locale")]
	public enum Locale
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"EN", Value=1)]
		EN = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"FR", Value=2)]
		FR = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"IT", Value=3)]
		IT = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DE", Value=4)]
		DE = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ES", Value=5)]
		ES = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"JA", Value=6)]
		JA = 6,
				
		[global::ProtoBuf.ProtoEnum(Name=@"TR", Value=7)]
		TR = 7,
				
		[global::ProtoBuf.ProtoEnum(Name=@"SV", Value=8)]
		SV = 8,
				
		[global::ProtoBuf.ProtoEnum(Name=@"RU", Value=9)]
		RU = 9,
				
		[global::ProtoBuf.ProtoEnum(Name=@"PT", Value=10)]
		PT = 10,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ZS", Value=11)]
		ZS = 11,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ZT", Value=12)]
		ZT = 12,
				
		[global::ProtoBuf.ProtoEnum(Name=@"KO", Value=13)]
		KO = 13
	}
	
	/// <summary>
	/// MAIL_CATEGORY_NONE is 0 and is therefore what an unset field holds. The three real
	/// categories follow as 1 to 3.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MailCategory")]
	public enum MailCategory
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"MAIL_CATEGORY_NONE", Value=0)]
		MAIL_CATEGORY_NONE = 0,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MAIL_CATEGORY_MAILS", Value=1)]
		MAIL_CATEGORY_MAILS = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MAIL_CATEGORY_REPORTS", Value=2)]
		MAIL_CATEGORY_REPORTS = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MAIL_CATEGORY_FAVOR", Value=3)]
		MAIL_CATEGORY_FAVOR = 3
	}
	
	/// <summary>
	/// Six operations numbered 1 to 6. DELETE_ALL_MAILS (6) is its own value, so it compares
	/// unequal to DELETE_MAILS (1).
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MailOperation")]
	public enum MailOperation
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"DELETE_MAILS", Value=1)]
		DELETE_MAILS = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"READ_MAILS", Value=2)]
		READ_MAILS = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARK_AS_FAVOR", Value=3)]
		MARK_AS_FAVOR = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CANCEL_FAVOR", Value=4)]
		CANCEL_FAVOR = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CLAIM_ATTACHMENT", Value=5)]
		CLAIM_ATTACHMENT = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"DELETE_ALL_MAILS", Value=6)]
		DELETE_ALL_MAILS = 6
	}
	
	/// <summary>
	/// Three recipient kinds, 1 to 3, with no zero member.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MailRecipientType")]
	public enum MailRecipientType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"PLAYER", Value=1)]
		PLAYER = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ALLIANCE", Value=2)]
		ALLIANCE = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"REALM", Value=3)]
		REALM = 3
	}
	
	/// <summary>
	/// Ten mail kinds numbered 1 to 10 without gaps. SPY_MAIL (7) and SPYED_MAIL (9) are separate
	/// numbers, as are PVP_BATTLE_REPORT (3) and PVE_BATTLE_REPORT (10).
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MailType")]
	public enum MailType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"PLAYER_MAIL", Value=1)]
		PLAYER_MAIL = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"SYSTEM_MAIL", Value=2)]
		SYSTEM_MAIL = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"PVP_BATTLE_REPORT", Value=3)]
		PVP_BATTLE_REPORT = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"GATHER_REPORT", Value=4)]
		GATHER_REPORT = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"TRANSPORT_REPORT", Value=5)]
		TRANSPORT_REPORT = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"ALLIANCE_MAIL", Value=6)]
		ALLIANCE_MAIL = 6,
				
		[global::ProtoBuf.ProtoEnum(Name=@"SPY_MAIL", Value=7)]
		SPY_MAIL = 7,
				
		[global::ProtoBuf.ProtoEnum(Name=@"REINFORCE", Value=8)]
		REINFORCE = 8,
				
		[global::ProtoBuf.ProtoEnum(Name=@"SPYED_MAIL", Value=9)]
		SPYED_MAIL = 9,
				
		[global::ProtoBuf.ProtoEnum(Name=@"PVE_BATTLE_REPORT", Value=10)]
		PVE_BATTLE_REPORT = 10
	}
	
	/// <summary>
	/// Ten line models numbered 1 to 10 without gaps. The attack, gather and reinforce groups sit
	/// in contiguous runs: 1 to 3, 4 to 7 and 9 to 10.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MarchLineModel")]
	public enum MarchLineModel
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_ATTACK_MARCHING", Value=1)]
		MARCH_LINE_ATTACK_MARCHING = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_ATTACK_LOSS", Value=2)]
		MARCH_LINE_ATTACK_LOSS = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_ATTACK_WIN", Value=3)]
		MARCH_LINE_ATTACK_WIN = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_GATHER_MARCHING", Value=4)]
		MARCH_LINE_GATHER_MARCHING = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_GATHER_ATTACK_MARCHING", Value=5)]
		MARCH_LINE_GATHER_ATTACK_MARCHING = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_GATHER_EMPTY", Value=6)]
		MARCH_LINE_GATHER_EMPTY = 6,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_GATHER_FULL", Value=7)]
		MARCH_LINE_GATHER_FULL = 7,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_TRANSPORT", Value=8)]
		MARCH_LINE_TRANSPORT = 8,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_REINFORCE", Value=9)]
		MARCH_LINE_REINFORCE = 9,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_LINE_REINFORCE_RETREAT", Value=10)]
		MARCH_LINE_REINFORCE_RETREAT = 10
	}
	
	/// <summary>
	/// Eight states numbered 1 to 8 with no zero member, so default(MarchStatus) names none of
	/// them.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MarchStatus")]
	public enum MarchStatus
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_NOT_RUN", Value=1)]
		MARCH_STATUS_NOT_RUN = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_MARCHING", Value=2)]
		MARCH_STATUS_MARCHING = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_ENCAMP", Value=3)]
		MARCH_STATUS_ENCAMP = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_RETREAT", Value=4)]
		MARCH_STATUS_RETREAT = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_DONE", Value=5)]
		MARCH_STATUS_DONE = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_WAITING", Value=6)]
		MARCH_STATUS_WAITING = 6,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_BATTLE", Value=7)]
		MARCH_STATUS_BATTLE = 7,
				
		[global::ProtoBuf.ProtoEnum(Name=@"MARCH_STATUS_MINING", Value=8)]
		MARCH_STATUS_MINING = 8
	}
	
	/// <summary>
	/// Six march kinds numbered 1 to 6. RES_GATHER_MARCH (3) and RES_ATTACK_MARCH (4) are separate
	/// values.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MarchSubType")]
	public enum MarchSubType
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"PVE_MARCH", Value=1)]
		PVE_MARCH = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"PVP_MARCH", Value=2)]
		PVP_MARCH = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"RES_GATHER_MARCH", Value=3)]
		RES_GATHER_MARCH = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"RES_ATTACK_MARCH", Value=4)]
		RES_ATTACK_MARCH = 4,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CITYWALL_TILE_ATTACK", Value=5)]
		CITYWALL_TILE_ATTACK = 5,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CITYWALL_TILE_REINFORECE", Value=6)]
		CITYWALL_TILE_REINFORECE = 6
	}
	
	/// <summary>
	/// Values come in pairs in which each SET_ member is odd and the CANCLE_ member that follows it
	/// is one higher: SET_DEFENCE 1 with CANCLE_DEFENCE 2, and SET_AUTO_REFILL 3 with
	/// CANCLE_AUTO_REFILL 4.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name=@"MarchTeamOperation")]
	public enum MarchTeamOperation
	{
			
		[global::ProtoBuf.ProtoEnum(Name=@"SET_DEFENCE", Value=1)]
		SET_DEFENCE = 1,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CANCLE_DEFENCE", Value=2)]
		CANCLE_DEFENCE = 2,
				
		[global::ProtoBuf.ProtoEnum(Name=@"SET_AUTO_REFILL", Value=3)]
		SET_AUTO_REFILL = 3,
				
		[global::ProtoBuf.ProtoEnum(Name=@"CANCLE_AUTO_REFILL", Value=4)]
		CANCLE_AUTO_REFILL = 4
	}
}
