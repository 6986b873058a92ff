/// <summary>
/// Scene ids; each name is also the name of the Unity scene that SceneMgr loads for it. The
/// playback workers of BattleSpectatorModule read scn_pvp_city as 2, scn_pve_wild as 3 and
/// scn_pvp_wild as 6.
/// </summary>
public enum SceneId
{
    scn_loading,
    scn_city,
    scn_pvp_city,
    scn_pve_wild,
    scn_map,
    scn_mapeditor,
    scn_pvp_wild,
    scn_choose_camp,
    scn_outer_city,
}
