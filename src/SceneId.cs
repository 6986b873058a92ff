/// <summary>
/// Scene ids; each name is also the name of the Unity scene that SceneMgr loads for it.
/// </summary>
public enum SceneId
{
    scn_loading,
    scn_city,
    scn_map,
    scn_mapeditor,
    scn_pvp_city,
    scn_pve_wild,
    scn_pvp_wild,
    scn_choose_camp,
    scn_outer_city,
}
