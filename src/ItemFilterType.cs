/// <summary>
/// Tabs of the item shop, in the order of ItemShopView.togTypes.
/// </summary>
public enum ItemFilterType
{
    Inventory,
    Store,
    AllianceShop,
    MysteryShop,
}
