/// <summary>
/// Function menus of the alliance screen, in menu order.
/// </summary>
public enum AllianceFuncMenuId
{
    None,
    Join,
    Recommend,
    Board,
    Search,
    Create,
    Info,
    Management,
    Members,
    BattleReport,
    Contribute,
    Quite,
}
