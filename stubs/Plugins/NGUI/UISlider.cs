// Stand-in for NGUI's UISlider: a progress bar the player can set (by dragging in the real one); same value and onChange.
public class UISlider : UIProgressBar
{
}
