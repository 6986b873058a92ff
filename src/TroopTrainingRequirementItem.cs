/*
 * Shows one requirement line with a tick or a cross by whether it is met, then marks the label's
 * anchor dirty after the text changes.
 */
using UnityEngine;

public class TroopTrainingRequirementItem : MonoBehaviour
{
    public UISprite sprYes;
    public UISprite sprNo;
    public UILabel lblReq;

    public void SetData(string req, bool yes)
    {
        sprYes.gameObject.SetActive(yes);
        sprNo.gameObject.SetActive(!yes);
        lblReq.text = req;
        var anchor = lblReq.GetComponent<GUIAnchor>();
        anchor.SetDirty();
    }
}
