/*
 * Fills a toaster for a gained general: Init casts the info to GainGeneralToasterInfo, lowercases
 * the general name to build the text key and the portrait sprite name, then sets the stars from
 * the general_stats row.
 */
using UnityEngine;

/// <summary>
/// Pop-up announcing a general the player has gained: portrait, name and star quality. It stays
/// until clicked or hidden.
/// </summary>
public class GainGeneralToaster : Toaster
{
    public class GainGeneralToasterInfo : ToasterInfo
    {
        public string generalName;

        public GainGeneralToasterInfo(string generalName)
        {
            this.generalName = generalName;
            this.toasterType = ToasterType.GainGeneral;
            this.blocked = true;
        }
    }

    public UILabel lblTitle;
    public UILabel lblName;
    public UISprite sprGeneral;
    public GeneralStars stars;

    public override void Init(ToasterInfo toasterInfo)
    {
        base.Init(toasterInfo);

        var info = (GainGeneralToasterInfo)toasterInfo;
        // The lowercased name builds both keys; for example, "Abc" gives "general.abc.name" and
        // "gnr_icon_abc".
        string key = info.generalName.ToLower();
        lblTitle.text = DI18n.T("toaster.gain_general");
        lblName.text = DI18n.T("general." + key + ".name");
        sprGeneral.spriteName = "gnr_icon_" + key;

        var gds = GDSKit.general_stats.GetInstance(info.generalName);
        // When the lookup returns null, the stars are left as they were.
        if (gds != null)
        {
            stars.SetData(gds.general_quality);
        }
    }
}
