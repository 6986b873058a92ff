/*
 * Builds the GUI manager and fills its registries during startup. InitGUIMgr loads the GUIMgr
 * prefab, keeps a copy alive across scene loads, stores its GUIMgr component in App.GUIMgr, shows
 * the loading switcher, logs a login step and posts GuiMgrInitFinish. Exec loads the DialogMask
 * prefab, then registers dialog templates, dialogs and views on App.GUIMgr, along with a drag
 * controller for generals. It then waits for the battle UI and the HUD to initialise, sets a click
 * limit and posts GuiMgrReInitFinish. Exec reads App.GUIMgr from its first registration on, so
 * App.GUIMgr must already be set before Exec runs.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A Task whose Exec coroutine does the registration work. InitGUIMgr is a separate public
/// coroutine, and Exec does not call it; whoever runs this task must make sure App.GUIMgr exists
/// first.
/// </summary>
public class InitGUITask : Task
{
    /// <summary>
    /// Holds no state; everything this task builds is stored on App.GUIMgr or the objects it
    /// registers there.
    /// </summary>
    public InitGUITask()
    {

    }

    /// <summary>
    /// Coroutine that creates the single GUIMgr object. Each step depends on the one before it:
    /// load, instantiate, publish to App, then use the published manager and announce it. Running
    /// it twice would create and publish a second manager object.
    /// </summary>
    public IEnumerator InitGUIMgr()
    {
        // The loader is keyed by the prefab name "GUIMgr"; its loaded object is read through
        // GUIMgrLoader.go after the yield.
        GoLoader GUIMgrLoader = new GoLoader("GUIMgr");
        // Suspends until the load coroutine finishes, so GUIMgrLoader.go is only read once loading
        // has completed.
        yield return GUIMgrLoader.Load();

        // Instantiates a copy of the loaded prefab. The copy is the live manager, and the loaded
        // asset itself is left unchanged.
        GameObject GUIMgrGo = UnityEngine.Object.Instantiate(GUIMgrLoader.go);
        // Unity keeps this object alive when scenes change. The object was just instantiated with
        // no parent, so it is a root object, which DontDestroyOnLoad requires.
        UnityEngine.Object.DontDestroyOnLoad(GUIMgrGo);
        // The object has no parent, so this local position is also its world position: x and y at
        // 0 and z at 100.
        GUIMgrGo.transform.localPosition = new Vector3(0, 0, 100);

        // GetComponent returns null if the prefab lacks a GUIMgr component. App.GUIMgr would then
        // be null and the ShowSceneSwitcher call below would throw.
        GUIMgr guiMgr = GUIMgrGo.GetComponent<GUIMgr>();
		// Publishes the manager globally. Every App.GUIMgr call in Exec, and in the drag cursor
		// handler, goes through this instance.
		App.GUIMgr = guiMgr;

        // The loading-type scene switcher is shown right after the manager exists. The false
        // argument is passed to ShowSceneSwitcher as given.
        guiMgr.ShowSceneSwitcher(SceneSwitcher.SceneSwitcherType.GameLoading, false);

        // Logs the GuiMgrPreInit login step with an empty detail string. At this point the manager
        // is published but has no dialogs or views registered yet.
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GuiMgrPreInit, string.Empty);
        // Posted only after App.GUIMgr is assigned, so listeners to GuiMgrInitFinish can use the
        // manager straight away.
        App.EventMgr.Post(EventId.GuiMgrInitFinish, null);
    }

    /// <summary>
    /// Task entry point, run as a coroutine. It first loads the mask prefab, then registers
    /// everything in one frame, and finally yields to the battle UI and HUD init coroutines before
    /// posting the completion event.
    /// </summary>
    public override IEnumerator Exec()
    {
        // Loader for the "DialogMask" prefab; the loader is not referenced again after the yield
        // below.
        GoLoader GUIMaskLoader = new GoLoader("DialogMask");
        // Waits for the mask prefab load to finish before any template or dialog is registered.
        yield return GUIMaskLoader.Load();

        // Dialog templates pair a GUIDialogTemplateId with a prefab name. Five are registered
        // here: MainPage, PopUp, FadeInAndOut, Empty and Blur. Dialogs below pick one by
        // templateId, and the templates are registered before any dialog that names them.
        GUIMgr.GUIDialogTemplateInfo mainPageInfo = new GUIMgr.GUIDialogTemplateInfo();
        mainPageInfo.templateId = GUIDialogTemplateId.MainPage;
        mainPageInfo.prefabName = "DialogTemplate_MainPage";
        // Registers MainPage. None of the dialogs registered in this method uses MainPage as its
        // templateId.
        App.GUIMgr.RegisterDialogTemplate(mainPageInfo);

        // PopUp template. In this method it is used only by the BookmarkEdit dialog.
        GUIMgr.GUIDialogTemplateInfo popupInfo = new GUIMgr.GUIDialogTemplateInfo();
        popupInfo.templateId = GUIDialogTemplateId.PopUp;
        popupInfo.prefabName = "DialogTemplate_Popup";
        // Registers PopUp with the prefab DialogTemplate_Popup.
        App.GUIMgr.RegisterDialogTemplate(popupInfo);

        // FadeInAndOut template, the one most dialogs below use.
        GUIMgr.GUIDialogTemplateInfo fadeinAndOutInfo = new GUIMgr.GUIDialogTemplateInfo();
        fadeinAndOutInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
        fadeinAndOutInfo.prefabName = "DialogTemplate_FadeInAndOut";
        // Registers FadeInAndOut with the prefab DialogTemplate_FadeInAndOut.
        App.GUIMgr.RegisterDialogTemplate(fadeinAndOutInfo);

        // Empty template. It is used by BattleResult, ItemInfo, LuckyDraw, DefaultRealm,
        // ChooseCamp, CampConfirm, IntroVideo and FirstPay.
        GUIMgr.GUIDialogTemplateInfo empty = new GUIMgr.GUIDialogTemplateInfo();
        empty.templateId = GUIDialogTemplateId.Empty;
        empty.prefabName = "DialogTemplate_Empty";
        // Registers Empty with the prefab DialogTemplate_Empty.
        App.GUIMgr.RegisterDialogTemplate(empty);

        // Blur template. It is used by GeneralDetail, ItemOperation, FragmentDecompose and
        // TroopDismiss.
        GUIMgr.GUIDialogTemplateInfo blur = new GUIMgr.GUIDialogTemplateInfo();
        blur.templateId = GUIDialogTemplateId.Blur;
        blur.prefabName = "DialogTemplate_Blur";
        // Registers Blur with the prefab DialogTemplate_Blur.
        App.GUIMgr.RegisterDialogTemplate(blur);

        // Bookmark Edit
        GUIMgr.GUIDialogInfo bookmarkEditDialogInfo = new GUIMgr.GUIDialogInfo();
        // Every dialog below follows the same pattern: a new GUIDialogInfo with an id, a template,
        // a mediator type, a prefab name and optional flags, handed to RegisterDialog. Fields not
        // assigned keep the values a new GUIDialogInfo starts with.
        bookmarkEditDialogInfo.dialogId = GUIDialogId.BookmarkEdit;
        // This is the only dialog in this method that uses the PopUp template.
        bookmarkEditDialogInfo.templateId = GUIDialogTemplateId.PopUp;
        bookmarkEditDialogInfo.mediatorType = typeof(BookmarkEditMediator);
        bookmarkEditDialogInfo.prefabName = "BookmarkEditView";
        // paramType is declared as object, the widest type, for this dialog.
        bookmarkEditDialogInfo.paramType = typeof(object);
        // Registers the bookmark edit dialog with the manager.
        App.GUIMgr.RegisterDialog(bookmarkEditDialogInfo);

        //retraining confirm
        GUIMgr.GUIDialogInfo trainingConfirmDialog = new GUIMgr.GUIDialogInfo();
        // TrainingConfirm uses FadeInAndOut, a mediator type and a prefab, and sets none of the
        // optional flags.
        trainingConfirmDialog.dialogId = GUIDialogId.TrainingConfirm;
        trainingConfirmDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
        trainingConfirmDialog.mediatorType = typeof(TrainingConfirmMediator);
        trainingConfirmDialog.prefabName = "TrainingConfirmDialog";
        // paramType is object here as well, like BookmarkEdit.
        trainingConfirmDialog.paramType = typeof(object);
        App.GUIMgr.RegisterDialog(trainingConfirmDialog);

        GUIMgr.GUIDialogInfo buildingDetailDialog = new GUIMgr.GUIDialogInfo();
        buildingDetailDialog.dialogId = GUIDialogId.BuildingDetail;
        buildingDetailDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
        buildingDetailDialog.mediatorType = typeof(BuildingDetailMediator);
        buildingDetailDialog.prefabName = "BuildingDetailDialog";
        // The parameter type is the generic Tupple with uint and bool arguments, used here as it
        // is named.
        buildingDetailDialog.paramType = typeof(Tupple<uint, bool>);
        // Registers BuildingDetail with the Tupple<uint, bool> parameter type declared above.
        App.GUIMgr.RegisterDialog(buildingDetailDialog);

		// team dialog
		GUIMgr.GUIDialogInfo squadCenter = new GUIMgr.GUIDialogInfo();
		// SquadCenter declares a Tupple of two uint values as its parameter type.
		squadCenter.dialogId = GUIDialogId.SquadCenter;
        squadCenter.templateId = GUIDialogTemplateId.FadeInAndOut;
        squadCenter.mediatorType = typeof(SquadCenterMediator);
        squadCenter.prefabName = "SquadCenterView";
		squadCenter.paramType = typeof(Tupple<uint, uint>);
		// Registers SquadCenter with its FadeInAndOut template.
		App.GUIMgr.RegisterDialog(squadCenter);

		// finish now dialog
		GUIMgr.GUIDialogInfo instantFinishDialog = new GUIMgr.GUIDialogInfo();
		// InstantFinish declares a string parameter and sets both topOfAll and hasCloseButton to
		// true.
		instantFinishDialog.dialogId = GUIDialogId.InstantFinish;
        instantFinishDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
        instantFinishDialog.mediatorType = typeof(InstantFinishMediator);
        instantFinishDialog.prefabName = "InstantFinishDialog";
		// The parameter type is string; DailyActivityCollect further down is the only other dialog
		// here declaring string.
		instantFinishDialog.paramType = typeof(string);
        instantFinishDialog.topOfAll = true;
		instantFinishDialog.hasCloseButton = true;
		// Registers InstantFinish with its topOfAll and close-button flags.
		App.GUIMgr.RegisterDialog(instantFinishDialog);

		// confirm dialog
		GUIMgr.GUIDialogInfo confirmDialog = new GUIMgr.GUIDialogInfo();
		// The Confirmation dialog is one of four registered here with WaitUntilAllClosed. The
		// others are LuckyDraw, TroopDismiss and CommonInfoTip.
		confirmDialog.dialogId = GUIDialogId.Confirmation;
		// Sets the wait option to GUIMgr.GUIDialogWaitOption.WaitUntilAllClosed, used as it is
		// named.
		confirmDialog.waitOption = GUIMgr.GUIDialogWaitOption.WaitUntilAllClosed;
		confirmDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
		confirmDialog.mediatorType = typeof(ConfirmationMediator);
		confirmDialog.prefabName = "ConfirmationDialog";
		// paramType is explicitly null, which is the same value the default argument gives every
		// view registered later through RegisterView.
		confirmDialog.paramType = null;
		confirmDialog.topOfAll = true;
		// hasCloseButton is false, so the confirmation has to be dismissed through its own
		// content.
		confirmDialog.hasCloseButton = false;
		// Registers Confirmation with its wait option, topOfAll and close-button settings.
		App.GUIMgr.RegisterDialog(confirmDialog);

        // double confirm dialog
        GUIMgr.GUIDialogInfo doubleConfirm = new GUIMgr.GUIDialogInfo();
        // DoubleConfirm uses the DoubleConfirmMediatorTemp mediator and the
        // DoubleConfirmDialogTemp prefab, both used as named.
        doubleConfirm.dialogId = GUIDialogId.DoubleConfirm;
        doubleConfirm.templateId = GUIDialogTemplateId.FadeInAndOut;
        doubleConfirm.mediatorType = typeof(DoubleConfirmMediatorTemp);
        doubleConfirm.prefabName = "DoubleConfirmDialogTemp";
        // Declares a Tupple of string and System.Action; Action comes from the using System
        // directive.
        doubleConfirm.paramType = typeof(Tupple<string, Action>);
        doubleConfirm.topOfAll = true;
        doubleConfirm.hasCloseButton = false;
        // Registers DoubleConfirm as topOfAll with no close button.
        App.GUIMgr.RegisterDialog(doubleConfirm);

        //Mail
        GUIMgr.GUIDialogInfo mailDialog = new GUIMgr.GUIDialogInfo();
        // Mail and Report below both declare MailVo as their parameter type, but each has its own
        // mediator and prefab.
        mailDialog.dialogId = GUIDialogId.Mail;
        mailDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
        mailDialog.mediatorType = typeof(MailMediator);
        mailDialog.prefabName = "MailDialog";
        mailDialog.paramType = typeof(MailVo);
        // Registers the Mail dialog with its MailVo parameter type.
        App.GUIMgr.RegisterDialog(mailDialog);

        // Report
        GUIMgr.GUIDialogInfo reportDialog = new GUIMgr.GUIDialogInfo();
        // Report shares MailVo with Mail and differs only in id, mediator and prefab.
        reportDialog.dialogId = GUIDialogId.Report;
        reportDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
        reportDialog.mediatorType = typeof(ReportMediator);
        reportDialog.prefabName = "ReportDialog";
        reportDialog.paramType = typeof(MailVo);
        // Registers the Report dialog.
        App.GUIMgr.RegisterDialog(reportDialog);

        // March Info
        GUIMgr.GUIDialogInfo marchInfo = new GUIMgr.GUIDialogInfo();
        // MarchInfo is the only dialog in this method that sets hasMask to false.
        marchInfo.dialogId = GUIDialogId.MarchInfo;
        marchInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
        marchInfo.mediatorType = typeof(MarchInfoMediator);
        marchInfo.prefabName = "MarchInfoDialog";
        // hasMask is false; FirstPay further down is the only dialog that sets it explicitly to
        // true.
        marchInfo.hasMask = false;
        // closeWhenMaskClicked is also set to false alongside the disabled mask.
        marchInfo.closeWhenMaskClicked = false;
        // The parameter type is MarchVO, with that exact capitalisation.
        marchInfo.paramType = typeof(MarchVO);
        // Registers MarchInfo with the mask disabled.
        App.GUIMgr.RegisterDialog(marchInfo);

        // PVE Squad Info
        GUIMgr.GUIDialogInfo pveSquadInfo = new GUIMgr.GUIDialogInfo();
        // PVESquadInfo declares a Tupple of two object values, so either slot accepts any
        // reference type.
        pveSquadInfo.dialogId = GUIDialogId.PVESquadInfo;
        pveSquadInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
        pveSquadInfo.mediatorType = typeof(PVESquadInfoMediator);
        pveSquadInfo.prefabName = "PVESquadInfoDialog";
        pveSquadInfo.paramType = typeof(Tupple<object, object>);
        // Registers PVESquadInfo with the FadeInAndOut template.
        App.GUIMgr.RegisterDialog(pveSquadInfo);

        // Battle Result
		GUIMgr.GUIDialogInfo battleResult = new GUIMgr.GUIDialogInfo();
		// BattleResult uses the Empty template instead of FadeInAndOut.
		battleResult.dialogId = GUIDialogId.BattleResult;
		battleResult.templateId = GUIDialogTemplateId.Empty;
		battleResult.mediatorType = typeof(BattleResultMediator);
		battleResult.prefabName = "BattleResultDialog";
		// The parameter pairs a proto_structs.Battle with a bool inside a Tupple.
		battleResult.paramType = typeof(Tupple<proto_structs.Battle, bool>);
		// Registers BattleResult with the Empty template.
		App.GUIMgr.RegisterDialog(battleResult);

        // Spend Gold
        GUIMgr.GUIDialogInfo spendGold = new GUIMgr.GUIDialogInfo();
        // CommonSpendGold sets topOfAll before its template; the order of these field assignments
        // does not matter, because only the finished info object is registered.
        spendGold.dialogId = GUIDialogId.CommonSpendGold;
        spendGold.topOfAll = true;
        spendGold.templateId = GUIDialogTemplateId.FadeInAndOut;
        spendGold.mediatorType = typeof(CommonSpendGoldMediator);
        spendGold.prefabName = "CommonSpendGoldDialog";
        // The parameter type is a type nested inside the mediator,
        // CommonSpendGoldMediator.CommonSpendGoldInfo.
        spendGold.paramType = typeof(CommonSpendGoldMediator.CommonSpendGoldInfo);
        spendGold.hasCloseButton = false;
        // Registers CommonSpendGold with no close button.
        App.GUIMgr.RegisterDialog(spendGold);

        // Item: Relocate City 
        GUIMgr.GUIDialogInfo relocateCity = new GUIMgr.GUIDialogInfo();
        // The variable name and the heading mention relocating a city, but the registration is for
        // ItemConsumeDialog with ItemConsumeMediator and the ItemConsumeDialog prefab.
        relocateCity.dialogId = GUIDialogId.ItemConsumeDialog;
        relocateCity.topOfAll = true;
        relocateCity.templateId = GUIDialogTemplateId.FadeInAndOut;
        relocateCity.mediatorType = typeof(ItemConsumeMediator);
        relocateCity.prefabName = "ItemConsumeDialog";
        // Coord is the declared parameter type; MapLocate further down also declares Coord.
        relocateCity.paramType = typeof(Coord);
        relocateCity.hasCloseButton = false;
        // Registers the item consume dialog as topOfAll with no close button.
        App.GUIMgr.RegisterDialog(relocateCity);

        // General detail info 
        GUIMgr.GUIDialogInfo generalDetail = new GUIMgr.GUIDialogInfo();
        // GeneralDetail is the first of four dialogs here on the Blur template.
        generalDetail.dialogId = GUIDialogId.GeneralDetail;
        generalDetail.templateId = GUIDialogTemplateId.Blur;
        generalDetail.mediatorType = typeof(GeneralDetailMediator);
        generalDetail.prefabName = "GeneralDetailDialog";
        // The parameter is a proto_structs.General.
        generalDetail.paramType = typeof(proto_structs.General);
        generalDetail.topOfAll = true;
        generalDetail.hasCloseButton = false;
        // Registers GeneralDetail as topOfAll with no close button.
        App.GUIMgr.RegisterDialog(generalDetail);

        // Military Overview
        GUIMgr.GUIDialogInfo militaryOverview = new GUIMgr.GUIDialogInfo();
        // MilitaryOverview sets paramType to null and sets none of the optional flags.
        militaryOverview.dialogId = GUIDialogId.MilitaryOverview;
        militaryOverview.templateId = GUIDialogTemplateId.FadeInAndOut;
        militaryOverview.mediatorType = typeof(MilitaryOverviewMediator);
        militaryOverview.prefabName = "MilitaryOverviewDialog";
        militaryOverview.paramType = null;
        // Registers MilitaryOverview.
        App.GUIMgr.RegisterDialog(militaryOverview);

        // Item Operation 
        GUIMgr.GUIDialogInfo itemOpDialog = new GUIMgr.GUIDialogInfo();
        // ItemOperation uses Blur and declares ItemOperationRequest as its parameter type.
        itemOpDialog.dialogId = GUIDialogId.ItemOperation;
        itemOpDialog.templateId = GUIDialogTemplateId.Blur;
        itemOpDialog.mediatorType = typeof(ItemOperationMediator);
        itemOpDialog.prefabName = "ItemOperationDialog";
        itemOpDialog.paramType = typeof(ItemOperationRequest);
        itemOpDialog.topOfAll = true;
        itemOpDialog.hasCloseButton = false;
        // Registers ItemOperation as topOfAll with no close button.
        App.GUIMgr.RegisterDialog(itemOpDialog);

        // Common Item Info 
        GUIMgr.GUIDialogInfo itemInfoDialog = new GUIMgr.GUIDialogInfo();
        // ItemInfo uses the Empty template and declares the nested ItemInfoMediator.ItemInfoVM as
        // its parameter type.
        itemInfoDialog.dialogId = GUIDialogId.ItemInfo;
        itemInfoDialog.templateId = GUIDialogTemplateId.Empty;
        itemInfoDialog.mediatorType = typeof(ItemInfoMediator);
        itemInfoDialog.prefabName = "ItemInfoDialog";
        itemInfoDialog.paramType = typeof(ItemInfoMediator.ItemInfoVM);
        itemInfoDialog.topOfAll = true;
        // Registers ItemInfo; hasCloseButton is not assigned, so it keeps the value a new info
        // starts with.
        App.GUIMgr.RegisterDialog(itemInfoDialog);

        // Chat Setting 
        GUIMgr.GUIDialogInfo chatSetting = new GUIMgr.GUIDialogInfo();
        // ChatSetting is topOfAll with a null parameter type and no close button.
        chatSetting.dialogId = GUIDialogId.ChatSetting;
        chatSetting.templateId = GUIDialogTemplateId.FadeInAndOut;
        chatSetting.mediatorType = typeof(ChatSettingMediator);
        chatSetting.prefabName = "ChatSettingDialog";
        chatSetting.paramType = null;
        chatSetting.topOfAll = true;
        chatSetting.hasCloseButton = false;
        // Registers ChatSetting.
        App.GUIMgr.RegisterDialog(chatSetting);

        // Alliance Guide 
        GUIMgr.GUIDialogInfo allianceGuide = new GUIMgr.GUIDialogInfo();
        // AllianceGuide shows a close button, unlike ChatSetting above it.
        allianceGuide.dialogId = GUIDialogId.AllianceGuide;
        allianceGuide.templateId = GUIDialogTemplateId.FadeInAndOut;
        allianceGuide.mediatorType = typeof(AllianceGuideMediator);
        allianceGuide.prefabName = "AllianceGuideView";
        allianceGuide.paramType = null;
        allianceGuide.topOfAll = true;
        allianceGuide.hasCloseButton = true;
        // Registers AllianceGuide as topOfAll with a close button.
        App.GUIMgr.RegisterDialog(allianceGuide);

        // Fragment Decompose
        GUIMgr.GUIDialogInfo fragmentDecomposeInfo = new GUIMgr.GUIDialogInfo();
        // FragmentDecompose is the third Blur dialog; it has a close button and a null parameter
        // type.
        fragmentDecomposeInfo.dialogId = GUIDialogId.FragmentDecompose;
        fragmentDecomposeInfo.templateId = GUIDialogTemplateId.Blur;
        fragmentDecomposeInfo.mediatorType = typeof(FragmentDecomposeMediator);
        fragmentDecomposeInfo.prefabName = "FragmentDecomposeDialog";
        fragmentDecomposeInfo.paramType = null;
        fragmentDecomposeInfo.topOfAll = true;
        fragmentDecomposeInfo.hasCloseButton = true;
        // Registers FragmentDecompose.
        App.GUIMgr.RegisterDialog(fragmentDecomposeInfo);

        // Player Operate
        GUIMgr.GUIDialogInfo playerOperateInfo = new GUIMgr.GUIDialogInfo();
        // PlayerOperate is topOfAll with no close button and a null parameter type.
        playerOperateInfo.dialogId = GUIDialogId.PlayerOperate;
        playerOperateInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
        playerOperateInfo.mediatorType = typeof(PlayerOperateMediator);
        playerOperateInfo.prefabName = "PlayerOperateDialog";
        playerOperateInfo.topOfAll = true;
        playerOperateInfo.paramType = null;
        playerOperateInfo.hasCloseButton = false;
        // Registers PlayerOperate.
        App.GUIMgr.RegisterDialog(playerOperateInfo);

        // Alliance title
        GUIMgr.GUIDialogInfo allianceTitleInfo = new GUIMgr.GUIDialogInfo();
        // The id is AllianceChangeTitle and the prefab is AllianceChangeTitle, without the Dialog
        // suffix most prefabs here carry.
        allianceTitleInfo.dialogId = GUIDialogId.AllianceChangeTitle;
        allianceTitleInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
        allianceTitleInfo.mediatorType = typeof(AllianceChangeTitleMediator);
        allianceTitleInfo.prefabName = "AllianceChangeTitle";
        allianceTitleInfo.paramType = null;
        allianceTitleInfo.topOfAll = true;
        allianceTitleInfo.hasCloseButton = true;
        // Registers AllianceChangeTitle as topOfAll with a close button.
        App.GUIMgr.RegisterDialog(allianceTitleInfo);

        // Lucky Draw
        GUIMgr.GUIDialogInfo luckyDraw = new GUIMgr.GUIDialogInfo();
        // LuckyDraw combines the Empty template with WaitUntilAllClosed.
        luckyDraw.dialogId = GUIDialogId.LuckyDraw;
        luckyDraw.templateId = GUIDialogTemplateId.Empty;
        luckyDraw.mediatorType = typeof(LuckyDrawMediator);
        luckyDraw.waitOption = GUIMgr.GUIDialogWaitOption.WaitUntilAllClosed;
        luckyDraw.prefabName = "LuckyDrawDialog";
        luckyDraw.paramType = null;
        // Registers LuckyDraw; it sets no topOfAll or close-button flag.
        App.GUIMgr.RegisterDialog(luckyDraw);

        // Alliance Transport
        GUIMgr.GUIDialogInfo allianceTransport = new GUIMgr.GUIDialogInfo();
        // AllianceTransport is topOfAll with a close button and a null parameter type.
        allianceTransport.dialogId = GUIDialogId.AllianceTransport;
        allianceTransport.templateId = GUIDialogTemplateId.FadeInAndOut;
        allianceTransport.mediatorType = typeof(AllianceTransportMediator);
        allianceTransport.prefabName = "AllianceTransportDialog";
        allianceTransport.paramType = null;
        allianceTransport.topOfAll = true;
        allianceTransport.hasCloseButton = true;
        // Registers AllianceTransport.
        App.GUIMgr.RegisterDialog(allianceTransport);

        // Alliance Reinforce
        GUIMgr.GUIDialogInfo allianceReinforce = new GUIMgr.GUIDialogInfo();
        // The AllianceReinforce id is backed by ReinforceHallMediator and the ReinforceHallDialog
        // prefab.
        allianceReinforce.dialogId = GUIDialogId.AllianceReinforce;
        allianceReinforce.templateId = GUIDialogTemplateId.FadeInAndOut;
        allianceReinforce.mediatorType = typeof(ReinforceHallMediator);
        allianceReinforce.prefabName = "ReinforceHallDialog";
        allianceReinforce.paramType = null;
        // This is the only dialog here that assigns topOfAll explicitly as false.
        allianceReinforce.topOfAll = false;
        allianceReinforce.hasCloseButton = true;
        // Registers AllianceReinforce.
        App.GUIMgr.RegisterDialog(allianceReinforce);

        // Player Info
        GUIMgr.GUIDialogInfo playerInfo = new GUIMgr.GUIDialogInfo();
        // PlayerInfo, PlayerRename, PlayerGlory, AllianceMoveCity and PlayerChangeIcon below share
        // the same settings: FadeInAndOut, null parameter, topOfAll and a close button.
        playerInfo.dialogId = GUIDialogId.PlayerInfo;
        playerInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
        playerInfo.mediatorType = typeof(PlayerInfoMediator);
        playerInfo.prefabName = "PlayerInfoDialog";
        playerInfo.paramType = null;
        playerInfo.topOfAll = true;
        playerInfo.hasCloseButton = true;
        // Registers PlayerInfo.
        App.GUIMgr.RegisterDialog(playerInfo);

        // Player Rename
        GUIMgr.GUIDialogInfo playerRename = new GUIMgr.GUIDialogInfo();
        // PlayerRename uses the same settings as PlayerInfo.
        playerRename.dialogId = GUIDialogId.PlayerRename;
        playerRename.templateId = GUIDialogTemplateId.FadeInAndOut;
        playerRename.mediatorType = typeof(PlayerRenameMediator);
        playerRename.prefabName = "PlayerRenameDialog";
        playerRename.paramType = null;
        playerRename.topOfAll = true;
        playerRename.hasCloseButton = true;
        // Registers PlayerRename.
        App.GUIMgr.RegisterDialog(playerRename);

        // Player Glory
        GUIMgr.GUIDialogInfo playerGlory = new GUIMgr.GUIDialogInfo();
        // The id ends in Dialog here, unlike most ids in this method.
        playerGlory.dialogId = GUIDialogId.PlayerGloryDialog;
        playerGlory.templateId = GUIDialogTemplateId.FadeInAndOut;
        playerGlory.mediatorType = typeof(PlayerGloryMediator);
        playerGlory.prefabName = "PlayerGloryDialog";
        playerGlory.paramType = null;
        playerGlory.topOfAll = true;
        playerGlory.hasCloseButton = true;
        // Registers PlayerGloryDialog.
        App.GUIMgr.RegisterDialog(playerGlory);

        // Alliance Move city
        GUIMgr.GUIDialogInfo alliancemovecity_dlg = new GUIMgr.GUIDialogInfo();
        // AllianceMoveCityDialog also has Dialog in both its id and its prefab name.
        alliancemovecity_dlg.dialogId = GUIDialogId.AllianceMoveCityDialog;
        alliancemovecity_dlg.templateId = GUIDialogTemplateId.FadeInAndOut;
        alliancemovecity_dlg.mediatorType = typeof(AllianceMoveCityMediator);
        alliancemovecity_dlg.prefabName = "AllianceMoveCityDialog";
        alliancemovecity_dlg.paramType = null;
        alliancemovecity_dlg.topOfAll = true;
        alliancemovecity_dlg.hasCloseButton = true;
        // Registers AllianceMoveCityDialog.
        App.GUIMgr.RegisterDialog(alliancemovecity_dlg);

        // Player Change Icon
        GUIMgr.GUIDialogInfo playerChangeIcon = new GUIMgr.GUIDialogInfo();
		// PlayerChangeIcon is the last of the five dialogs registered with identical settings.
		playerChangeIcon.dialogId = GUIDialogId.PlayerChangeIcon;
		playerChangeIcon.templateId = GUIDialogTemplateId.FadeInAndOut;
		playerChangeIcon.mediatorType = typeof(PlayerChangeIconMediator);
		playerChangeIcon.prefabName = "PlayerChangeIconDialog";
		playerChangeIcon.paramType = null;
		playerChangeIcon.topOfAll = true;
        playerChangeIcon.hasCloseButton = true;
		// Registers PlayerChangeIcon.
		App.GUIMgr.RegisterDialog(playerChangeIcon);

        // Attackers Detail Info 
        GUIMgr.GUIDialogInfo attackersDetailInfo = new GUIMgr.GUIDialogInfo();
        // AttackersDetail declares a proto_structs.MarchInfo parameter. This is a different type
        // from the MarchVO used by the MarchInfo dialog.
        attackersDetailInfo.dialogId = GUIDialogId.AttackersDetail;
        attackersDetailInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
		attackersDetailInfo.mediatorType = typeof(AttackersDetailMediator);
        attackersDetailInfo.prefabName = "AttackersDetailDialog";
        attackersDetailInfo.paramType = typeof(proto_structs.MarchInfo);
        // Registers AttackersDetail.
        App.GUIMgr.RegisterDialog(attackersDetailInfo);

        // Daily Activity
        {

            // From here on each registration sits in its own brace block. The blocks only limit
            // the scope of the local variable and change nothing at run time.
            GUIMgr.GUIDialogInfo dailyActivityDialogInfo = new GUIMgr.GUIDialogInfo();
            dailyActivityDialogInfo.dialogId = GUIDialogId.DailyActivity;
            dailyActivityDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            dailyActivityDialogInfo.mediatorType = typeof(DailyActivityMediator);
            dailyActivityDialogInfo.prefabName = "DailyActivityDialog";
            // Registers DailyActivity without a parameter type or any optional flags.
            App.GUIMgr.RegisterDialog(dailyActivityDialogInfo);
        }

        // Default Realm Select 
        {
            GUIMgr.GUIDialogInfo defaultRealmDialogInfo = new GUIMgr.GUIDialogInfo();
            // DefaultRealm is one of five dialogs here with closeOnAndroidEscape set to false. The
            // others are RealmList, Announcement, ChooseCamp and CampConfirm. It also ignores mask
            // clicks.
            defaultRealmDialogInfo.dialogId = GUIDialogId.DefaultRealm;
            defaultRealmDialogInfo.templateId = GUIDialogTemplateId.Empty;
            defaultRealmDialogInfo.topOfAll = true;
            defaultRealmDialogInfo.closeWhenMaskClicked = false;
            defaultRealmDialogInfo.mediatorType = typeof(DefaultRealmMediator);
            defaultRealmDialogInfo.prefabName = "DefaultRealmDialog";
            // Sets closeOnAndroidEscape to false.
            defaultRealmDialogInfo.closeOnAndroidEscape = false;
            // Registers DefaultRealm on the Empty template as topOfAll.
            App.GUIMgr.RegisterDialog(defaultRealmDialogInfo);
        }

        // Realm List 
        {
            GUIMgr.GUIDialogInfo realmListDialogInfo = new GUIMgr.GUIDialogInfo();
            // RealmList uses FadeInAndOut and turns off the mask-click close, the close button and
            // the Android escape close.
            realmListDialogInfo.dialogId = GUIDialogId.RealmList;
            realmListDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;

			realmListDialogInfo.topOfAll = true;
			realmListDialogInfo.closeWhenMaskClicked = false;
			realmListDialogInfo.hasCloseButton = false;
			realmListDialogInfo.mediatorType = typeof(RealmListMediator);
			realmListDialogInfo.prefabName = "RealmListDialog";
			realmListDialogInfo.closeOnAndroidEscape = false;
			
			// Registers RealmList.
			App.GUIMgr.RegisterDialog(realmListDialogInfo);
        }

        // Announcement 
        {
            GUIMgr.GUIDialogInfo announcementDialogInfo = new GUIMgr.GUIDialogInfo();
            // Announcement uses the same close settings as RealmList: mask click, close button and
            // Android escape are all disabled.
            announcementDialogInfo.dialogId = GUIDialogId.Announcement;
            announcementDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;

			announcementDialogInfo.topOfAll = true;
			announcementDialogInfo.closeWhenMaskClicked = false;
			announcementDialogInfo.hasCloseButton = false;
			announcementDialogInfo.mediatorType = typeof(AnnouncementMediator);
			announcementDialogInfo.prefabName = "AnnouncementDialog";
			announcementDialogInfo.closeOnAndroidEscape = false;
			
			// Registers Announcement.
			App.GUIMgr.RegisterDialog(announcementDialogInfo);
        }

        // Choose Camp
        {
            GUIMgr.GUIDialogInfo chooseCampDialogInfo = new GUIMgr.GUIDialogInfo();
            // ChooseCamp has the same close settings but uses the Empty template.
            chooseCampDialogInfo.dialogId = GUIDialogId.ChooseCamp;
            chooseCampDialogInfo.templateId = GUIDialogTemplateId.Empty;

            chooseCampDialogInfo.topOfAll = true;
            chooseCampDialogInfo.closeWhenMaskClicked = false;
            chooseCampDialogInfo.hasCloseButton = false;
            chooseCampDialogInfo.mediatorType = typeof(ChooseCampMediator);
            chooseCampDialogInfo.prefabName = "ChooseCampDialog";
            chooseCampDialogInfo.closeOnAndroidEscape = false;

            // Registers ChooseCamp.
            App.GUIMgr.RegisterDialog(chooseCampDialogInfo);
        }

        // Choose Camp Confirm
        {
            GUIMgr.GUIDialogInfo campConfirmDialogInfo = new GUIMgr.GUIDialogInfo();
            // CampConfirm mirrors ChooseCamp's settings under its own id, mediator and prefab.
            campConfirmDialogInfo.dialogId = GUIDialogId.CampConfirm;
            campConfirmDialogInfo.templateId = GUIDialogTemplateId.Empty;

            campConfirmDialogInfo.topOfAll = true;
            campConfirmDialogInfo.closeWhenMaskClicked = false;
            campConfirmDialogInfo.hasCloseButton = false;
            campConfirmDialogInfo.mediatorType = typeof(CampConfirmMediator);
            campConfirmDialogInfo.prefabName = "CampConfirmDialog";
            campConfirmDialogInfo.closeOnAndroidEscape = false;

            // Registers CampConfirm.
            App.GUIMgr.RegisterDialog(campConfirmDialogInfo);
        }
        {
            // Daily Activity Collect

            GUIMgr.GUIDialogInfo dailyActivityCollectDialogInfo = new GUIMgr.GUIDialogInfo();
            // DailyActivityCollect declares a string parameter and has no close button.
            dailyActivityCollectDialogInfo.dialogId = GUIDialogId.DailyActivityCollect;
            dailyActivityCollectDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            // The mediator type is DailyActivityColloctMediator, spelled as it stands.
            dailyActivityCollectDialogInfo.mediatorType = typeof(DailyActivityColloctMediator);
            dailyActivityCollectDialogInfo.prefabName = "DailyActivityCollectDialog";
            dailyActivityCollectDialogInfo.hasCloseButton = false;
            dailyActivityCollectDialogInfo.paramType = typeof(string);
            // Registers DailyActivityCollect.
            App.GUIMgr.RegisterDialog(dailyActivityCollectDialogInfo);
        }
        {
            //CommonRewardCollect
            GUIMgr.GUIDialogInfo CommonRewardCollectDialogInfo = new GUIMgr.GUIDialogInfo();
            // CommonCollect is backed by CommonRewardCollectMediator; it has no parameter type and
            // no close button.
            CommonRewardCollectDialogInfo.dialogId = GUIDialogId.CommonCollect;
            CommonRewardCollectDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            CommonRewardCollectDialogInfo.mediatorType = typeof(CommonRewardCollectMediator);
            CommonRewardCollectDialogInfo.prefabName = "CommonRewardCollectDialog";
            CommonRewardCollectDialogInfo.hasCloseButton = false;
            // Registers CommonCollect.
            App.GUIMgr.RegisterDialog(CommonRewardCollectDialogInfo);
        }
        {
            //MapLocate 
            GUIMgr.GUIDialogInfo mapLocateDialogInfo = new GUIMgr.GUIDialogInfo();
            // MapLocate declares Coord as its parameter type, the same as the item consume dialog.
            mapLocateDialogInfo.dialogId = GUIDialogId.MapLocate;
            mapLocateDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            mapLocateDialogInfo.mediatorType = typeof(MapLocateMediator);
            mapLocateDialogInfo.paramType = typeof(Coord);
            mapLocateDialogInfo.prefabName = "MapLocateDialog";
            mapLocateDialogInfo.hasCloseButton = false;
            // Registers MapLocate.
            App.GUIMgr.RegisterDialog(mapLocateDialogInfo);
        }

        //Troop Dismiss
        {
            GUIMgr.GUIDialogInfo troopDismissDialogInfo = new GUIMgr.GUIDialogInfo();
            // TroopDismiss combines Blur, topOfAll, no close button and WaitUntilAllClosed.
            troopDismissDialogInfo.dialogId = GUIDialogId.TroopDismiss;
            troopDismissDialogInfo.templateId = GUIDialogTemplateId.Blur;
            troopDismissDialogInfo.mediatorType = typeof(TroopDismissMediator);
            // The file imports only the non-generic System.Collections, so the generic
            // List<string> is written with its full namespace.
            troopDismissDialogInfo.paramType = typeof(System.Collections.Generic.List<string>);
            troopDismissDialogInfo.prefabName = "TroopDismissDialog";
            troopDismissDialogInfo.hasCloseButton = false;
            troopDismissDialogInfo.topOfAll = true;
            troopDismissDialogInfo.waitOption = GUIMgr.GUIDialogWaitOption.WaitUntilAllClosed;
            // Registers TroopDismiss.
            App.GUIMgr.RegisterDialog(troopDismissDialogInfo);
        }
        
        // Mail Detail
        {
            GUIMgr.GUIDialogInfo newMailDialogInfo = new GUIMgr.GUIDialogInfo();
            // The NewMail dialog declares a proto_structs.RpPlayerInfo parameter, unlike Mail's
            // MailVo.
            newMailDialogInfo.dialogId = GUIDialogId.NewMail;
            newMailDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            newMailDialogInfo.mediatorType = typeof(NewMailMediator);
            newMailDialogInfo.paramType = typeof(proto_structs.RpPlayerInfo);
            newMailDialogInfo.prefabName = "NewMailDialog";
            newMailDialogInfo.hasCloseButton = true;
            newMailDialogInfo.topOfAll = true;
            // Registers NewMail as topOfAll with a close button.
            App.GUIMgr.RegisterDialog(newMailDialogInfo);
        }

        {
            GUIMgr.GUIDialogInfo activityDialogInfo = new GUIMgr.GUIDialogInfo();
            // ActivityDialog sets only a close button among the optional flags.
            activityDialogInfo.dialogId = GUIDialogId.ActivityDialog;
            activityDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            activityDialogInfo.mediatorType = typeof(ActivityMediator);
            activityDialogInfo.prefabName = "ActivityDialog";
            activityDialogInfo.hasCloseButton = true;
            // Registers ActivityDialog.
            App.GUIMgr.RegisterDialog(activityDialogInfo);
        }

        {
            GUIMgr.GUIDialogInfo buildingLevelDialogInfo = new GUIMgr.GUIDialogInfo();
            // BuildingLevelInfo has a close button and no parameter type.
            buildingLevelDialogInfo.dialogId = GUIDialogId.BuildingLevelInfo;
            buildingLevelDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            buildingLevelDialogInfo.mediatorType = typeof(BuildingLevelInfoMediator);
            buildingLevelDialogInfo.prefabName = "BuildingLevelInfoDialog";
            buildingLevelDialogInfo.hasCloseButton = true;
            // Registers BuildingLevelInfo.
            App.GUIMgr.RegisterDialog(buildingLevelDialogInfo);
        }

        // TournamentRankRewards
        {
            GUIMgr.GUIDialogInfo trdInfo = new GUIMgr.GUIDialogInfo();
            // The tournament dialogs below all use FadeInAndOut and topOfAll. ScoreReward and
            // Rules hide the close button; the reward list and the three rank dialogs show it.
            trdInfo.dialogId = GUIDialogId.TournamentRewards;
            trdInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            trdInfo.mediatorType = typeof(TournamentRankRewardMediator);
            trdInfo.prefabName = "TournamentRankRewardDialog";
            trdInfo.hasCloseButton = true;
            trdInfo.topOfAll = true;
            // Registers TournamentRewards.
            App.GUIMgr.RegisterDialog(trdInfo);
        }

        // Tournament Score Reward
        {
            GUIMgr.GUIDialogInfo tsrdInfo = new GUIMgr.GUIDialogInfo();
            // The TournamentScoreReward dialog has no close button.
            tsrdInfo.dialogId = GUIDialogId.TournamentScoreReward;
            tsrdInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            tsrdInfo.mediatorType = typeof(TournamentScoreRewardMediator);
            tsrdInfo.prefabName = "TournamentScoreRewardDialog";
            tsrdInfo.hasCloseButton = false;
            tsrdInfo.topOfAll = true;
            // Registers TournamentScoreReward.
            App.GUIMgr.RegisterDialog(tsrdInfo);
        }

        // Tournament Rules
        {
            GUIMgr.GUIDialogInfo truleInfo = new GUIMgr.GUIDialogInfo();
            // The TournamentRules dialog has no close button.
            truleInfo.dialogId = GUIDialogId.TournamentRules;
            truleInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            truleInfo.mediatorType = typeof(TournamentRuleMediator);
            truleInfo.prefabName = "TournamentRuleDialog";
            truleInfo.hasCloseButton = false;
            truleInfo.topOfAll = true;
            // Registers TournamentRules.
            App.GUIMgr.RegisterDialog(truleInfo);
        }

        // Tournament Player Rank
        {
            GUIMgr.GUIDialogInfo tprd = new GUIMgr.GUIDialogInfo();
            // The player ranks dialog has a close button.
            tprd.dialogId = GUIDialogId.TournamentPlayerRanks;
            tprd.templateId = GUIDialogTemplateId.FadeInAndOut;
            tprd.mediatorType = typeof(TournamentPlayerRankMediator);
            tprd.prefabName = "TournamentPlayerRankDialog";
            tprd.hasCloseButton = true;
            tprd.topOfAll = true;
            // Registers TournamentPlayerRanks.
            App.GUIMgr.RegisterDialog(tprd);
        }

        // Tournament Alliance Rank
        {
            GUIMgr.GUIDialogInfo tard = new GUIMgr.GUIDialogInfo();
            // The alliance ranks dialog has a close button.
            tard.dialogId = GUIDialogId.TournamentAllianceRanks;
            tard.templateId = GUIDialogTemplateId.FadeInAndOut;
            tard.mediatorType = typeof(TournamentAllianceRankMediator);
            tard.prefabName = "TournamentAllianceRankDialog";
            tard.hasCloseButton = true;
            tard.topOfAll = true;
            // Registers TournamentAllianceRanks.
            App.GUIMgr.RegisterDialog(tard);
        }

        // Tournament Member Rank
        {
            GUIMgr.GUIDialogInfo tmrd = new GUIMgr.GUIDialogInfo();
            // The member ranks dialog has a close button.
            tmrd.dialogId = GUIDialogId.TournamentMemberRanks;
            tmrd.templateId = GUIDialogTemplateId.FadeInAndOut;
            tmrd.mediatorType = typeof(TournamentMemberRankMediator);
            tmrd.prefabName = "TournamentMemberRankDialog";
            tmrd.hasCloseButton = true;
            tmrd.topOfAll = true;
            // Registers TournamentMemberRanks.
            App.GUIMgr.RegisterDialog(tmrd);
        }

        // VIP Detail
        {
            GUIMgr.GUIDialogInfo vipDetailInfoDialog = new GUIMgr.GUIDialogInfo();
            // VIPDetail has a close button but does not set topOfAll.
            vipDetailInfoDialog.dialogId = GUIDialogId.VIPDetail;
            vipDetailInfoDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            vipDetailInfoDialog.mediatorType = typeof(VIPDetailMediator);
            vipDetailInfoDialog.prefabName = "VIPDetailDialog";
            vipDetailInfoDialog.hasCloseButton = true;
            // Registers VIPDetail.
            App.GUIMgr.RegisterDialog(vipDetailInfoDialog);
        }

        //ResearchInfoDialog
        {
            GUIMgr.GUIDialogInfo researchInfoDialog = new GUIMgr.GUIDialogInfo();
            // ResearchInfo is backed by ResearchInfoDialogMediator, a mediator name that includes
            // Dialog.
            researchInfoDialog.dialogId = GUIDialogId.ResearchInfo;
            researchInfoDialog.hasCloseButton = true;
            researchInfoDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            researchInfoDialog.prefabName = "ResearchInfoDialog";
            researchInfoDialog.mediatorType = typeof(ResearchInfoDialogMediator);
            researchInfoDialog.topOfAll = true;
            // Registers ResearchInfo.
            App.GUIMgr.RegisterDialog(researchInfoDialog);
        }

        // Buy energy
        {
            GUIMgr.GUIDialogInfo EnergyDialog = new GUIMgr.GUIDialogInfo();
            // The EnergyBuy id is backed by EnergyMediator and the EnergyDialog prefab.
            EnergyDialog.dialogId = GUIDialogId.EnergyBuy;
            EnergyDialog.hasCloseButton = true;
            EnergyDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            EnergyDialog.prefabName = "EnergyDialog";
            EnergyDialog.mediatorType = typeof(EnergyMediator);
            EnergyDialog.topOfAll = true;
            // Registers EnergyBuy as topOfAll with a close button.
            App.GUIMgr.RegisterDialog(EnergyDialog);
        }

        //PromptErrorDialog
        {
            GUIMgr.GUIDialogInfo PromptErrorDialog = new GUIMgr.GUIDialogInfo();
            // PromptError is topOfAll with no close button and a null parameter type.
            PromptErrorDialog.dialogId = GUIDialogId.PromptError;
            PromptErrorDialog.hasCloseButton = false;
            PromptErrorDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            PromptErrorDialog.mediatorType = typeof(PromptErrorMediator);
            PromptErrorDialog.prefabName = "PromptErrorDialog";
            PromptErrorDialog.paramType = null;
            PromptErrorDialog.topOfAll = true;
            // Registers PromptError.
            App.GUIMgr.RegisterDialog(PromptErrorDialog);
        }

        // Alliance Upgrade
        {
            GUIMgr.GUIDialogInfo AllianceUpgradeDialog = new GUIMgr.GUIDialogInfo();
            // AllianceUpgrade uses the same flags as PromptError.
            AllianceUpgradeDialog.dialogId = GUIDialogId.AllianceUpgrade;
            AllianceUpgradeDialog.hasCloseButton = false;
            AllianceUpgradeDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            AllianceUpgradeDialog.mediatorType = typeof(AllianceUpgradeMediator);
            AllianceUpgradeDialog.prefabName = "AllianceUpgradeDialog";
            AllianceUpgradeDialog.paramType = null;
            AllianceUpgradeDialog.topOfAll = true;
            // Registers AllianceUpgrade.
            App.GUIMgr.RegisterDialog(AllianceUpgradeDialog);
        }

        // Alliance Sanction
        {
            GUIMgr.GUIDialogInfo AllianceSanctionDialog = new GUIMgr.GUIDialogInfo();
            // AllianceSanction uses the same flags as AllianceUpgrade.
            AllianceSanctionDialog.dialogId = GUIDialogId.AllianceSanction;
            AllianceSanctionDialog.hasCloseButton = false;
            AllianceSanctionDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            AllianceSanctionDialog.mediatorType = typeof(AllianceSanctionMediator);
            AllianceSanctionDialog.prefabName = "AllianceSanctionDialog";
            AllianceSanctionDialog.paramType = null;
            AllianceSanctionDialog.topOfAll = true;
            // Registers AllianceSanction.
            App.GUIMgr.RegisterDialog(AllianceSanctionDialog);
        }

        // Skill Point exchange
        {
            GUIMgr.GUIDialogInfo SkillPointDialog = new GUIMgr.GUIDialogInfo();
            // SkillPoint is topOfAll with a close button.
            SkillPointDialog.dialogId = GUIDialogId.SkillPoint;
            SkillPointDialog.hasCloseButton = true;
            SkillPointDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            SkillPointDialog.prefabName = "SkillPointDialog";
            SkillPointDialog.mediatorType = typeof(SkillPointMediator);
            SkillPointDialog.topOfAll = true;
            // Registers SkillPoint.
            App.GUIMgr.RegisterDialog(SkillPointDialog);
        }

        {
            GUIMgr.GUIDialogInfo CityWarDefenderInfoDialog = new GUIMgr.GUIDialogInfo();
            // The CityWarDefenderInfo id maps to CityWarDefendersInfoMediator, which has an extra
            // s in Defenders.
            CityWarDefenderInfoDialog.dialogId = GUIDialogId.CityWarDefenderInfo;
            CityWarDefenderInfoDialog.hasCloseButton = true;
            CityWarDefenderInfoDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            CityWarDefenderInfoDialog.prefabName = "CityWarDefenderInfoDialog";
            CityWarDefenderInfoDialog.mediatorType = typeof(CityWarDefendersInfoMediator);
            CityWarDefenderInfoDialog.topOfAll = true;
            // Registers CityWarDefenderInfo.
            App.GUIMgr.RegisterDialog(CityWarDefenderInfoDialog);
        }

        {
            GUIMgr.GUIDialogInfo PaymentDialog = new GUIMgr.GUIDialogInfo();
            // Payment is topOfAll with a close button and a null parameter type.
            PaymentDialog.dialogId = GUIDialogId.Payment;
            PaymentDialog.hasCloseButton = true;
            PaymentDialog.templateId = GUIDialogTemplateId.FadeInAndOut;
            PaymentDialog.mediatorType = typeof(PaymentMediator);
            PaymentDialog.prefabName = "PaymentDialog";
            PaymentDialog.paramType = null;
            PaymentDialog.topOfAll = true;
            // Registers Payment.
            App.GUIMgr.RegisterDialog(PaymentDialog);
        }
        {
            GUIMgr.GUIDialogInfo introVideoDialogInfo = new GUIMgr.GUIDialogInfo();
            // IntroVideo uses the Empty template, ignores mask clicks and has no close button, but
            // leaves closeOnAndroidEscape unset.
            introVideoDialogInfo.dialogId = GUIDialogId.IntroVideoDialog;
            introVideoDialogInfo.templateId = GUIDialogTemplateId.Empty;
            introVideoDialogInfo.topOfAll = true;
            introVideoDialogInfo.closeWhenMaskClicked = false;
            introVideoDialogInfo.hasCloseButton = false;
            introVideoDialogInfo.mediatorType = typeof(IntroVideoMediator);
            introVideoDialogInfo.prefabName = "IntroVideoDialog";
            // Registers IntroVideoDialog.
            App.GUIMgr.RegisterDialog(introVideoDialogInfo);
        }

        {
            GUIMgr.GUIDialogInfo firstPayDialogInfo = new GUIMgr.GUIDialogInfo();
            // FirstPayDialog is the only dialog here that sets hasMask true explicitly, and it
            // lets a mask click close it.
            firstPayDialogInfo.dialogId = GUIDialogId.FirstPayDialog;
            firstPayDialogInfo.templateId = GUIDialogTemplateId.Empty;
            firstPayDialogInfo.topOfAll = true;
            firstPayDialogInfo.closeWhenMaskClicked = true;
            firstPayDialogInfo.hasCloseButton = false;
            firstPayDialogInfo.hasMask = true;
            firstPayDialogInfo.mediatorType = typeof(ActivityFirstPayDlgMediator);
            firstPayDialogInfo.prefabName = "ActivityFirstPayDlg";
            // Registers FirstPayDialog with ActivityFirstPayDlgMediator and the
            // ActivityFirstPayDlg prefab.
            App.GUIMgr.RegisterDialog(firstPayDialogInfo);
        }

	    {
		    GUIMgr.GUIDialogInfo outerCityDialogInfo = new GUIMgr.GUIDialogInfo();
		    // OuterCityCreate closes on a mask click and also shows a close button.
		    outerCityDialogInfo.dialogId = GUIDialogId.OuterCityCreate;
		    outerCityDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
		    outerCityDialogInfo.topOfAll = true;
		    outerCityDialogInfo.closeWhenMaskClicked = true;
		    outerCityDialogInfo.hasCloseButton = true;
		    outerCityDialogInfo.mediatorType = typeof(OuterCityCreateMediator);
		    outerCityDialogInfo.prefabName = "OuterCityCreateDialog";
            // Registers OuterCityCreate.
            App.GUIMgr.RegisterDialog(outerCityDialogInfo);
	    }

        {
            GUIMgr.GUIDialogInfo campWarDialogInfo = new GUIMgr.GUIDialogInfo();
            // CampWar sets only its id, template, mediator and prefab.
            campWarDialogInfo.dialogId = GUIDialogId.CampWar;
            campWarDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            campWarDialogInfo.mediatorType = typeof(CampWarDialogMediator);
            campWarDialogInfo.prefabName = "CampWarDialog";
            // Registers CampWar.
            App.GUIMgr.RegisterDialog(campWarDialogInfo);
        }

        {
            GUIMgr.GUIDialogInfo fortressBattleDialogInfo = new GUIMgr.GUIDialogInfo();
            // FortressBattleDialog likewise sets no optional flags.
            fortressBattleDialogInfo.dialogId = GUIDialogId.FortressBattleDialog;
            fortressBattleDialogInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            fortressBattleDialogInfo.mediatorType = typeof(FortressBattleMediator);
            fortressBattleDialogInfo.prefabName = "FortressBattleDialog";
            // Registers FortressBattleDialog.
            App.GUIMgr.RegisterDialog(fortressBattleDialogInfo);
        }

        {
            GUIMgr.GUIDialogInfo crkinfo = new GUIMgr.GUIDialogInfo();
            // CampWarRankReward is topOfAll with a close button.
            crkinfo.dialogId = GUIDialogId.CampWarRankReward;
            crkinfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            crkinfo.mediatorType = typeof(CampWarRankRewardMediator);
            crkinfo.prefabName = "CampWarRankRewardDialog";
            crkinfo.hasCloseButton = true;
            crkinfo.topOfAll = true;
            // Registers CampWarRankReward.
            App.GUIMgr.RegisterDialog(crkinfo);
        }

        {
            GUIMgr.GUIDialogInfo comtipInfo = new GUIMgr.GUIDialogInfo();
            // CommonInfoTip is the fourth dialog here registered with WaitUntilAllClosed.
            comtipInfo.dialogId = GUIDialogId.CommonInfoTip;
            comtipInfo.waitOption = GUIMgr.GUIDialogWaitOption.WaitUntilAllClosed;
            comtipInfo.templateId = GUIDialogTemplateId.FadeInAndOut;
            comtipInfo.mediatorType = typeof(CommonTipInfoMediator);
            comtipInfo.prefabName = "CommonTipInfoDialog";
            comtipInfo.paramType = null;
            comtipInfo.topOfAll = true;
            comtipInfo.hasCloseButton = false;
            // Registers CommonInfoTip, the last dialog before the view registrations.
            App.GUIMgr.RegisterDialog(comtipInfo);
        }

        // Map City Info
        RegisterView(GUIViewId.MapCityInfoView, "MapCityInfoView", typeof(MapCityInfoMediator));
        // Every view is registered through the RegisterView helper with three arguments, so each
        // view registered here gets a null paramType.
        RegisterView(GUIViewId.BaseBuildingInfoView, "BaseBuildingInfoView", typeof(SampleBuildingInfoMediator));
        // Registers BookmarkView; views take only an id, a prefab name and a mediator type, with
        // no template or flags.
        RegisterView(GUIViewId.BookmarkView, "BookmarkView", typeof(BookmarkMediator));

        // Barracks, Factory, Stable
        RegisterView(GUIViewId.TroopTrainingView, "TroopTrainingView", typeof(TroopTrainingMediator));

        // General View
        RegisterView(GUIViewId.GeneralView, "GeneralView", typeof(GeneralMediator));

        // General Management
        RegisterView(GUIViewId.GeneralManageView, "GeneralManageView", typeof(GeneralManageMediator));

        // Fragment Management
        RegisterView(GUIViewId.FragmentManageView, "FragmentManageView", typeof(FragmentManageMediator));

        // Mailbox
        RegisterView(GUIViewId.MailboxView, "MailboxView", typeof(MailboxMediator));

        // Reportbox
        RegisterView(GUIViewId.ReportboxView, "ReportboxView", typeof(ReportboxMediator));

		// Map OpenSpace Info
        RegisterView(GUIViewId.MapOpenSpaceInfoView, "MapOpenSpaceInfoView", typeof(MapOpenSpaceInfoMediator));

        // Map PVESpace Info
        RegisterView(GUIViewId.MapPVESpaceInfoView, "MapPVESpaceInfoView", typeof(MapPVESpaceInfoMediator));

        // Map Resource Info
        RegisterView(GUIViewId.MapResourceInfoView, "MapResourceInfoView", typeof(MapResourceInfoMediator));

        // Quest View
        RegisterView(GUIViewId.QuestView, "QuestView", typeof(QuestViewMediator));

        // Rangking List
        RegisterView(GUIViewId.RankListView, "RankListView", typeof(RankListViewMediator));

        // Tournament
        RegisterView(GUIViewId.TournamentView, "TournamentView", typeof(TournamentViewMediator));

        // Research View
        RegisterView(GUIViewId.ResearchView, "ResearchView", typeof(ResearchViewMediator));

        // Illustration
        RegisterView(GUIViewId.IllustrationView, "IllustrationView", typeof(IllustrationMediator));
       
		// The report views below each pair a GUIViewId with a prefab of the same name and a
		// matching mediator.
		RegisterView(GUIViewId.BattleReportView, "BattleReportView", typeof(BattleReportMediator));
        RegisterView(GUIViewId.SpyReportView, "SpyReportView", typeof(SpyReportMediator));
        RegisterView(GUIViewId.SpiedReportView, "SpiedReportView", typeof(SpiedReportMediator));
        RegisterView(GUIViewId.ResourceReportView, "ResourceReportView", typeof(ResourceReportMediator));
        RegisterView(GUIViewId.TransportReportView, "TransportReportView", typeof(TransportReportMediator));
        // Registers ReinforceReportView, the last of the report views.
        RegisterView(GUIViewId.ReinforceReportView, "ReinforceReportView", typeof(ReinforceReportMediator));
        // Game Setting
        RegisterView(GUIViewId.GameSettingView, "GameSettingView", typeof(GameSettingMediator));

        // Item Shop
        RegisterView(GUIViewId.ItemShopView, "ItemShopView", typeof(ItemShopMediator));

        // Alliance
        RegisterView(GUIViewId.AllianceView, "AllianceView", typeof(AllianceMediator));
        // The alliance views below follow the same pattern of matching id, prefab and mediator.
        RegisterView(GUIViewId.AllianceInfoView, "AllianceInfoView", typeof(AllianceInfoMediator));
        RegisterView(GUIViewId.AllianceManagementView, "AllianceManagementView", typeof(AllianceManagementMediator));
        RegisterView(GUIViewId.AllianceMembersView, "AllianceMembersView", typeof(AllianceMembersMediator));
        RegisterView(GUIViewId.AllianceBattleReportView, "AllianceBattleReportView", typeof(AllianceBattleReportMediator));
        RegisterView(GUIViewId.AllianceContributionView, "AllianceContributionView", typeof(AllianceContributionMediator));
        RegisterView(GUIViewId.AllianceStoreView, "AllianceStoreView", typeof(AllianceStoreMediator));
        RegisterView(GUIViewId.AllianceResearchView, "AllianceResearchView", typeof(AllianceResearchMediator));
        RegisterView(GUIViewId.AllianceRecommendView, "AllianceRecommendView", typeof(AllianceRecommendMediator));
        RegisterView(GUIViewId.AllianceBoardView, "AllianceBoardView", typeof(AllianceBoardMediator));
        RegisterView(GUIViewId.AllianceSearchView, "AllianceSearchView", typeof(AllianceSearchMediator));
        RegisterView(GUIViewId.AllianceCreateView, "AllianceCreateView", typeof(AllianceCreateMediator));
        // Registers AllianceBannerView, the last of the alliance views.
        RegisterView(GUIViewId.AllianceBannerView, "AllianceBannerView", typeof(AllianceBannerMediator));
        
        // Activity 
        RegisterView(GUIViewId.ActivitySevenDayView, "ActivitySevenDayView", typeof(ActivitySevenDayMediator));
        // Activity, shop, city war and fortress views are registered through the same helper.
        RegisterView(GUIViewId.ActivityLoginRewardView, "ActivityLoginRewardView", typeof(ActivityLoginRewardMediator));
        RegisterView(GUIViewId.BlackMarketShopView, "BlackMarketShopView", typeof(BlackMarketShopMediator));
        // The CityWarSpotView id is backed by CityWarSpotInfoMediator.
        RegisterView(GUIViewId.CityWarSpotView, "CityWarSpotView", typeof(CityWarSpotInfoMediator));
        RegisterView(GUIViewId.CityWarBuffPointView, "CityWarBuffPointView", typeof(CityWarBuffPointMediator));
        RegisterView(GUIViewId.ActivityPaymentView, "ActivityPaymentView", typeof(ActivityPaymentMediator));
        RegisterView(GUIViewId.ActivityFirstPayView, "ActivityFirstPayView", typeof(ActivityFirstPayMediator));
        RegisterView(GUIViewId.ActivityContinuousChargeView, "ActivityContinuousChargeView", typeof(ActivityContinuousChargeMediator));
        RegisterView(GUIViewId.FortressInfoView,"FortressInfoView", typeof(FortressInfoMediator));
        // ActivityLeveGiftView, its prefab and its mediator are used as spelled.
        RegisterView(GUIViewId.ActivityLeveGiftView, "ActivityLeveGiftView", typeof(ActivityLeveGiftMediator));
        RegisterView(GUIViewId.ActivityPlainTextView, "ActivityPlainTextView", typeof(ActivityPlainTextMediator));
        RegisterView(GUIViewId.ActivitySumRechargeView, "ActivitySumRechargeView", typeof(ActivitySumRechargeMediator));
        // Registers ActivityGrowthFundView, the last view in the list.
        RegisterView(GUIViewId.ActivityGrowthFundView, "ActivityGrowthFundView", typeof(ActivityGrowthFundMediator));
        // General
        DragDropController generalDragController = new DragDropController();
        // The cursor handler builds the object shown while a general is dragged. It picks the
        // general name from a SquadUnit, a GeneralHeadInBattle or a GeneralItem, in that order,
        // then instantiates a fresh GeneralHead for it.
        generalDragController.getCustomCursorHandler = (draggable) =>
        {
            // The cast uses as, so if the draggable is not a Draggable it becomes null, and
            // reading gameObject then throws.
            GameObject go = (draggable as Draggable).gameObject;
            
            // Stays null only when a branch below returns early; every branch that falls through
            // assigns it.
            GameObject cursor = null;

            //for Squad Slot
            SquadUnit squad = go.GetComponent<SquadUnit>();
            // Both components are looked up up front. If an object has both, the SquadUnit branch
            // wins because it is tested first.
            GeneralHeadInBattle generalHeadInBattle = go.GetComponent<GeneralHeadInBattle>();
            if (squad != null)
            {
                // An empty squad slot, one with a null or empty generalName, yields no cursor, and
                // the handler returns null.
                if (string.IsNullOrEmpty(squad.generalName))
                    return null;

                // Loads the GeneralHead prefab synchronously and instantiates a new copy on every
                // call, so each drag gets its own cursor object.
                cursor = GameObject.Instantiate(App.ResMgr.LoadSync<GameObject>("GeneralHead"));
                // Looks up SquadUnit again; it is the same component already held in squad.
                cursor.GetComponent<GeneralHead>().SetData(go.GetComponent<SquadUnit>().generalName, true);
            }
            else if(generalHeadInBattle != null)
            {
                // Same empty-name rule as for squads, applied to the in-battle head's GeneralName.
                if (string.IsNullOrEmpty(generalHeadInBattle.GeneralName))
                    return null;
                // Uses the same GeneralHead prefab as the squad branch.
                cursor = GameObject.Instantiate(App.ResMgr.LoadSync<GameObject>("GeneralHead"));
                // The second argument to SetData is true in all three branches.
                cursor.GetComponent<GeneralHead>().SetData(go.GetComponent<GeneralHeadInBattle>().GeneralName, true);
                
            }
            else
            {
                //for General List
                cursor = GameObject.Instantiate(App.ResMgr.LoadSync<GameObject>("GeneralHead"));
                // The fallback assumes a GeneralItem. This branch has no empty-name check, and
                // GetComponent returning null here would throw.
                cursor.GetComponent<GeneralHead>().SetData(go.GetComponent<GeneralItem>().GeneralName, true);
                
            }
            // Returns the new cursor object to the drag controller.
            return cursor;
       };
       // Attaches this controller, and with it the cursor handler, to the Generals drag type.
       App.GUIMgr.RegisterDragController(DragDropController.DragType.Generals, generalDragController);

       // Waits for battle UI initialisation to finish, after all dialogs and views are registered.
       yield return App.GUIMgr.InitBattleUI();
       // HUD initialisation starts only after the battle UI coroutine has finished.
       yield return App.GUIMgr.InitHUD();

       // The click limit of 0.2f is set after both init coroutines have completed.
       App.GUIMgr.SetClickFrequencyLimitation(0.2f);

       // Posted last, so listeners to GuiMgrReInitFinish see every template, dialog, view, drag
       // controller and init step completed.
       App.EventMgr.Post(EventId.GuiMgrReInitFinish, null);
    }

    /// <summary>
    /// Wraps view registration: builds a GUIViewInfo from the id, prefab name, mediator type and
    /// optional parameter type, and passes it to App.GUIMgr. paramType defaults to null when
    /// omitted.
    /// </summary>
    void RegisterView(GUIViewId id, string prefabName, Type mediatorType, Type paramType = null)
    {
        // The local is named battleResult but holds whichever view's info is being registered.
        GUIMgr.GUIViewInfo battleResult = new GUIMgr.GUIViewInfo();
        battleResult.viewId = id;
        battleResult.prefabName = prefabName;
        battleResult.paramType = paramType;
        battleResult.mediatorType = mediatorType;
        // Registers with the manager published in App.GUIMgr, so it must not be called before that
        // is set.
        App.GUIMgr.RegisterView(battleResult);
    }
}
