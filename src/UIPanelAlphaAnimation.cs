
/// <summary>
/// Fades a UIPanel by tweening its "alpha" float property between two values.
/// </summary>
public class UIPanelAlphaAnimation : FloatPropertyUpdateAnimation
{
    public UIPanelAlphaAnimation(UIPanel target, float beginAlpha, float endAlpha, float animDuration = 2f)
        : base(target, beginAlpha, endAlpha, "alpha", animDuration)
    {

    }
}
