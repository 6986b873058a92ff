/*
 * Wild PvE battle scene: entering attaches the battle mediator, starts the battle view from a
 * PVEWildArg and posts SceneLoaded; exiting detaches and cleans up.
 */
using UnityEngine;

public class ScenePvE : Scene
{
    public class PVEWildArg
    {
        public BattleView.RunEngineType retp;
        public string attackerPlayerId;
        public System.Action exitCallback;
        public proto_structs.Battle battleData;
		public bool isDebugMode;
    }

	public ScenePvE() 
	{}
	public override SceneId Id { get { return SceneId.scn_pve_wild; } }

    public override void OnEntered(object param)
    {
        App.Game.AttachMediator<BattleMediator>(BattleView.Current.gameObject, null);

        // param is expected to be a PVEWildArg, which supplies every value passed to
        // BattleView.Init below.
        PVEWildArg arg = param as PVEWildArg;

        Utils.AssertNotNull(arg);

        BattleView.WatchType watchType = BattleView.WatchType.PVE_WILD;
        // Debug mode runs the same battle data under SELF_CITY instead of PVE_WILD.
        if (arg.isDebugMode) watchType = BattleView.WatchType.SELF_CITY;

        BattleView.Current.Init(watchType, arg.retp, arg.exitCallback, arg.attackerPlayerId,  string.Empty, arg.battleData);

        App.EventMgr.Post(EventId.SceneLoaded, SceneId.scn_pve_wild);
    }

    public override void OnWillExit()
    {
        App.Game.RemoveMediator(BattleView.Current.gameObject);
        BattleView.Current.CleanUp();
    }
}
