/// <summary>
/// What a tap on the city or map hit, sent with EventId.SceneClick.
/// </summary>
public enum SceneClickType
{
    None,
    CityBuilding,
    CityBuildingDonotPopupCityInfo,
    PvpAndPveTile,
}
