/*
 * Formats one VIP perk as a single colored line on the name label: a localized description,
 * followed by two spaces and the value when there is one.
 */
using UnityEngine;

public class VIPDetailPropItem : MonoBehaviour
{
    public UILabel lblName;
    public UILabel lblValue;

    public Color descColor;
    public Color valueColor;

    public void SetData(VIPProxy.VIPPropertyVO vo)
    {
        string descStr = DI18n.T("dialog.vip." + vo.keyName);
        string valueStr = string.Empty;
        if (vo.propType == VIPProxy.VIPPropType.Percentage)
        {
            // Percent fractions are scaled and rounded, e.g. 0.15 gives "+15%".
            valueStr = "+" + Mathf.RoundToInt(vo.percentVal * 100) + "%";
        }
        else if (vo.propType == VIPProxy.VIPPropType.Value)
        {
            valueStr = vo.intVal.ToString();
        }
        else if (vo.propType == VIPProxy.VIPPropType.Unlock)
        {
            valueStr = string.Empty;
        }
        // Each part is wrapped in an NGUI color prefix and closed with [-].
        descStr = Utils.Color2NGUIPrefix(descColor) + descStr + "[-]";
        string final = string.Empty;
        if (string.IsNullOrEmpty(valueStr))
        {
            final = descStr;
        }
        else
        {
            valueStr = Utils.Color2NGUIPrefix(valueColor) + valueStr + "[-]";
            final = descStr + "  " + valueStr;
        }
        lblName.text = final;
    }
}
