/// <summary>
/// The game's top-level statuses, registered with their classes in GStatusMgr.Init.
/// </summary>
public enum GStatusId
{
    None,
    StartUp,
    DownLoad,
    Load,
    Login,
    Fte,
    Playing,
    Restart,
}
