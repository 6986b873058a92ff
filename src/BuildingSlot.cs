/// <summary>
/// Slot ids of the city's fixed buildings. The wall stands in a city_block slot; the static buildings
/// come after the last block slot (BuildingConst.MaxSlotId).
/// </summary>
public enum BuildingSlot
{
    City_Wall = 2,
    Gacha = BuildingConst.MaxSlotId + 1,
    Reinforce,
    TroopFlag,
    EventCenter,
    SecondaryCity_1,
    SecondaryCity_2,
    SecondaryCity_3,
    SecondaryCity_4,
    MysteryShop,
}
