/*
 * Fills the name and value labels of one troop property row.
 */
using UnityEngine;

public class TroopTextPropertyItem : MonoBehaviour
{
    public UILabel lblPropName;
    public UILabel lblPropValue;

    public void SetData(string propName, string propVal) {
        lblPropName.text = propName;
        lblPropValue.text = propVal;
    }
}
