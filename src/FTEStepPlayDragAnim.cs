using System.Collections;

/// <summary>
/// Starts the drag hint from one trigger to another once both are registered; the hint loops until
/// a later step hides it.
/// </summary>
public class FTEStepPlayDragAnim : FTEStepBase
{
    string srcTriggerName;
    string dstTriggerName;

    public FTEStepPlayDragAnim(string srcTriggerName, string dstTriggerName)
    {
        this.srcTriggerName = srcTriggerName;
        this.dstTriggerName = dstTriggerName;
    }

    public override IEnumerator Exec()
    {
        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        FTETrigger src = fteMask.GetTrigger(srcTriggerName);
        FTETrigger dst = fteMask.GetTrigger(dstTriggerName);
        while (src == null || dst == null)
        {
            yield return null;
            src = fteMask.GetTrigger(srcTriggerName);
            dst = fteMask.GetTrigger(dstTriggerName);
        }
        fteMask.SetDragAnimation(src, dst);
    }
}
