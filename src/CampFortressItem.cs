/*
 * Drives one fortress row in the camp war UI from a FrontierFortress record. InitFortress sets the
 * name, buff text and coordinate-button callback from the tile's rule; SetData chooses the
 * neutral, occupied or in-progress look and colours; SetProgress, also called by OnHeartBeat,
 * turns elapsed occupation time into the bar value. Start reads the occupation duration and shows
 * the neutral state until data arrives.
 */
using System;
using UnityEngine;

public class CampFortressItem : MonoBehaviour
{
    public UILabel lbFortressName;
    public UIButton coordButton;
    public LoadTexture buildingTex;
    public GameObject notOccspriteObj;  //未占领
    public UISprite sprOccCamp;    //已占领

    public UILabel lbTotoalTime;
    public FortressBuffItem buffItem;
    public UIProgressBar progress;
    public UISprite progressFront;
    public UISprite progressThumb;
    public UILabel buffTitle;
    public GameObject occSucessObj;  //占领成功
    public UILabel lbOcccSucess;  //占领成功
    public GameObject effectSucess;  //特效

    public Animator anim;
    public Color myCampProgressFrontColor;
    public Color otherCampProgressColor;
    public Color normalBuffDescColor;
    public Color finishBuffDescColor;
    /// <summary>
    /// Called with the tile id when the coordinate button is clicked; skipped while unset or before
    /// InitFortress has stored a tile.
    /// </summary>
    public Action<string> clickCoordHandler;

    private proto_structs.FrontierFortress fortressInfo;
    /// <summary>
    /// Occupation duration in seconds: 20 minutes unless Start reads a parameter value. SetProgress
    /// divides elapsed time by it.
    /// </summary>
    private int totalOccTime = 20 * 60;
    private string fortressTile = string.Empty;


    void Start()
    {
        buffTitle.text = DI18n.T("border_fortress.warfare.reward");
        int time = 20 * 60;
        lbOcccSucess.text = DI18n.T("border_fortress.warfare.occupied");
        // The parameter is in minutes, e.g. 30 becomes 1800 seconds. The label shows the same
        // value that totalOccTime holds.
        if (GDSKit.parameter.HasInstance("fortress_occupied_time"))
        {
            if (GDSKit.parameter.HasInstance("fortress_occupied_time"))
            {
                 time = Convert.ToInt32(GDSKit.parameter.GetInstance("fortress_occupied_time").parameter_value)*60;
            }
            else
            {
                time = 20 * 60;
            }

            totalOccTime = time;
        }

        lbTotoalTime.text = TimeFormatter.FormatH2M2S2Trim(time,-1);
        SetFortressNeutralStatus();
    }
    
    public void SetData(proto_structs.FrontierFortress fortressInfo)
    {
        this.fortressInfo = fortressInfo;

        //SetValue
        buildingTex.spriteName = "fortress_common";
        // A null record changes only the texture and leaves the rest of the row as it was.
        if (fortressInfo != null)
        {
            bool roundBegin = fortressInfo.roundBegin;
            proto_structs.CampType camp = fortressInfo.takenBy;
            if (camp == proto_structs.CampType.CAMP_TYPE_NEUTRAL)
            {
                SetFortressNeutralStatus();
                return;
            }
            else
            {
                notOccspriteObj.SetActive(false);
                sprOccCamp.gameObject.SetActive(true);
                sprOccCamp.spriteName = GetCampSpr(camp);
                if (camp == App.ProxyMgr.PlayerProxy.player.campType)
                {
                    progressFront.color = myCampProgressFrontColor;
                }
                else
                {
                    progressFront.color = otherCampProgressColor;
                }

                // With roundBegin false the taking camp holds the fortress: success marker,
                // finished buff colour and effect. With it true the occupation is still running,
                // so the thumb and the looping animation are shown.
                if (!roundBegin)
                {
                    //turn area has Occ
                    occSucessObj.SetActive(true);
                    progressThumb.gameObject.SetActive(false);
                    buffItem.lblBuffDesc.color = finishBuffDescColor;

                    ShutDownAnim();
                    ShowSucessEffect();
                }
                else
                {
                    //wait state
                    occSucessObj.SetActive(false);
                    progressThumb.gameObject.SetActive(true);
                    buffItem.lblBuffDesc.color = normalBuffDescColor;
                    HideSucessEffect();

                    ShowOccAnim();
                }

                // The thumb icon is picked from RankListProxy.CampIcon by the numeric camp value.
                progressThumb.spriteName = RankListProxy.CampIcon[(int)fortressInfo.takenBy];

                SetProgress(fortressInfo);
            }
        }
    }

