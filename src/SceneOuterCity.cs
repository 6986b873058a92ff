/*
 * Outer city scene: the enter parameter goes unchanged to the attached OuterCityMediator, which is
 * removed on exit.
 */
using UnityEngine;

public class SceneOuterCity : Scene
{
	public SceneOuterCity() 
	{}
	public override SceneId Id { get { return SceneId.scn_outer_city; } }

    public override void OnEntered(object param)
    {
        App.Game.AttachMediator<OuterCityMediator>(OuterCityView.Current.gameObject, param);
    }

    public override void OnWillExit()
    {
        App.Game.RemoveMediator(OuterCityView.Current.gameObject);
    }
}
