/*
 * City PvP battle scene: entering attaches the battle mediator, plus a PVP mediator when a
 * PVPCityView object exists, then starts the battle view from a PVPCityArg and posts SceneLoaded;
 * exiting reverses this.
 */
using UnityEngine;

public class ScenePvP_CITY : Scene
{
    public class PVPCityArg
    {
        public BattleView.RunEngineType retp;
        public string attackerPlayerId;
        public string defenderPlayerId;
        public proto_structs.CampType defenderCampType;
        public System.Action exitCallback;
        public proto_structs.Battle battleData;
    }

	public ScenePvP_CITY() 
	{
	}

    /// <summary>
    /// Kept from entry so that exit removes a mediator only from the object that got one.
    /// </summary>
    private GameObject pvpView;

	public override SceneId Id { get { return SceneId.scn_pvp_city; } }

    public override void OnEntered(object param)
    {
        App.Game.AttachMediator<BattleMediator>(BattleView.Current.gameObject, null);

		// The object is optional; without it only the battle mediator is attached.
		pvpView = GameObject.Find("PVPCityView");
		if (pvpView)
		{
			App.Game.AttachMediator<PVPMediator>(pvpView, null);
		}

        PVPCityArg arg = param as PVPCityArg;

        // param is expected to be a PVPCityArg, the source of both player ids and the battle data.
        Utils.AssertNotNull(arg);

        BattleView.Current.Init(BattleView.WatchType.PVP_CITY, arg.retp, arg.exitCallback, arg.attackerPlayerId, arg.defenderPlayerId, arg.battleData);
        
        App.EventMgr.Post(EventId.SceneLoaded, SceneId.scn_pvp_city);
    }

    public override void OnWillExit()
    {
        if (pvpView)
        {
            App.Game.RemoveMediator(pvpView);
        }
        App.Game.RemoveMediator(BattleView.Current.gameObject);
        BattleView.Current.CleanUp();
    }
}
