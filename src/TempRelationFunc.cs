/*
 * Classifies a player relative to the local player. The checks run in order: same player, same
 * non-empty alliance, same camp, and otherwise another camp. An empty alliance id never matches,
 * so such players are compared by camp.
 */
using proto_structs;

public class TempRelationFunc
{
    public static RelationType GetRelation(string playerId, string allianceId, CampType campType)
    {
        var player = App.ProxyMgr.PlayerProxy;

        Utils.Assert(player != null, "proxymgr not exits");

        if (playerId == player.playerId)
        {
            return RelationType.my;
        }
        else if (!string.IsNullOrEmpty(allianceId) && 
            App.ProxyMgr.PlayerProxy.player.allianceId == allianceId)
        {
            return RelationType.guild;
        }
        else if (App.ProxyMgr.PlayerProxy.player.campType == campType)
        {
            return RelationType.camp;
        }
        else
        {
            return RelationType.otherCamp;
        }
    }
}
