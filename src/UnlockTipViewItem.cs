/*
 * Shows one unlock tip as a single label, with title and detail in their own colours, plus the
 * tip's icon sprite.
 */
using UnityEngine;


public class UnlockTipViewItem : MonoBehaviour
{
    public UILabel lblTxt;
    public UISprite sprTip;
    public Color colTitle;
    public Color colDetail;

    public void SetData(UnlockTipVO tip)
    {
        this.lblTxt.text = Utils.ToHtmlColor(colTitle) + tip.Title + "  " + Utils.ToHtmlColor(colDetail)+tip.Detail;
        this.sprTip.spriteName = tip.Icon;
        
    }
}
