/*
 * Displays one general in the collection grid and greys out the portrait of a general not yet
 * collected. On tap it runs the supplied detail callback and redraws itself from the same info.
 */
using UnityEngine;
using System;

public class IllustrationGeneralItem : MonoBehaviour
{
    public LoadTexture generalTexture;
    public GeneralColor colorPicker;
    public UILabel lblGeneralName;
    public Action hdlDetail;
    public UISprite sprNewFlag;
    public UISprite sprQuality;
    public UISprite sprTroop;
    static string origShaderName = "Hidden/Unlit/Transparent Colored 2";
    static string greyShaderName = "Hidden/Custom/GreyColor 2";
    IllustrationView.IllustrationGeneralInfo vo;
    public void SetData(IllustrationView.IllustrationGeneralInfo gi)
    {
        this.vo = gi;
        this.generalTexture.spriteName = "gnr_middle_" + gi.gds.general_icon.ToLower();
        this.lblGeneralName.text = DI18n.T("general." + gi.gds.general_name + ".name");
        this.lblGeneralName.color = colorPicker.GetGeneralColor(gi.gds.general_quality);
        this.sprNewFlag.gameObject.SetActive((gi.isUnlocked && gi.isNew));
        this.sprQuality.spriteName = "general_quality" + gi.gds.general_quality;
        this.sprTroop.spriteName = "icon_" + gi.gds.recommend_troop;
        string shaderName = gi.isUnlocked ? origShaderName : greyShaderName;
        hdlDetail = gi.callback;
        // Shader.Find runs only when the required shader differs from the current one.
        if (this.generalTexture.shader.name != shaderName)
        {
            this.generalTexture.shader = Shader.Find(shaderName);
        }
        // Locked generals get both the grey shader and a half-intensity tint.
        this.generalTexture.color = vo.isUnlocked ? Color.white : new Color(0.5f, 0.5f, 0.5f);
    }

    public void Reset()
    {
        this.vo = null;
        this.generalTexture.spriteName = string.Empty;
        this.hdlDetail = null;
    }


    public void OnBtnDetailClicked()
    {
        if (hdlDetail != null)
        {
            hdlDetail();
            // Redraws from the stored info, so changes the callback made to it, such as a cleared
            // new flag, show at once. After Reset the null handler makes this a no-op.
            SetData(vo);
        }
    }
}
