/// <summary>
/// What the item operation dialog does with its item.
/// </summary>
public enum ItemOperationType
{
    Use,
    Buy,
    VisitShop,
    AllianceBuy,
    MysteryBuy,
}
