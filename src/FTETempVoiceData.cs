using System.Collections.Generic;

/// <summary>
/// Voice lines of the first-time tutorial dialogs: the dialog key of each line with its voice
/// clip, for the sections still to play from a resume point.
/// </summary>
public static class FTETempVoiceData
{
    public static Dictionary<string, string> voices = new Dictionary<string, string>();

    // First dialog event of each section, in tutorial order.
    private static readonly int[] SectionFirstEvent = { 1, 10, 14, 17, 20, 24 };
    private const int LastEvent = 32;

    public static void initFTEVoices(FTEStepSavePoint save)
    {
        voices.Clear();
        int section = (int)save < SectionFirstEvent.Length ? (int)save : SectionFirstEvent.Length - 1;
        for (int i = SectionFirstEvent[section]; i <= LastEvent; i++)
        {
            voices["fte.dialog.event" + i] = "vo_fte_event" + i;
        }
    }
}
