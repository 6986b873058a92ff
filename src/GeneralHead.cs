/*
 * Shows a general's portrait and quality frame from the general's name, and mirrors the portrait
 * horizontally for defenders.
 */
using UnityEngine;

public class GeneralHead : MonoBehaviour
{
    public UISprite head;
    public UISprite quality;

    public void SetData(string generalName, bool isAttacker = true)
    {
        // A null name leaves both sprites unchanged, and the quality sprite name ends in the
        // general_quality value from game data.
        if (generalName == null)
            return;
        head.spriteName = "gnr_icon_" + generalName.ToLower();
        quality.spriteName = "general_quality" + App.GDSMgr.Getgeneral_stats(generalName).general_quality;
        ChangeOrientation(isAttacker);
    }

    public void ChangeOrientation(bool isAttacker)
    {
        if (isAttacker)
        {
            head.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            head.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
    }
}