    void SetProgress(proto_structs.FrontierFortress fortressInfo)
    {
        if (fortressInfo == null)
        {
            return;
        }
        bool roundBegin = fortressInfo.roundBegin;
        if (roundBegin)
        {
            if (fortressInfo.takenBy == proto_structs.CampType.CAMP_TYPE_NEUTRAL)
            {
                //UI Effect
                progressThumb.gameObject.SetActive(false);
                progress.value = 1;
            }
            else
            {
                // Example: with totalOccTime 1200 and 300 s elapsed, percent is 0.25 and the bar
                // shows 0.75, draining toward 0 as occupation proceeds.
                ulong occTime = (App.ProxyMgr.ApplicationProxy.CurrentServerTime - fortressInfo.ffTakenAt);

                ///时间过长，程序冻结，服务器导致 发现残血，进度条重置的问题
                ///假设出现这种情况，直接判定为进入占领时间，并保持等待刷新
                double percent = occTime / (double)totalOccTime;
                if (percent > 1d)
                {
                    progressThumb.gameObject.SetActive(false);
                    percent = 1;
                }
                else if (percent <= 0d)
                {
                    progressThumb.gameObject.SetActive(false);
                    percent = 0;
                }

                progress.value = 1f - (float)percent;
            }
        }
        else
        {
            // Outside a round the bar is full for a neutral fortress and empty for a held one.
            progressThumb.gameObject.SetActive(false);
            if (fortressInfo.takenBy == proto_structs.CampType.CAMP_TYPE_NEUTRAL)
            {
                progress.value = 1;
            }
            else
            {
                progress.value = 0;
            }
        }
    }

    /// <summary>
    /// Recomputes the bar from the stored record, so it advances with server time between data
    /// updates.
    /// </summary>
    public void OnHeartBeat(object param)
    {
        SetProgress(fortressInfo);
    }

    public void InitFortress(string fortressTitle)
    {
        fortressTile = fortressTitle;
        // The display name comes from a localisation key built from the tile id.
        lbFortressName.text = DI18n.T("border_fortress." + fortressTitle + ".name");
        UIEventListener.Get(coordButton.gameObject).onClick = OnClickCoord;
        SetBuffItem(fortressTile);
    }

    private void SetBuffItem(string fortressTitle)
    {
        var config = GDSKit.border_fortress_rule.GetInstance(fortressTitle);
        // A tile with no rule leaves the buff item unchanged.
        if (config == null)
        {
            return;
        }

        buffItem.gameObject.SetActive(true);
        buffItem.icon.spriteName = config.buff_icon;
        // buff_value is scaled by 100 for display, e.g. 0.1 becomes 10 in the description's
        // buff_value placeholder.
        float percent = GDSKit.buff_table.GetInstance(config.buff_id).buff_value * 100;
        var dic = new System.Collections.Generic.Dictionary<string, object>();
        dic.Add("buff_value", percent);
        buffItem.lblBuffName.text = DI18n.T("border_fortress." + fortressTitle + ".buff.name");
        buffItem.lblBuffDesc.text = DI18n.T("border_fortress." + fortressTitle + ".buff.desc", dic);
    }

    private void OnClickCoord(GameObject btn)
    {
        if (clickCoordHandler != null && !string.IsNullOrEmpty(fortressTile))
        {
            clickCoordHandler(fortressTile);
        }
    }

    private void SetFortressNeutralStatus()
    {
        sprOccCamp.gameObject.SetActive(false);    //已占領
        notOccspriteObj.SetActive(true);  //未占领
        progress.value = 1;
        progressThumb.gameObject.SetActive(false);
        buffItem.lblBuffDesc.color = normalBuffDescColor;
        occSucessObj.SetActive(false);

        ShutDownAnim();
        HideSucessEffect();
    }

    private string GetCampSpr(proto_structs.CampType camp)
    {
        if (camp == proto_structs.CampType.CAMP_TYPE_NEUTRAL)
        {
            return string.Empty;
        }

        // Sprite name is the prefix plus the numeric camp value.
        return "login_camp" + (int)camp;
    }

    private void ShowOccAnim()
    {
        // Deactivating and reactivating the object plays the animation from the start again, even
        // if it was already showing.
        anim.enabled = true;
        anim.gameObject.SetActive(false);
        anim.gameObject.SetActive(true);
    }

    private void ShutDownAnim()
    {
        anim.enabled = false;
    }

    private void ShowSucessEffect()
    {
        //QA : reactive
        effectSucess.SetActive(false);
        effectSucess.SetActive(true);
    }

    private void HideSucessEffect()
    {
        effectSucess.SetActive(false);
    }
}
