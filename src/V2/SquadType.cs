namespace V2
{
	/// <summary>
	/// Kind of a battle squad; Rule keys its table by these names. BaseUnitAI's handler table holds
	/// the first three kinds.
	/// </summary>
	public enum SquadType
	{
		TROOP_SQUAD = 0,
		WALL_SQUAD = 1,
		ARROW_TOWER_SQUAD = 2,
		MANGONEL_SQUAD = 3,
	}
}
