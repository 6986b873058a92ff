/// <summary>
/// Whether the squad center is editing the troops of a squad slot.
/// </summary>
public enum SquadViewState
{
    EDIT_TROOPS_OUT,
    EDIT_TROOPS_IN,
}
