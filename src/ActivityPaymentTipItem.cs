/*
 * Puts one tip string into its label, doing nothing if no label is assigned.
 */
using UnityEngine;

public class ActivityPaymentTipItem : MonoBehaviour
{
    public UILabel tipLb;

    public void SetData(string str)
    {
        if (tipLb != null)
        {
            tipLb.text = str;
        }
    }
}
