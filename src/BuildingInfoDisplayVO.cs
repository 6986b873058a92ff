/// <summary>
/// 建筑信息VO，用于用于附属城建筑界面和主城建筑界面的共用部分，以统一的封装和显示
/// </summary>
public class BuildingInfoDisplayVO
{
    public string name;
    public string customMenuName;
    public string customMenuImg;
    /// <summary>
    /// Dialog and view ids that go with the custom menu entry.
    /// </summary>
    public GUIViewId customMenuUIID;
    public GUIDialogId customMenuDID;
    public string handler;
    public string centerBtnName;
    public string centerBtnHandler;
    /// <summary>
    /// The slot id. In OuterCityProxy, values of 10000 and up mean the slot is in an outer city.
    /// </summary>
    public uint slot;
    public uint lv;
    /// <summary>
    /// Defaults to true.
    /// </summary>
    public bool isOpenCityInfoMenu = true;
}
