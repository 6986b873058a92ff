/*
 * Shows one account entry: SetData copies the description, button text and click callback from an
 * AccountInfo, then marks both labels' anchors for re-layout, and OnBtnClick invokes the stored
 * callback if one is set.
 */
using UnityEngine;
using System;

public class AccountItem : MonoBehaviour {
    public UILabel lblDesc;
    public UILabel lblBtn;
    public System.Action onClickHandler;

    public void SetData(GameSettingMgr.AccountInfo info) {
        lblDesc.text = info.desc;
        lblBtn.text = info.btnDesc;
        onClickHandler = info.onClickHandler;

        lblDesc.GetComponent<GUIAnchor>().SetDirty();
        lblBtn.GetComponent<GUIAnchor>().SetDirty();
    }

    public void OnBtnClick() {
        if (onClickHandler != null)
            onClickHandler();
    }
}
