/*
 * Holds a tip label and an info label, with no behaviour.
 */
using UnityEngine;

public class CampWarDescItem : MonoBehaviour {

    public UILabel lbTip;
    public UILabel lbInfo;
}
