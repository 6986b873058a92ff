/// <summary>
/// Main city buildings; the lower-cased name is the building name of city_building.csv.
/// </summary>
public enum BuildingType
{
    Fortress,
    Farm,
    Home,
    LoggingCamp,
    Storehouse,
    InfantryCamp,
    CavalryCamp,
    ArcherCamp,
    PikemanCamp,
    HallofWar,
    ResearchCenter,
    Market,
    Sentry,
    Wall,
    RallyPoint,
    OfficerQuarter,
    Workshop,
    EventCenter,
}
