/*
 * Building HP bar whose tint tweens over 0.2 seconds toward one of three colours, chosen by the
 * bar's value.
 */
using UnityEngine;

public class TargetBar : MonoBehaviour
{
    public Color safeColor;
    public Color warningColor;
    public Color dangerousColor;
    public float safeLevel = 0.7f;
    public float dangerousLevel = 0.4f;
    public GameObject tweenTarget;
    public UIProgressBar progressBar;

    /// <summary>
    /// With the defaults, values above 0.7 get the safe colour, values above 0.4 up to 0.7 get the
    /// warning colour, and 0.4 or below gets the danger colour.
    /// </summary>
    public void OnBloodChange()
    {
        var progress = progressBar.value;
        if (progress > safeLevel)
        {
            UpdateColor(safeColor);
        }
        else if (progress <= safeLevel && progress > dangerousLevel)
        {
            UpdateColor(warningColor);
        }
        else
        {
            UpdateColor(dangerousColor);
        }
    }

    private void Start()
    {
        if (progressBar == null)
        {
            progressBar = GetComponent<UIProgressBar>();
        }
    }

    private void UpdateColor(Color c)
    {
        var tt = TweenColor.Begin(tweenTarget, 0.2f, c);
    }
}
