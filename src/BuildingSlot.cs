/// <summary>
/// Slot ids of the city's fixed buildings. The wall stands in a city_block slot; the static buildings
/// follow from 100, the gacha (the tutorial's lucky draw taps slot OfflineData.luckyDrawSlotId).
/// </summary>
public enum BuildingSlot
{
    City_Wall = 2,
    Gacha = OfflineData.luckyDrawSlotId,
    Reinforce,
    TroopFlag,
    EventCenter,
    SecondaryCity_1,
    SecondaryCity_2,
    SecondaryCity_3,
    SecondaryCity_4,
    MysteryShop,
}
