/// <summary>
/// Short tutorials started by a game situation after the first-time tutorial; the name is what
/// the trigger record keeps once one has run.
/// </summary>
public enum TriggerFTE
{
    GeneralManagement,
    GeneralEnhancement,
    GeneralSkill,
    MiddleArea,
    KingdomQuest,
    Inventory,
    OuterCityCreate,
    Nobility,
}
