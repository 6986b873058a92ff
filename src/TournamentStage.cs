/// <summary>
/// Where a tournament stands in time (see TournamentInfo.GetStage). NOT_OPENED and ACTIVE are other
/// names of NOT_START and RUNNING.
/// </summary>
public enum TournamentStage
{
    NOT_VISIBLE,
    NOT_START,
    NOT_OPENED = NOT_START,
    RUNNING,
    ACTIVE = RUNNING,
    CLOSED,
}
