/*
 * Dialog for choosing how many troops to train, using a slider and plus/minus buttons. SetData
 * stores the limits and the troop stats, then refreshes the display. Every change of count goes
 * through RefreshUIDependOnTrainingCount, which updates the food cost, the time, the instant-train
 * ruby cost and the state of the train button. Confirming reads the count back from the label and
 * passes it to trainingHdl or instanceTrainingHdl.
 */
using System;
using UnityEngine;

public class TrainingConfirmDialog : GUIDialog
{
    public Action<ulong> trainingHdl;
    public Action<ulong> instanceTrainingHdl;

    public Color yesColor;
    public Color noColor;

    //button
    public UIButton btnTrain;
    public UIButton btnInstant;

    //label
    public UILabel lblTrainingCount;
    public UISlider sldTrainingCount;
    public UILabel lblOwnedCount;
    public UILabel lblCost;
    public UILabel lblRuby;
    public UILabel lblTime;
    public UILabel lblOwned;

    //texture
    public LoadTexture texTroop;

    public UILabel lblTroopName;

    public UILabel lblBtnTrain;
    public UILabel lblBtnInstant;
    public UILabel lblResourceCost;

    //sprite
    public UISprite sprMark;

    public UIButton btnAdd;
    public UIButton btnSubstract;

    public UILabel lblTitle;

    /// <summary>
    /// Upper bound of the slider and the add button.
    /// </summary>
    private int _maxCount;
    private ulong _trainingCount;
    /// <summary>
    /// Count the player can train normally. Counts above it disable the train button and show the
    /// "false" mark, but instant training still accepts them.
    /// </summary>
    private ulong _defaultCount;
    private ulong _ownedRuby;

    private GDSKit.troop_stats _troopStats;

    /// <summary>
    /// Set while code writes the slider value, so that change callbacks raised by that write are
    /// ignored.
    /// </summary>
    private bool _valueChangedInCode;

    void Start()
    {
        lblResourceCost.text = DI18n.T("common.require") + ":";
        lblBtnTrain.text = DI18n.T("button.training");
        lblBtnInstant.text = DI18n.T("button.instant_train");
        lblOwned.text = DI18n.T("dialog.troop_own");
        lblTitle.text = DI18n.T("common.train");
    }

    // display
    public void SetData(int maxCount, ulong defaultCount, ulong ownedRuby, ulong owned, GDSKit.troop_stats troopStats)
    {
        _maxCount = maxCount;
        _defaultCount = defaultCount;
        // Never starts at zero. If nothing is affordable the count still starts at 1 and shows as
        // not OK.
        _trainingCount = defaultCount > 0 ? defaultCount : 1L;
        _ownedRuby = ownedRuby;
        _troopStats = troopStats;

        lblTroopName.text = DI18n.T("troop." + _troopStats.troop_name + "_" + _troopStats.troop_level + ".name");
        lblOwnedCount.text = owned.ToString();

        // display image
        string image = troopStats.troop_name.ToLower() + "_" + troopStats.troop_level;
        texTroop.spriteName = image;

        RefreshTrainingCount();
    }

    //slider event
    void SetTrainingCount()
    {
        // Maps the slider's 0..1 range onto 1.._maxCount and truncates. For example, with a max of
        // 100 and a value of 0.5, 1 + 99 × 0.5 = 50.5, which becomes 50.
        _trainingCount = (ulong)(1.0f + (_maxCount - 1) * sldTrainingCount.value);

        RefreshUIDependOnTrainingCount(_trainingCount <= _defaultCount);
    }

    // 计算所需资源和时间等等。
    void RefreshUIDependOnTrainingCount(bool isOK = true)
    {
        lblTrainingCount.text = _trainingCount.ToString();

        int rubyCost = 0;
        if (_troopStats != null)
        {
            sprMark.spriteName = "com_icon_" + (isOK ? "true" : "false");
            sprMark.color = isOK ? yesColor : noColor;

            lblCost.text = (_troopStats.need_food * (int)_trainingCount).ToString();
            // The product is divided by 1000 with integer division and clamped to at least 1. So
            // need_time 300 with a count of 2 gives 600 / 1000 = 0, which is shown as 1.
            lblTime.text = TimeFormatter.FormatH2M2S2Trim(Mathf.Max(_troopStats.need_time * (int)_trainingCount / 1000, 1));

            rubyCost = App.ProxyMgr.TroopProxy.GetInstantTrainRuby(_troopStats, _trainingCount);

            lblRuby.text = rubyCost.ToString();
        }

        btnTrain.isEnabled = _trainingCount <= _defaultCount;
    }

    public void OnSliderValueChanged()
    {
        if (!_valueChangedInCode)
        {
            SetTrainingCount();
        }
    }

    public void OnTrainClick()
    {
        // Takes the count from the label rather than the field, so the value sent is whatever was
        // last displayed.
        _trainingCount = Convert.ToUInt64(lblTrainingCount.text);

        if (trainingHdl != null)
        {
            trainingHdl(_trainingCount);
        }
    }

    public void OnInstanceTrainClick()
    {
        _trainingCount = Convert.ToUInt64(lblTrainingCount.text);

        if (instanceTrainingHdl != null)
        {
            instanceTrainingHdl(_trainingCount);
        }
    }

    //event include substract and add
    public void OnSubstractClick()
    {
        // Stops at 1, so the count can never reach zero.
        if (_trainingCount > 1)
        {
            _trainingCount--;

            RefreshTrainingCount();
        }
    }

    public void OnAddClick()
    {
        if (_trainingCount < (ulong)_maxCount)
        {
            _trainingCount++;

            RefreshTrainingCount();
        }
    }

    void RefreshTrainingCount()
    {
        _valueChangedInCode = true;
        // Writing the slider here can raise OnSliderValueChanged. The flag stops that callback
        // from recomputing the count from the slider and overwriting the step just made.
        sldTrainingCount.value = (float)_trainingCount / _maxCount;
        _valueChangedInCode = false;

        RefreshUIDependOnTrainingCount(_trainingCount <= _defaultCount);
    }
}
