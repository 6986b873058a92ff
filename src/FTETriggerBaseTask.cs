using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A short tutorial run as a task: it creates the tutorial mask, builds its steps in LoadFTEGDS,
/// runs them in order while forwarding game events to the current one, and removes the mask.
/// </summary>
public class FTETriggerBaseTask : Task
{
    protected List<FTEStepBase> _steps = new List<FTEStepBase>();
    private FTEStepBase _curStep;

    /// <summary>
    /// Subclasses call this first; it clears the mask from any earlier state.
    /// </summary>
    public virtual void LoadFTEGDS()
    {
        _steps.Clear();
        _steps.Add(new FTEStepAction(delegate {
            var mask = SingleInstanceComponent<FTEMask>.Get();
            mask.HideAll();
            mask.FocusTrigger(null, true);
        }));
    }

    public override IEnumerator Exec()
    {
        App.GUIMgr.CreateFTE(true);
        App.EventMgr.Post(EventId.TriggerFTEStartExec);
        LoadFTEGDS();

        App.EventMgr.PostHandler += OnEvent;
        foreach (var step in _steps)
        {
            _curStep = step;
            yield return _curStep.Exec();
        }
        _curStep = null;
        App.EventMgr.PostHandler -= OnEvent;

        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        if (fteMask != null)
        {
            fteMask.ClearUIResponsbleCheck();
        }
        App.GUIMgr.DestroyFTE();
    }

    private void OnEvent(EventId eventId, object param)
    {
        if (_curStep != null)
        {
            _curStep.OnEvent(eventId, param);
        }
    }
}
