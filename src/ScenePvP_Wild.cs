/*
 * Wild PvP battle scene: entering attaches the battle mediator, starts the battle view in PVP_WILD
 * mode from a PVPWildArg and posts SceneLoaded; exiting detaches and cleans up.
 */
using UnityEngine;

public class ScenePvP_Wild : Scene
{
    public class PVPWildArg
    {
        public BattleView.RunEngineType retp;
        public string attackerPlayerId;
        public string defenderPlayerId;
        public System.Action exitCallback;
        public proto_structs.Battle battleData;
    }

    public ScenePvP_Wild()
	{
	}

	public override SceneId Id { get { return SceneId.scn_pvp_wild; } }

    public override void OnEntered(object param)
    {
        App.Game.AttachMediator<BattleMediator>(BattleView.Current.gameObject, null);

        // Any param that is not a PVPWildArg becomes null here.
        PVPWildArg arg = param as PVPWildArg;

        Utils.AssertNotNull(arg);

        BattleView.Current.Init(BattleView.WatchType.PVP_WILD, arg.retp, arg.exitCallback, arg.attackerPlayerId, arg.defenderPlayerId, arg.battleData);

        App.EventMgr.Post(EventId.SceneLoaded, SceneId.scn_pvp_wild);
    }

    public override void OnWillExit()
    {
        App.Game.RemoveMediator(BattleView.Current.gameObject);
        BattleView.Current.CleanUp();
    }
}
