/*
 * Dialog for dismissing troops of one name and level. Init sets the count to 1 and the maximum to
 * the dismissible total. The plus, minus and slider handlers change currentCount and all end in
 * UpdateCount, which clamps the count, syncs the slider and label, and shows the food returned.
 * Confirming opens a second confirmation. Only after that is accepted is the dismissal sent, and
 * its completion closes this dialog and shows a toaster.
 */
using GDSKit;
using System.Collections.Generic;

public class TroopDismissDialog : GUIDialog
{
    public UILabel lblTitle;
    public UILabel lblCount;
    public UISlider sldCount;
    public UIButton btnMinus;
    public UIButton btnAdd;
    public UILabel tips;
    public UILabel lblResourceCount;
    public UIButton btnCancel;
    public UIButton btnDismiss;
    public UILabel lblCanel;
    public UILabel lblDismiss;

    private string currentTroopName;
    private int currentTroopLevel;
    /// <summary>
    /// Kept at 1 or more by UpdateCount. Only OnAddCount caps it at currentMax.
    /// </summary>
    private long currentCount;
    private long currentMax;

    public void Init(string troopName, int level)
    {
        this.currentTroopName = troopName;
        this.currentTroopLevel = level;

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("troop_name", App.ProxyMgr.TroopProxy.GetDi18nTroopName(currentTroopName, currentTroopLevel));
        lblTitle.text = (DI18n.T("dialog.dismiss.title", dic));
        tips.text = DI18n.T("dialog.dismiss.compensation");
        lblCanel.text = DI18n.T("button.cancel");
        lblDismiss.text = DI18n.T("button.dismiss");
        currentCount = 1;
        currentMax = (long)App.ProxyMgr.TroopProxy.GetMaxCanDismissTroopCount(currentTroopName, currentTroopLevel);
        UpdateCount();
    }

    public void UpdateCount()
    {
        // Zero or negative counts from the slider or the minus button become 1, so at least one
        // troop is always selected.
        if (currentCount < 1)
        {
            currentCount = 1;
        }

        // Writing the slider here can raise its change callback again. Ceiling of currentMax times
        // the written fraction gives back the same count.
        sldCount.value = 1f * currentCount / currentMax;
        lblCount.text = currentCount.ToString();
        lblResourceCount.text = App.ProxyMgr.TroopProxy.GetDismissFood(currentTroopName, currentTroopLevel, (int)currentCount).ToString();
    }

    public void OnMinusCount()
    {
        currentCount--;
        if (currentCount < 1)
        {
            currentCount = 1;
        }

        UpdateCount();
    }

    public void OnAddCount()
    {
        currentCount++;
        if (currentCount > currentMax)
        {
            currentCount = currentMax;
        }

        UpdateCount();
    }

    public void OnSliderCountChange()
    {
        // Rounds up. For example, a max of 10 at 0.25 gives 2.5, which becomes 3. A value of 0
        // gives 0, which UpdateCount raises to 1.
        currentCount = (long)(System.Math.Ceiling(currentMax * sldCount.value));
        UpdateCount();

    }

    public void OnConfirmDismiss()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("troop_num", currentCount);
        dic.Add("troop_name", App.ProxyMgr.TroopProxy.GetDi18nTroopName(currentTroopName, currentTroopLevel));
        string notice = DI18n.T("popup.dismiss.notice", dic);

        // The dismissal is sent only from the confirm action of the double-confirm dialog.
        // Cancelling there leaves the count and this dialog as they are.
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, System.Action>(notice, () =>
        {
            App.ProxyMgr.TroopProxy.DismissUnit(currentTroopName, currentTroopLevel, (ulong)currentCount, () =>
            {
                // Runs after DismissUnit's completion callback, so this dialog closes only once
                // the request has finished.
                App.GUIMgr.CloseDialog(new GUIMgr.GUIDialogCloseRequest() {
                    dialogId = dialogId,
                        waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly
                });

                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.dissmiss.success"), -1.0f);
            });
        }
        ));
    }
}
