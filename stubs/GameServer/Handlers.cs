// Game server stand-in: the request handlers' table. Each RequestId the stand-in answers has a handler that reads
// the decoded request, checks it against the state, changes the state and pushes the replies; any other request is
// refused with an RpError saying so.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using common;

	public partial class Handlers
	{
		delegate string Handler(Reply r, object rq);

		readonly GameState m_St;
		readonly Dictionary<RequestId, Handler> m_Table = new Dictionary<RequestId, Handler>();
		// Requests answered before login (SocketMgr's bootstrap set).
		readonly HashSet<RequestId> m_NoLogin = new HashSet<RequestId>();

		public Handlers(GameState state)
		{
			m_St = state;
			RegisterLogin();
			RegisterCity();
			RegisterPlayer();
			RegisterMail();
			RegisterQuests();
			RegisterEconomy();
			RegisterRealm();
			RegisterAlliance();
			RegisterMap();
			RegisterCityWar();
		}

		void On(RequestId id, Handler h, bool beforeLogin = false)
		{
			m_Table[id] = h;
			if (beforeLogin) m_NoLogin.Add(id);
		}

		// Answers one request; returns a note for the console line (or null).
		public string Handle(Reply r, RequestId id, byte[] body)
		{
			Handler h;
			if (!m_Table.TryGetValue(id, out h))
			{
				r.Fail("The game server stand-in does not answer " + id + ".");
				return null;
			}
			if (!m_NoLogin.Contains(id) && r.Player == null)
			{
				r.Fail("Not logged in.");
				return null;
			}
			Type t = Protocol.RequestType(id);
			object rq = t != null ? Protocol.Decode(t, body) : null;
			return h(r, rq);
		}
	}
}
