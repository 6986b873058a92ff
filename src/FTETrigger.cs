using UnityEngine;

/// <summary>
/// Marks a UI object the tutorial can point at and wait on, under triggerName. It counts the clicks
/// and presses it receives, and registers itself with a tutorial mask that does not know it yet.
/// </summary>
public class FTETrigger : MonoBehaviour
{
    public string triggerName;
    public int effectIndex;
    public Vector3 ef_offset;
    public Vector3 arrow_offset;
    public FTEMask.TriggerCondition condition = FTEMask.TriggerCondition.OnClick;

    [HideInInspector]
    public int clickCount;
    [HideInInspector]
    public int pressCount;

    /// <summary>
    /// Count of the inputs that fire this trigger, per its condition.
    /// </summary>
    public int FiredCount
    {
        get { return condition == FTEMask.TriggerCondition.OnPress ? pressCount : clickCount; }
    }

    void Update()
    {
        if (string.IsNullOrEmpty(triggerName))
        {
            return;
        }
        FTEMask fte = SingleInstanceComponent<FTEMask>.Get();
        if (fte != null && fte.GetTrigger(triggerName) == null)
        {
            fte.AddTrigger(triggerName, this);
        }
    }

    void OnClick()
    {
        clickCount++;
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            pressCount++;
        }
    }

    /// <summary>
    /// Screen rectangle of the object, from its widget size, through the UI camera.
    /// </summary>
    public Rect GetScreenRect()
    {
        Camera cam = App.GUIMgr.currentCamera.cachedCamera;
        UIWidget widget = GetComponent<UIWidget>();
        Vector3 half = widget != null ? new Vector3(widget.width * 0.5f, widget.height * 0.5f, 0f) : Vector3.zero;
        Vector3 p1 = cam.WorldToScreenPoint(transform.TransformPoint(-half));
        Vector3 p2 = cam.WorldToScreenPoint(transform.TransformPoint(half));
        float xMin = Mathf.Min(p1.x, p2.x);
        float yMin = Mathf.Min(p1.y, p2.y);
        return new Rect(xMin, yMin, Mathf.Abs(p2.x - p1.x), Mathf.Abs(p2.y - p1.y));
    }
}
