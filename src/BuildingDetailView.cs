/*
 * Drives a building dialog in four modes (build, upgrade, in progress, and info) from a ViewModel
 * passed to SetData. SetData fills the title, description, level and icon from the building's
 * name, then runs LoadSubView through App.TaskMgr. LoadSubView adds or removes the requirement and
 * unlock-tip subviews and clears the right icon anchor, then calls AfterLoadSubView, which picks
 * the buttons and labels shown for vm.type. The vm field keeps the last model so the coroutine and
 * AfterLoadSubView can read it. Button clicks only forward to the hdl* actions the caller assigns.
 */
using proto_structs;
using System.Collections.Generic;
using UnityEngine;

public class BuildingDetailView : GUIDialog
{
    /// <summary>
    /// Input for one SetData call. building must be set, since every localization key reads
    /// building.name. requirement is read (isOk, IsExchangeable) in the Build and Upgrade branches,
    /// so it must be non-null for those types.
    /// </summary>
    public class ViewModel
    {
        public bool recreateAll = false; // 全部清空重建内容（信息容器除外）
        public uint buildingLevel ;
        /// <summary>
        /// Selects the branch in AfterLoadSubView; Invalid or any unlisted value makes it throw
        /// NotSupportedException.
        /// </summary>
        public Type type;
        public Building building; // 必选
        public bool showRequirement; // 是否显示建造需求：info等界面不显示
        public RequirementProxy.CheckResult requirement; // 对应需求
        public List<Tupple<bool, EventDelegate.Callback>> jumpHooks; // 依次对应需求跳转
        public bool showBuildingIcon;
        public bool showUnlock;
        public List<UnlockTipVO> unlocktips;

        /// <summary>
        /// Shown through TimeFormatter.FormatH2M2S2Trim, and only in the Build and Upgrade modes.
        /// </summary>
        public int time; // 执行时间
        public int ruby; // 灵玉
        /// <summary>
        /// Used only in CancelOrSpeedUp mode, where it chooses the free speed-up button over the
        /// paid one.
        /// </summary>
        public bool freeSpeedUp;

    }
    
    public enum Type
    {
        Invalid = 0,

        Build,          // 建造界面
        Upgrade,        // 升级界面

        CancelOrSpeedUp,    // 构建和升级中：可以查看详情和加速或取消升级；
        Info,           // 建筑详细信息；可以拆除，不可加速和取消
    }

    public UISprite sprTitle;
    public UILabel lblTitle;
    public UILabel lblLevel;
    public UILabel lblDesc;
    public UILabel lblFixNextLevel;
    public UIButton btnBack;

    // 底部信息
    public UILabel lblTime;

    public UIButton btnBuild;
    public UILabel lblBuild;

    public UIButton btnInstant;
    public UILabel lblInstantCost;
    public UILabel lblInstant;

    public UIButton btnCancel;
    public UILabel lblCancel;

    public UIButton btnSpeedUp;
    public UILabel lblSpeedUp;

    public UIButton btnFreeSpeedUp;
    public UILabel lblFreeSpeedUp;

    public UIButton btnMoreInfo;
    public UILabel lblMoreInfo;
    

    // -------------------------------
    // 各种子节点
    // -------------------------------
    public GameObject goBuildingIcon;
    public Transform trActionGroup;
    public Transform trBuildingIcon;
    public Transform trLeftRequireAnchor;
    public Transform trLeftLevelTipAnchor;
    public Transform trRightLevelTipAnchor;
    public Transform trRightIconAnchor;

    public RequirementView pfbRequirementView;
    public UnlockTipView pfbUnlockTipView;
    

    /// <summary>
    /// The current subview instances are kept across SetData calls so LoadSubView can reuse them
    /// when the model still wants them and recreateAll is false.
    /// </summary>
    [HideInInspector]
    public RequirementView requirementView;
    [HideInInspector]
    public UnlockTipView  unlockTipView;

    // -------------------------------
    // 各种回调
    // -------------------------------
    public System.Action hdlBtnBuildClicked;
    public System.Action hdlInstantClicked;
    public System.Action hdlSpeedUpClicked;
    public System.Action hdlFreeSpeedUpClicked;
    public System.Action hdlCancelClicked;
    public System.Action hdlMoreInfoClicked;

    /// <summary>
    /// Stored because LoadSubView and AfterLoadSubView read the model after SetData has handed it
    /// over.
    /// </summary>
    private ViewModel vm;
    
