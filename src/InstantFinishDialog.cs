/*
 * Shows the instant-finish dialog for one job: title, description, an icon filled by a loader
 * coroutine the caller supplies, a progress bar, time left, gold cost and the instant, free and
 * item buttons. SetData fills the fixed parts once and stores the job id; Refresh redraws only the
 * parts that change over time and can be called again on each update. The instant button reports
 * the stored job id through hdlBtnInstantClicked.
 */
using System;
using System.Collections;

using UnityEngine;

public class InstantFinishDialog : GUIDialog
{
    /// <summary>
    /// Coroutine that shows either the sprite or the texture and sets it from the given name;
    /// SetData runs it through App.TaskMgr.
    /// </summary>
    public delegate IEnumerator JobSprLoader(UISprite researchIcon, LoadTexture texIcon, string prefabName);

    public UILabel lblTitle;

    public UILabel lblDesc;

    public LoadTexture texIcon;

    public UIProgressBar pbJob;

    public UILabel lblTimeLeft;

    public UISprite researchIco;

    public UIButton btnInstant;

    public UILabel lblInstant;

    public UILabel lblGoldDemand;

    public UISprite sprGold;

    public UIButton btnFree;
    public UILabel lblFree;
    public UILabel lblFixUseItem;

    public SpeedUpItemListView itemListView;

    string jobID;

    public Action<string> hdlBtnInstantClicked;

    public void SetData(string jobID, Tupple<string,string,JobSprLoader,string> jobInfo, InstantFinishMediator.FinishInfo finishInfo)
    {
        this.jobID = jobID;

        App.TaskMgr.Exec(jobInfo.Item3(researchIco, texIcon, jobInfo.Item4));

        //resize trim from the texIcon
        this.texIcon.GetComponent<GUIAnchor>().SetDirty();

        lblTitle.text = jobInfo.Item1;
        lblTitle.GetComponent<GUIAnchor>().SetDirty();

        lblDesc.text = jobInfo.Item2;
        lblDesc.GetComponent<GUIAnchor>().SetDirty();

        // Without a description the title is moved 30 units down from its current position.
        if(string.IsNullOrEmpty(jobInfo.Item2))
        {
            GUIAnchor title = lblTitle.GetComponent<GUIAnchor>();
            title.Position = new Vector2(title.Position.x, title.Position.y - 30.0f);
        }

        lblFixUseItem.text = DI18n.T("common.use_item");

        lblInstant.text = DI18n.T("button.instant-finish");
        lblInstant.GetComponent<GUIAnchor>().SetDirty();

        lblFree.text = DI18n.T("button.free-speedup");
        lblFree.GetComponent<GUIAnchor>().SetDirty();

        Refresh(finishInfo);

        FTEMask.AddTrigger("InstantDialogInstantButton", btnInstant.gameObject, FTEMask.TriggerCondition.OnClick);
        FTEMask.AddTrigger("InstantDialogFreeButton", btnFree.gameObject, FTEMask.TriggerCondition.OnPress);
    }

    public void Refresh(InstantFinishMediator.FinishInfo finishInfo)
    {
        if (finishInfo.timeRemain > 0)
        {
            lblTimeLeft.text = TimeFormatter.FormatH2M2S2Trim(finishInfo.timeRemain);
        }
        else
        {
            lblTimeLeft.text = "-";
        }
        lblGoldDemand.text = finishInfo.ruby.ToString();
        
        // rate is the elapsed fraction, so the bar shows what remains: 0.75 elapsed fills it to
        // 0.25.
        pbJob.value = 1.0f - finishInfo.rate;
        lblGoldDemand.GetComponent<GUIAnchor>().SetDirty();

        // Gold cost and instant button show only for paid jobs that are not marches; the free
        // button shows whenever the job is free, so a paid march shows neither.
        bool showInstantArea = !finishInfo.free && !JobProxy.IsMarchJob(finishInfo.jobType);
        Utils.SetActive(lblGoldDemand.gameObject, showInstantArea);
        Utils.SetActive(sprGold.gameObject, showInstantArea);
        Utils.SetActive(btnInstant.gameObject, showInstantArea);
        Utils.SetActive(btnFree.gameObject, finishInfo.free);
    }

    public void OnBtnInstantClicked()
    {
        if (hdlBtnInstantClicked != null)
        {
            hdlBtnInstantClicked(jobID);
        }
    }
}
