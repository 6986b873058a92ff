/*
 * Holds the report dialog's navigation and remove buttons; Init fills the remove label with
 * localized delete text.
 */
using UnityEngine;

public class ReportDialog : GUIDialog
{
    #region Inspector
    public UIButton btnLast;
    public UIButton btnNext;
    public UIButton btnRemove;
    public UILabel lblRemove;
    #endregion

    public void Init()
    {
        lblRemove.text = DI18n.T("button.delete");
    }
}