    public void SetData(ViewModel vm)
    {
        this.vm = vm;

        lblMoreInfo.text = DI18n.T("button.detail");

        // Keys are built from the building name, e.g. a name "abc" gives "building.abc.name" and
        // "building.abc.desc".
        lblTitle.text = DI18n.T("building." + vm.building.name + ".name");
        lblDesc.text = DI18n.T("building." + vm.building.name + ".desc");

        lblLevel.text = DI18n.T("common.level") + " " + vm.building.level;

        trBuildingIcon.GetComponent<LoadTexture>().spriteName = "building_icon_" + vm.building.name;

        // Subviews and button states are set at the end of LoadSubView, not directly by SetData.
        App.TaskMgr.Exec(LoadSubView());

        // FTE GUIDE         
        FTEMask.AddTrigger("BuildingDialogBuildButton", btnBuild.gameObject, FTEHandler.TriggerTypes.OnClick);
        // The free speed-up trigger listens for a press, while the build and speed-up triggers
        // listen for a click.
        FTEMask.AddTrigger("BuildingDialogFreeButton", btnFreeSpeedUp.gameObject, FTEHandler.TriggerTypes.OnPress);
        FTEMask.AddTrigger("BuildingDialogSpeedUpButton", btnSpeedUp.gameObject, FTEHandler.TriggerTypes.OnClick);
    }

    /// <summary>
    /// An existing subview is destroyed when recreateAll is set or the model hides it, and a new
    /// one is created only when it is wanted and none exists. A view that is kept is not given the
    /// new requirement or tip data; only a freshly created one gets SetData.
    /// </summary>
    System.Collections.IEnumerator LoadSubView()
    {
        // 从左侧容器删除不可以有的 + 创建需要的
        if (vm.recreateAll || (!vm.showRequirement))
        {
            if (null != requirementView)
            {
                DestroyImmediate(requirementView.gameObject);
            }
        }
        // After DestroyImmediate above, Unity's overloaded null comparison treats the destroyed
        // view as null, so a replacement is created in the same pass.
        if (vm.showRequirement && (null == requirementView))
        {
            requirementView = Instantiate<RequirementView>(pfbRequirementView);
            Utils.AddChildAndReset(trLeftRequireAnchor.gameObject, requirementView.gameObject, true, true);
            requirementView.SetData(vm.requirement, vm.jumpHooks);
        }

        // 从右侧容器删除不可以有的 + 创建需要的
        if (vm.recreateAll || (!vm.showUnlock))
        {
            if (null != unlockTipView)
            {
                DestroyImmediate(unlockTipView.gameObject);
            }
        }
        if (vm.showUnlock && (null == unlockTipView))
        {
            unlockTipView = Instantiate<UnlockTipView>(pfbUnlockTipView);

            // In Info mode the unlock tips go under the left level-tip anchor; every other mode
            // places them under the right one.
            if (vm.type == Type.Info)
            {
                Utils.AddChildAndReset(trLeftLevelTipAnchor.gameObject, unlockTipView.gameObject, true, true);
                unlockTipView.SetData(vm.unlocktips);
            }
            else
            {
                Utils.AddChildAndReset(trRightLevelTipAnchor.gameObject, unlockTipView.gameObject, true, true);
                UIPanel parentPnl = trRightLevelTipAnchor.gameObject.GetComponentInParent<UIPanel>();
                UIPanel[] childrenPnl = unlockTipView.gameObject.GetComponentsInChildren<UIPanel>();

                unlockTipView.SetData(vm.unlocktips);
            }
        }

        // 移除左侧以外的控制
        if (vm.recreateAll)
        {
            int count = trRightIconAnchor.childCount;
            if ( count > 0)
            {
                // Children are destroyed from the last index down so removing one does not shift
                // the indices still to visit; a count of 3 destroys 2, then 1, then 0.
                for (int index = count - 1; index >= 0; --index)
                {
                    DestroyImmediate(trRightIconAnchor.transform.GetChild(index).gameObject);
                }
            }
        }

        // Called at the end of the coroutine, so button layout always follows the subview changes
        // above.
        AfterLoadSubView();
        yield break;
    }

