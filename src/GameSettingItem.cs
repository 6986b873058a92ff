/*
 * Displays one game setting as either a radio/toggle row or a slider row, chosen by the info's
 * isRadio flag. SetData copies the info into the widgets. OnPbValueChanged and OnSelect pass user
 * changes to the info's handlers and write them back into the info, which can trigger a redraw.
 * Width alignment runs through coroutines that wait until Start has cached the label anchors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameSettingItem : MonoBehaviour {
    public GameObject radioContent;
    public GameObject checkContent;

    public UISprite sprToggleBg;

    public UILabel lblName;
    public UILabel lblDesc;

    public UISprite sprPbFg;
    public UISprite sprThumb;
    public UIToggle tglChecked;
    public GameObject goRecommended;
    public UIProgressBar pbGameSetting;

    public Color pbFgValidatedColor;
    public Color pbFgInvalidatedColor;

    public UILabel lblCommended;

    public GUIAnchor nameAnchor; 
    public GUIAnchor descAnchor; 

    private GameSettingMgr.GameSettingInfo _info;
    private bool _isRadio;

    void Start() {
        // The adjust coroutines poll these fields, so they wait until Start has run.
        nameAnchor = lblName.GetComponent<GUIAnchor>();
        descAnchor = lblDesc.GetComponent<GUIAnchor>();

        lblCommended.text = DI18n.T("common.recommend");
    }

    public void SetData(GameSettingMgr.GameSettingInfo info, bool adjust = true) {
        _info = info;

        IsRadio = info.isRadio;

        lblName.text = info.name;
        // A description handler, when present, takes priority over the static desc text.
        if (_info.getDescHandler != null)
        	lblDesc.text = info.getDescHandler(); 
        else 
        	lblDesc.text = info.desc;

        tglChecked.group = info.group;
        tglChecked.value = info.isChecked;
        pbGameSetting.value = info.orgPbVal;

        // Radio rows show only the recommended badge. Slider rows instead tint the bar and thumb
        // by whether the setting is checked.
        if (_isRadio) {
            goRecommended.SetActive(info.isRecommended);
        }
        else {
            sprPbFg.color = (info.isChecked) ? pbFgValidatedColor : pbFgInvalidatedColor;
            sprThumb.spriteName = (info.isChecked) ? "com_slider_thumb" : "com_slider_thumb_grey";
        }

        if (adjust)
            AdjustSelf();
    }

    public bool IsRadio {
        get {
            return _isRadio;    
        }
        set {
            // Exactly one of the two content roots is active at a time.
            radioContent.SetActive(value);
            checkContent.SetActive(!value);

            _isRadio = value;
        }
    }

    IEnumerator AdjustSelfCo() {
        while (nameAnchor == null || descAnchor == null) {
            yield return null;
        }

        if (lblName == null || lblDesc == null) {
            yield break;
        }

        nameAnchor.SetDirty();
        descAnchor.SetDirty();

        yield break;
    }

    public void AdjustSelf() {
        App.TaskMgr.Exec(AdjustSelfCo());
    }

    public void AdjustSelfToBenchmarck(GameSettingItem other) {
        App.TaskMgr.Exec(AdjustSelfToBenchmarckCo(other));
    }

	public IEnumerator AdjustSelfToBenchmarckCo(GameSettingItem other) {
        // Lets the labels size to their text so that their widths can be compared.
        lblName.overflowMethod = UILabel.Overflow.ResizeFreely;
        lblDesc.overflowMethod = UILabel.Overflow.ResizeFreely;

        nameAnchor.useWidgetSize = false;
        descAnchor.useWidgetSize = false;

        while (nameAnchor == null || descAnchor == null || 
               other.nameAnchor == null || other.descAnchor == null) {
            yield return null;
        }

        // Takes the larger of the two widths, so repeated pairwise calls converge on the widest
        // row.
        nameAnchor.Width = Mathf.Max(other.nameAnchor.Width, nameAnchor.Width);
        descAnchor.Width = Mathf.Max(other.descAnchor.Width, descAnchor.Width);

        // Yields AdjustSelfCo, which marks both anchors dirty to apply the new widths.
        yield return AdjustSelfCo();
    }

    public void OnPbValueChanged() {
        if (_info.valueSetHandler != null)
            _info.valueSetHandler(pbGameSetting.value);
        // Stores the value in the info so that later SetData calls restore the slider position.
        _info.orgPbVal = pbGameSetting.value;

        // When needRefresh is set, the row is redrawn from the updated info without re-running the
        // width adjustment.
        if (_info.needRefresh)
            SetData(_info, false);
    }

    public void OnSelect() {
        if (_info.selectHandler != null)
            _info.selectHandler(tglChecked.value);

        // Keeps the info's checked state in step with the toggle, which SetData reads back when
        // refreshing.
        _info.isChecked = tglChecked.value;

        if (_info.needRefresh)
            SetData(_info, false);
    }
}
