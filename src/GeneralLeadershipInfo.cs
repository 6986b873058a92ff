/*
 * Holds one general's name, leadership, troop hints and available troop counts by type and level.
 */
using System.Collections.Generic;

public class GeneralLeadershipInfo
{
	public string name;
	public ulong leadership;
	public string recommendedTroop;
	public string showTroop;
	public int showTroopLevel;
	public Dictionary<TroopProxy.TroopType, Dictionary<int, ulong>> availableTroops;
}