    /// <summary>
    /// Build and Upgrade show the build button, enabled only when the requirement isOk, and show
    /// the instant button only when AppEnv.IsDebug; these two branches differ only in label keys.
    /// Info hides the action group and every action button. CancelOrSpeedUp shows exactly one of
    /// the two speed-up buttons.
    /// </summary>
    public void AfterLoadSubView()
    {
        if (vm.type == Type.Build)
        {
            trActionGroup.gameObject.SetActive(true);

            Utils.SetActive(btnBuild.gameObject, true);
            btnBuild.isEnabled = vm.requirement.isOk;

            Utils.SetActive(btnInstant.gameObject, AppEnv.IsDebug);
            btnInstant.isEnabled = vm.requirement.IsExchangeable;

            Utils.SetActive(btnCancel.gameObject, false);
            Utils.SetActive(btnSpeedUp.gameObject, false);
            Utils.SetActive(btnFreeSpeedUp.gameObject, false);
            Utils.SetActive(lblFixNextLevel.gameObject, true);
            Utils.SetActive(btnMoreInfo.gameObject, false);
            
            // The ruby cost is shown as a bare number; concatenating with "" turns the int into
            // text.
            lblInstantCost.text = "" + vm.ruby;
            lblBuild.text       = DI18n.T("button.build");
            lblInstant.text     = DI18n.T("button.instant-build");
            lblTime.text        = TimeFormatter.FormatH2M2S2Trim(vm.time);
            lblFixNextLevel.text = DI18n.T("common.next_level");
        }
        else if (vm.type == Type.Upgrade)
        {
            trActionGroup.gameObject.SetActive(true);

            Utils.SetActive(btnBuild.gameObject, true);
            btnBuild.isEnabled = vm.requirement.isOk;

            Utils.SetActive(btnInstant.gameObject, AppEnv.IsDebug);
            btnInstant.isEnabled = vm.requirement.IsExchangeable;

            Utils.SetActive(btnCancel.gameObject, false);
            Utils.SetActive(btnSpeedUp.gameObject, false);
            Utils.SetActive(btnFreeSpeedUp.gameObject, false);
            Utils.SetActive(lblFixNextLevel.gameObject, true);
            Utils.SetActive(btnMoreInfo.gameObject, false);

            lblInstantCost.text = "" + vm.ruby;
            lblBuild.text = DI18n.T("button.upgrade");
            lblInstant.text = DI18n.T("button.instant-upgrade");
            lblTime.text = TimeFormatter.FormatH2M2S2Trim(vm.time);
            lblFixNextLevel.text = DI18n.T("common.next_level");
        }
        else if (vm.type == Type.Info)
        {
            // 已完成的建筑信息

            trActionGroup.gameObject.SetActive(false);

            Utils.SetActive(btnBuild.gameObject, false);
            Utils.SetActive(btnInstant.gameObject, false);
            Utils.SetActive(btnCancel.gameObject, false);
            Utils.SetActive(btnSpeedUp.gameObject, false);
            Utils.SetActive(btnFreeSpeedUp.gameObject, false);
            Utils.SetActive(lblFixNextLevel.gameObject, false);
            // In Info mode the more-info button is shown for every building except the two names
            // compared here.
            Utils.SetActive(btnMoreInfo.gameObject, (
                vm.building.name.Equals("secondary_economycenter") == false
                && vm.building.name.Equals("secondary_militarycenter") == false
                ));
        }
        else if (vm.type == Type.CancelOrSpeedUp)
        {
            // building建造或者升级中数据

            trActionGroup.gameObject.SetActive(true);

            Utils.SetActive(btnBuild.gameObject, false);
            Utils.SetActive(btnInstant.gameObject, false);
            Utils.SetActive(btnCancel.gameObject, false);

            Utils.SetActive(lblFixNextLevel.gameObject, true);
            Utils.SetActive(btnMoreInfo.gameObject, false);

            btnCancel.isEnabled = false;
            lblCancel.text      = DI18n.T("button.cancel");
            lblFixNextLevel.text = DI18n.T("common.next_level");

            // Exactly one speed-up button is visible: the free one when freeSpeedUp is true,
            // otherwise the paid one.
            if (vm.freeSpeedUp)
            {
                Utils.SetActive(btnSpeedUp.gameObject, false);
                Utils.SetActive(btnFreeSpeedUp.gameObject, true);
                lblFreeSpeedUp.text = DI18n.T("button.free-speedup");
            } else
            {
                Utils.SetActive(btnSpeedUp.gameObject, true);
                Utils.SetActive(btnFreeSpeedUp.gameObject, false);
                lblSpeedUp.text = DI18n.T("button.speedup");
            }
        }
        else
        {
            throw new System.NotSupportedException();
        }
    }

    // --------------------------------
    // 控件事件处理回调部分！
    // --------------------------------
    public void OnBtnBuildClicked()
    {
        // Each click handler forwards to its action only when one is assigned, so an unset action
        // makes the click do nothing.
        if (hdlBtnBuildClicked != null)
        {
            hdlBtnBuildClicked();
        }
    }

    public void OnBtnInstanceClicked()
    {
        // Wired to hdlInstantClicked despite the method's own spelling.
        if (hdlInstantClicked != null)
        {
            hdlInstantClicked();
        }
    }

    public void OnBtnCancelClicked()
    {
        if (hdlCancelClicked != null)
        {
            hdlCancelClicked();
        }
    }

    public void OnBtnSpeedUpClicked()
    {
        if (hdlSpeedUpClicked != null)
        {
            hdlSpeedUpClicked();
        }
    }

    public void OnBtnFreeSpeedUpClicked()
    {
        if (hdlFreeSpeedUpClicked != null)
        {
            hdlFreeSpeedUpClicked();
        }
    }

    public void OnBtnMoreInfoClicked()
    {
        if (hdlMoreInfoClicked != null)
        {
            hdlMoreInfoClicked();
        }
    }
}
