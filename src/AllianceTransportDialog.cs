using UnityEngine;

/// <summary>
/// Send-resources dialog: one slider per resource (0 silver, 1 food, 2 wood) with its amount and
/// after-tax amount, the total against the cap, the target player and the travel time.
/// </summary>
public class AllianceTransportDialog : GUIDialog
{
    public UISlider[] sldResource;
    public UILabel[] lblLoadCount;
    public UILabel[] lblAfterTaxLoadCount;
    public UILabel lblLoadTotalCount;
    public UILabel lblTransportTime;
    public UILabel playerDesc;
    public UISprite playerIcon;
    public UIButton btnTransport;
    public UILabel lblTransportBtnText;

    /// <summary>
    /// Amount chosen for each resource, in slider order.
    /// </summary>
    [HideInInspector]
    public long[] mResource = new long[3];

    public void Init()
    {
        for (int i = 0; i < mResource.Length; i++)
        {
            mResource[i] = 0;
        }
        lblTransportTime.text = string.Empty;
        btnTransport.isEnabled = false;
    }
}
