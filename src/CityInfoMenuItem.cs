/*
 * Draws one city info menu button from a CityInfoMenuItemInfo and routes its tap. An enabled item
 * runs the info's clickHandler; a disabled one only shows its hint as a toaster. A tap before
 * SetData does nothing.
 */
using UnityEngine;

/// <summary>
/// One button of the city info menu: icon, label, optional cost and hint; a disabled item shows
/// its hint as a toaster instead of running its action.
/// </summary>
public class CityInfoMenuItem : MonoBehaviour
{
    public UISprite sprIcon;
    public UILabel lblMenu;
    public UILabel lblCost;
    public UILabel lblHint;
    public UIButton btnMenu;
    public Color disabledColor = Color.gray;

    private CityInfoMenu.CityInfoMenuItemInfo _info;
    private Color _enabledColor;
    /// <summary>
    /// The label's first color is saved once, so an item redrawn after being disabled can get its
    /// normal color back.
    /// </summary>
    private bool _colorSaved = false;

    public CityInfoMenu.CityInfoMenuItemInfo Info { get { return _info; } }

    public void SetData(CityInfoMenu.CityInfoMenuItemInfo info)
    {
        _info = info;
        if (!_colorSaved)
        {
            _enabledColor = lblMenu.color;
            _colorSaved = true;
        }

        sprIcon.spriteName = info.icon;
        lblMenu.text = DI18n.T(info.name);
        lblMenu.color = info.isEnabled ? _enabledColor : disabledColor;
        btnMenu.isEnabled = info.isEnabled;

        // The cost shows only when asked for and a cost function exists. It is read once here, and
        // SetCost updates it later.
        bool showCost = info.showCost && info.getCostHdl != null;
        Utils.SetActive(lblCost.gameObject, showCost);
        if (showCost)
        {
            lblCost.text = info.getCostHdl().ToString();
        }

        Utils.SetActive(lblHint.gameObject, !string.IsNullOrEmpty(info.hint));
        // A null hint becomes an empty label, and the label is hidden in that case.
        lblHint.text = info.hint ?? string.Empty;

        // Assigned with = rather than +=, so repeated SetData calls replace the click handler
        // instead of stacking it.
        UIEventListener.Get(btnMenu.gameObject).onClick = OnMenuClicked;
        if (!string.IsNullOrEmpty(info.triggerName))
        {
            // Registers the button as a tutorial target under the info's trigger name whenever one
            // is given.
            FTEMask.AddTrigger(info.triggerName, btnMenu.gameObject, -1);
        }
    }

    public void SetCost(int cost)
    {
        Utils.SetActive(lblCost.gameObject, true);
        lblCost.text = cost.ToString();
    }

    public void OnMenuClicked(GameObject go)
    {
        if (_info == null)
        {
            return;
        }

        if (!_info.isEnabled)
        {
            if (!string.IsNullOrEmpty(_info.hint))
            {
                App.GUIMgr.ShowTextToaster(_info.hint);
            }
            return;
        }

        if (_info.clickHandler != null)
        {
            _info.clickHandler();
        }
    }
}
