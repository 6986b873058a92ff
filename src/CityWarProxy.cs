/*
 * Sends city-war march and tile-detail requests, and turns tile-detail responses into a
 * CityWarTileDetailInfo event. It also picks a march team that can be sent to a spot. For buff and
 * capital tiles it builds display teams from their config rows, splitting each general's troop
 * name into a unit type and a level. DoInit registers the one socket handler and DoDestroy removes
 * it.
 */
using proto_structs;
using common;

public class CityWarProxy : Proxy
{
	#region Proxy

	public CityWarProxy()
		: base()
	{
	}

	public override void DoInit()
	{
		RegisterNetworkHandlers();
	}

	public override void DoDestroy()
	{
		UnRegisterNetworkHandlers();
	}

	#endregion

	#region Network Handlers

	public void RegisterNetworkHandlers()
	{
		App.SocketMgr.AddListener(ResponseId.TILE_DETAILS_INFO, OnRpTileDetailInfo);
	}

	public void UnRegisterNetworkHandlers()
	{
		App.SocketMgr.RmListener(ResponseId.TILE_DETAILS_INFO, OnRpTileDetailInfo);
	}

	#endregion

	#region Request

	public void RequestMarch(uint x, uint y, string marchTeamId, SocketMgr.SuccessCallback cb = null)
	{
		// Regular tile march. RequestBuffMapMarch fills the same request and differs only in its
		// request id.
		RqCityWarMarch rq = RequestVO.Create<RqCityWarMarch>();
		rq.toX = x;
		rq.toY = y;
		rq.marchTeamId = marchTeamId;

		App.SocketMgr.SendProto(RequestId.H_PUT_CREATE_CITYWAR_TILE_MARCH, rq.rqData.seqNum, rq, true, cb);
	}

	public void RequestBuffMapMarch(uint x, uint y, string marchTeamId, SocketMgr.SuccessCallback cb = null)
	{
		RqCityWarMarch rq = RequestVO.Create<RqCityWarMarch>();
		rq.toX = x;
		rq.toY = y;
		rq.marchTeamId = marchTeamId;
		
		App.SocketMgr.SendProto(RequestId.H_PUT_CREATE_CITYWAR_BUFF_MARCH, rq.rqData.seqNum, rq, true, cb);
	}

	public void RequestTileDetailInfo(uint x, uint y, SocketMgr.SuccessCallback cb = null)
	{
		RqTile rq = RequestVO.Create<RqTile>();
		rq.x = x;
		rq.y = y;

		App.SocketMgr.SendProto(RequestId.H_GET_TILE_DETAILS_INFO, rq.rqData.seqNum, rq, true, cb);
	}
	#endregion

	#region Network Response Handlers

	public void OnRpTileDetailInfo(object vo)
	{
		RpTileDetailsInfo rp = vo as RpTileDetailsInfo;
		if (rp != null)
		{
			App.EventMgr.Post(EventId.CityWarTileDetailInfo, rp);
		}
	}

	#endregion

	#region Misc

	/// <summary>
	/// Gets the city war available team by spot position.
	/// </summary>
	/// <returns>The city war available team by spot position.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public MarchTeam GetCityWarAvailableTeamBySpotPosition(int x, int y)
	{
		// Returns the first team in list order whose generals carry a nonzero total unit count and
		// that is either idle or reinforcing while on a capital march aimed at a spot other than
		// (x, y). A team with no generals never counts as having troops, and null means no team
		// qualifies.
		foreach (MarchTeam marchTeam in App.ProxyMgr.MarchTeamProxy.marchTeamList.marchTeam)
		{
			bool hasTroop = false;
			if (marchTeam.generalList.Count > 0)
			{
				ulong sum = 0;
				foreach (var item in marchTeam.generalList)
				{
					sum += item.unitQty;
				}
				hasTroop = sum != 0;
			}

			bool notSelf = false;
			var vo = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
			if (IsMarchTeamInCapital(marchTeam) &&
			    vo != null)
			{
				// notSelf stays false unless the team's march targets a capital tile, so a
				// reinforcing team anywhere else is never picked.
				notSelf = vo.dst.x != x || vo.dst.y != y;
			}

			if (MarchTeamProxy.IsTeamInIdle(marchTeam.status) ||
			    (marchTeam.status == MarchTeamStatus.TEAM_REINFORCE && notSelf))
			{
				if (hasTroop)
					return marchTeam;
			}
		}

		return null;
	}

