/*
 * Drives the outer city creation dialog. On open it initializes the view with the index passed as
 * the open parameter, registers tutorial triggers on both choice frames and selects the economy
 * frame. Clicking a frame switches the selected type. Clicking create asks for confirmation naming
 * that type, then closes the dialog, sends the create request and switches to the new outer city
 * in the request callback.
 */
using proto_structs;
using System.Collections.Generic;
using UnityEngine;

public class OuterCityCreateMediator : Mediator<OuterCityCreateDialog>
{
    public override void OnRegister()
    {
        base.OnRegister();

        UIEventListener.Get(View.btnCreate.gameObject).onClick = (GameObject go) =>
        {
            Dictionary<string, object> transData = new Dictionary<string, object>();
            // Any type other than economy is named as the military city in the confirmation text.
            if (View.outerCityType == SatelliteCityType.CITY_TYPE_ECONOMY)
            {
                transData.Add("secondary_city_name", DI18n.T("building.economy_secondary_city.name"));
            }
            else
            {
                transData.Add("secondary_city_name", DI18n.T("building.military_secondary_city.name"));
            }
            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, System.Action>(DI18n.T("popup.secondary_city.build_confirm", transData), () =>
            {
                // The dialog closes before the request is sent, and the switch to the new city
                // happens only in the request callback.
                View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                App.ProxyMgr.OuterCityProxy.RequestCreateOuterCity(View.outerCityIndex, View.outerCityType, () =>
                {
                    GameUtils.SwitchToOuterCity(View.outerCityIndex);
                });
            }), null, null, GUIMgr.GUIDialogWaitOption.WaitForEndOfQueue);
        };

        UIEventListener.Get(View.frame1).onClick = (GameObject go) =>
        {
            OnSelectFrame(SatelliteCityType.CITY_TYPE_ECONOMY);
        };

        UIEventListener.Get(View.frame2).onClick = (GameObject go) =>
        {
            OnSelectFrame(SatelliteCityType.CITY_TYPE_MILITARY);
        };
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        // The open parameter must be a boxed int index; OnSelectFrame runs last so economy is the
        // default selection.
        View.Init((int)param);

        //注册教学蒙层
        FTEMask.AddTrigger("OuterCityCreateSelectEconomy", View.frame1, -1);
        FTEMask.AddTrigger("OuterCityCreateSelectMilitary", View.frame2, -1);

        OnSelectFrame(SatelliteCityType.CITY_TYPE_ECONOMY);
    }

    public void OnSelectFrame(SatelliteCityType cityType)
    {
        Color frameColorEcon = Color.white;
        Color frameColorMili = Color.white;

        float scaleEcon = 1.0f;
        float scaleMili = 1.0f;

        // The selected frame keeps white and full scale, while the other is tinted gray at about
        // 159 of 255 and shrunk to 85 percent.
        if (cityType == SatelliteCityType.CITY_TYPE_ECONOMY)
        {
            frameColorMili = new Color(0.62352943f, 0.62352943f, 0.62352943f);
            scaleMili = 0.85f;
        }
        else
        {
            frameColorEcon = new Color(0.62352943f, 0.62352943f, 0.62352943f);
            scaleEcon = 0.85f;
        }

        View.sprResDisplayImage.color = frameColorEcon;
        View.lblResDescription.color = frameColorEcon;
        View.sprbackimageLeft1.color = frameColorEcon;
        View.sprbackimageRight1.color = frameColorEcon;
        View.lblResCityTitle.color = frameColorEcon;
        View.root1.gameObject.transform.localScale = new Vector3(scaleEcon, scaleEcon, scaleEcon);

        View.sprMilitaryDisplayImage.color = frameColorMili;
        View.lblMilitaryDescription.color = frameColorMili;
        View.sprbackimageLeft2.color = frameColorMili;
        View.sprbackimageRight2.color = frameColorMili;
        View.lblMilitaryCityTitle.color = frameColorMili;
        View.root2.gameObject.transform.localScale = new Vector3(scaleMili, scaleMili, scaleMili);

        // The create button reads this stored type for both its confirmation text and its request.
        View.outerCityType = cityType;
    }
}
