/// <summary>
/// Holds one alliance menu entry's id, unread count and selected flag.
/// </summary>
public class AllianceMenuInfo {
    public AllianceFuncMenuId menuId;
    public uint unReadCount;
    public bool isSelect;
}