	/// <summary>
	/// Determines whether a march team is in capital position.
	/// </summary>
	/// <returns><c>true</c> if is in capital position; otherwise, <c>false</c>.</returns>
	/// <param name="marchTeam">March team.</param>
	public bool IsMarchTeamInCapital(MarchTeam marchTeam)
	{
		// True only when the team has a march whose destination tile is loaded in the map proxy
		// and has tile type 5.
		var vo = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
		if (vo != null)
		{
			var tile = App.ProxyMgr.MapProxy.GetTile(new Coord(vo.dst.x, vo.dst.y), null);
			if (tile != null)
			{
				return tile.GetTileType() == 5;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets the buff tile pve team.
	/// </summary>
	/// <returns>The buff tile pve team.</returns>
	/// <param name="mbuff">MpBuff.</param>
	public MarchTeam GetBuffTilePveTeam(MapBuff mbuff)
	{
		// A missing config row gives an empty team, not null. positions is read with the squad
		// index, so it needs at least as many entries as squad.
		string buffId = mbuff.buffId;
		var ctyData = GDSKit.citywar_buff_tile.GetInstance(buffId);
		if (ctyData == null)
		{
			return new MarchTeam();
		}

		MarchTeam team = new MarchTeam();
		var cs = ctyData.squad;
		var pos = ctyData.positions;
		for (int i = 0; i < cs.Length; i++)
		{
			General general = new General();
			general.name = cs[i].general_name;
			general.level = cs[i].general_level;
			general.unitType = cs[i].troop_name;
			general.unitQty = (ulong)cs[i].troop_quantity;
			general.teamPosition = pos[i];
			team.generalList.Add(general);
		}
		// Power is computed while unitType still holds the raw troop name, before the loop below
		// rewrites it.
		team.power = App.ProxyMgr.MarchTeamProxy.GetPowerByMarchTeam(team, true);

		for (int i = 0; i < team.generalList.Count; i++)
		{
			var g = team.generalList[i];
			string s = g.unitType;
			// Drops the first four characters and the last one to get the unit type, and reads the
			// last character as the level: 'abcdarcher2' becomes 'archer' at level 2. A name
			// shorter than five characters makes Substring throw.
			g.unitType = s.Substring(4, s.Length - 5);
			g.unitLevel = int.Parse(s.Substring(s.Length - 1, 1));
		} 
		return team;
	}

	/// <summary>
	/// Gets the capital tile pve team.
	/// </summary>
	/// <returns>The capital tile pve team.</returns>
	/// <param name="capitalData">Capital data.</param>
	public MarchTeam GetCapitalTilePveTeam(MapCityWarCapital capitalData)
	{
		var ctyData = GDSKit.citywar_tile.GetInstance(capitalData.tileId);
		if (ctyData == null)
		{
			return new MarchTeam();
		}
		
		MarchTeam team = new MarchTeam();
		var cs = ctyData.squad;
		var pos = ctyData.positions;
		for (int i = 0; i < cs.Length; i++)
		{
			General general = new General();
			general.name = cs[i].general_name;
			general.level = cs[i].general_level;
			general.unitType = cs[i].troop_name;
			general.unitQty = (ulong)cs[i].troop_quantity;
			general.teamPosition = pos[i];
			team.generalList.Add(general);
		}
		// Unlike the buff tile, power here is the server's monsterPower, not a computed value.
		team.power = capitalData.monsterPower;

		for (int i = 0; i < team.generalList.Count; i++)
		{
			var g = team.generalList[i];
			string s = g.unitType;
			g.unitType = s.Substring(4, s.Length - 5);
			g.unitLevel = int.Parse(s.Substring(s.Length - 1, 1));
		} 
		return team;
	}


	#endregion
}
