/*
 * One category tab: SetData shows the checked or unchecked look with the same text and icon on
 * both, SetHourglass toggles an hourglass marker, and clicks report the tab's index.
 */
using System;
using UnityEngine;

public class ResearchToggle : MonoBehaviour {

  public UISprite sprChecked;
  public UILabel lblDesc1;
  public UISprite sprIcon1;

  public UISprite sprUnchecked;
  public UILabel lblDesc2;
  public UISprite sprIcon2;

  public UISprite sprHourglass;

  public GameObject hint;//紅點

  public Action<int> callback;

  private bool isActivate = false;
  private int idx;

  public void SetData(int idx, bool isActivate, string desc, string icon) {
    this.idx = idx;

    this.isActivate = isActivate;
    Utils.SetActive(sprChecked.gameObject, isActivate);
    Utils.SetActive(sprUnchecked.gameObject, !isActivate);

    lblDesc1.text = desc;
    lblDesc2.text = desc;

    sprIcon1.spriteName = icon;
    sprIcon2.spriteName = icon;
  }

  public void SetHourglass(bool active) {
    Utils.SetActive(sprHourglass.gameObject, active);
  }

  public void OnClick() {
    // Clicking the tab that is already active does not call back.
    if (isActivate) return;
    if (callback != null) {
      callback(idx);
    }
  }
}
