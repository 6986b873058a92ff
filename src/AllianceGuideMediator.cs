/*
 * Shows the alliance guide dialog with localized text and two buttons. Each button opens the
 * alliance menu on the Create or Join tab, then closes the dialog.
 */
using UnityEngine;

public class AllianceGuideMediator : Mediator<AllianceGuideView> {
    //This Class is for the first time to get in game and diag popup
    public AllianceGuideMediator() {

    }

    public override void OnRegister() {
        base.OnRegister();
        UIEventListener.Get(View.btnCreate.gameObject).onClick += onClickCreate;
        UIEventListener.Get(View.btnJoin.gameObject).onClick += onClickJoin;
    }

    public override void OnOpen(object param) {
        View.Init();
        //lable
        View.lblTitle.text = DI18n.T("alliance.guide_to_join_alliance");
        View.lblDesc1.text = DI18n.T("alliance.guide_to_join_alliance_1");
        View.lblDesc2.text = DI18n.T("alliance.guide_to_join_alliance_2");
        View.lblDesc3.text = DI18n.T("alliance.guide_to_join_alliance_3");
        View.lblDesc4.text = DI18n.T("alliance.guide_to_join_alliance_4");
        View.lblDesc5.text = DI18n.T("alliance.guide_to_join_alliance_5");
        View.lblCreate.text = DI18n.T("button.create_alliance");
        View.lblJoin.text = DI18n.T("button.join_alliance");
    }

    void onClickCreate(GameObject go) {
        // The last argument picks the tab the alliance view opens on; the other arguments are the
        // same for both buttons.
        App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.AllianceView, null, false, AllianceFuncMenuId.Create);
        // The dialog closes right after the menu is asked to open. IfFailIgnore is passed as the
        // wait option.
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }

    void onClickJoin(GameObject go) {
        App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.AllianceView, null, false, AllianceFuncMenuId.Join);
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }
}
