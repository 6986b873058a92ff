/*
 * Scene with no enter or exit work; it only reports scn_choose_camp.
 */
using UnityEngine;

public class SceneChooseCamp : Scene
{
	public SceneChooseCamp() 
	{
	}
	public override SceneId Id { get { return SceneId.scn_choose_camp; } }
}
