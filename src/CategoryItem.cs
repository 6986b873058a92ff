/*
 * Keeps one selectable category row: it shows an icon and label, holds an arbitrary parameter
 * object, and swaps colors and sprites between checked and unchecked looks. Selecting it passes
 * that parameter to a handler that the owner assigns.
 */
using UnityEngine;
using System;


public class CategoryItem : MonoBehaviour
{
    public UISprite sprTroop;
    public UISprite sprBg;		// bg
    public UISprite sprIconBg;	// normal
    public UISprite sprChecked;	// highlight
    public UILabel lblTroop;

    public Color checkedColor;
    public Color uncheckedColor;

    public Color checkedLblColor;
    public Color uncheckedLblColor;

    public Color colIconCheck;
    public Color colIconUnCheck;

    public UISprite sprTraining;
    /// <summary>
    /// Opaque value stored by SetData and returned unchanged to catSelHandler on selection.
    /// </summary>
    public object para;
    public Action<object> catSelHandler;

    public void SetData(string spriteName, string menuName, object param)
    {
        sprTroop.spriteName = spriteName;
        lblTroop.text = menuName;
        para = param;
    }

    public void Check(bool val)
    {
        // Every visual part follows the same flag, so calling Check(false) on the other rows and
        // Check(true) on one gives a single highlighted row.
        sprBg.color = val ? checkedColor : uncheckedColor;
        sprChecked.gameObject.SetActive(val);
        sprIconBg.spriteName = val ? "evt_menu2_bg_selected" : "evt_menu2_bg_normal";

        lblTroop.color = val ? checkedLblColor : uncheckedLblColor;

        sprTroop.color = val ? colIconCheck : colIconUnCheck;
    }

    public void OnCategorySelected()
    {
        // Throws if no handler has been assigned, because there is no null check.
        catSelHandler(para);
    }
}
