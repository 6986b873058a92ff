/*
 * City scene: entering attaches the battle and city mediators and starts the battle view in the
 * player's own city, and exiting removes both mediators in reverse order and cleans up the battle
 * view.
 */
using UnityEngine;

public class SceneCity : Scene
{
	public SceneCity() 
	{}
	public override SceneId Id { get { return SceneId.scn_city; } }

    public override void OnEntered(object param)
    {
        App.Game.AttachMediator<BattleMediator>(BattleView.Current.gameObject, null);
        BattleView.Current.Init(BattleView.WatchType.SELF_CITY, BattleView.RunEngineType.REALTIME, null, string.Empty, App.ProxyMgr.PlayerProxy.player.id);
        App.Game.AttachMediator<CityMediator>(CityView.Current.gameObject, null);

        if( !AppEnv.IsFTE )
        {
            App.SoundMgr.PlayCityBgmAndRandomList();
        }

        // Runs whether or not the city music was started above.
        App.SoundMgr.Stop("bgm_login");
    }

    public override void OnWillExit()
    {
        App.Game.RemoveMediator(CityView.Current.gameObject);
        App.Game.RemoveMediator(BattleView.Current.gameObject);
        BattleView.Current.CleanUp();
    }
}
