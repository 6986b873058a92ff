/*
 * Displays one research cell in the grid. SetData fills the icon, name, level and the unlock and
 * upgradable markers from a ResearchGraphVO. Update counts down a running job's progress bar and
 * remaining time from server time. Clicks go to callback with the cell's VO.
 */
using System;
using UnityEngine;
using GDSKit;

public class ResearchSlot : MonoBehaviour {
  private ResearchGraphVO vo;

  private ulong startTimeMS;
  private ulong endTimeMS;
  private bool haveJob;

  public UISprite sprBg;//按鈕狀態提示，便宜使用者目前狀態
  public UISprite sprIcon;//正常亮度      
  public UISprite sprIconGrey;//變暗圖示，需解鎖研究才能讓此處可見
  public UILabel lblDesc;//顯示研究名稱
  public UILabel lblLevel;//顯示等級
  public UIProgressBar pbJob;//進度條
  public UILabel lblJobTime;//倒數計時
  public GameObject upgradableTip;//可以開放研究

  public Action<ResearchGraphVO> callback;

  public ResearchGraphVO VO {
    get { return vo; }
  }

  public float PosX {
    get {
      return this.transform.localPosition.x;
    }
    set {
      this.transform.SetLocalX(value);
    }
  }

  public float PosY {
    get {
      return this.transform.localPosition.y;
    }
    set {
      this.transform.SetLocalY(value);
    }
  }

  public void SetData(ResearchGraphVO vo, string icon, string desc, string levelStr, ulong startTimeMS = 0, ulong endTimeMS = 0) {
    this.vo = vo;
    this.startTimeMS = startTimeMS;
    this.endTimeMS = endTimeMS;
    // A job shows only when the end time is after the start, so the default zeros show the level
    // label instead of the bar.
    haveJob = endTimeMS > startTimeMS;

    Utils.SetActive(this.sprIcon.gameObject, vo.isGraphicUnlocked);
    Utils.SetActive(this.sprIconGrey.gameObject, !vo.isGraphicUnlocked);
    this.sprIconGrey.spriteName = icon;
    this.sprIcon.spriteName = icon;
    this.lblDesc.text = desc;
    this.lblLevel.text = levelStr;
    Utils.SetActive(lblLevel.gameObject, !haveJob);
    Utils.SetActive(pbJob.gameObject, haveJob);

    Utils.SetActive(upgradableTip, vo.isUpgradable);

    // Unlocked cells get an orange background, locked ones white.
    this.sprBg.color = vo.isGraphicUnlocked ? new Color(1.0f, 0.6823f, 0.0f) : Color.white;//按鈕  
  }

  void Update() {
    if (null == App.ProxyMgr || App.ProxyMgr.ApplicationProxy == null) return;
    if (!haveJob) return;

    ulong curMs = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
    // Past the end time the countdown stops, and Update does nothing more until SetData is called
    // again.
    if (curMs >= endTimeMS) {
      haveJob = false;
      lblJobTime.text = "-";
      pbJob.value = 0;
    }
    else {
      float val = (float)(curMs - startTimeMS) / (float)(endTimeMS - startTimeMS);
      // The bar drains as time passes and never reads above 0.9. With start 0, end 10000 and now
      // 2500, val is 0.25, the bar reads 0.75 and 7 seconds remain.
      pbJob.value = 1.0f - Mathf.Clamp(val, 0.1f, 1.0f);
      int leftTime = (int)((endTimeMS - curMs) / 1000);
      lblJobTime.text = TimeFormatter.FormatH2M2S2Trim(leftTime, 3);
    }
  }

  public void OnSelfClicked() {
    if (callback != null) {
      callback(vo);
    }
  }
}
