/// <summary>
/// Resume points of the first-time tutorial, in the order it passes them; the value is what is
/// stored in PlayerPrefs.
/// </summary>
public enum FTEStepSavePoint
{
    NONE = 0,
    BATTLE,
    FARM,
    CAMP,
    TRAIN,
    LUCKYDRAW,
    SQUADCENTER,
}
