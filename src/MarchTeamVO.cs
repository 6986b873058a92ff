/*
 * Plain data holder for one march team: its city, id, position and status, plus a list of
 * per-general slots with the unit type, quantity and level.
 */
using proto_structs;
using System.Collections.Generic;


public class MarchTeamVO
{
	public string cityId;
	public string marchTeamId;
	public uint position;
	public MarchTeamStatus status;

	public List<TeamConfiguration> teamConfiguration;

	public class TeamConfiguration
	{
		public string generalId;
		public string unitType ;
		public ulong unitQty;
		public int unitLevel;
		public uint teamPosition;
	}
}
