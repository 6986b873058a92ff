/*
 * Draws one row of the filter list and reports clicks on it. SetData stores the filter and its
 * index, then colours the title, icons and background by two flags: whether the filter is hot and
 * whether the row has focus. OnClick hands the stored filter and index to hdlFilterClicked, which
 * the owning list wires when it creates the row.
 */
using UnityEngine;

public class ItemFilterItem : MonoBehaviour {

    /// <summary>
    /// Kept by SetData so that OnClick can report which filter and which list position was clicked.
    /// </summary>
    private ItemFilterVO mFilter;
    private int mIndex;
    public UILabel lblTitle;
    public UISprite sprFocus;
    public UISprite sprFocusIcon;
    public UISprite sprNoFocusIcon;
    public UISprite sprBg;
    public UISprite sprTypeIcon;
    public UISprite sprHotIcon;
    public Color colNormal;
    public Color colActive;
    public Color colFocusBg;
    public Color colNotFocusBg;
    public Color colHotNotFocusBg;
    public Color colIconActive;
    public Color colIconNormal;
    public Color colIconHotActive;
    public Color colIconHotNormal;

    public System.Action<ItemFilterVO, int> hdlFilterClicked;

    /// <summary>
    /// Must run before the row is clicked, because OnClick reads mFilter and mIndex. Calling it
    /// again with a different focus value redraws the same row.
    /// </summary>
    public void SetData(ItemFilterVO filter, bool focus, int index)
    {
        mFilter = filter;
        mIndex = index;
        lblTitle.text = mFilter.GetDispName();
        sprFocus.gameObject.SetActive(focus);

        // hot or common type of filter
        if (!filter.isHot)
        {
            // Normal filter: the title and type icon switch between their active and normal
            // colours with focus, and the hot icon is hidden.
            lblTitle.color = focus ? colActive : colNormal;
            Utils.SetActive(sprTypeIcon.gameObject, true);
            sprTypeIcon.color = focus ? colIconActive : colIconNormal;
            Utils.SetActive(sprHotIcon.gameObject, false);
            sprTypeIcon.spriteName = filter.GetSpriteName();
        }
        else
        {
            // Hot filter: the title always uses colActive whatever the focus. Only the hot icon's
            // colour follows focus, and the type icon is hidden.
            lblTitle.color = colActive;
            Utils.SetActive(sprTypeIcon.gameObject, false);
            Utils.SetActive(sprHotIcon.gameObject, true);
            sprHotIcon.color = focus ? colIconHotActive : colIconHotNormal;
        }
        // Focus wins over hotness. A focused row gets colFocusBg. An unfocused hot row gets
        // colHotNotFocusBg, and any other unfocused row gets colNotFocusBg.
        sprBg.color = focus ? colFocusBg : (filter.isHot? colHotNotFocusBg : colNotFocusBg);
        Utils.SetActive(sprFocusIcon.gameObject, focus);
        Utils.SetActive(sprNoFocusIcon.gameObject, !focus);
    }

    /// <summary>
    /// Invoking a null delegate throws, so hdlFilterClicked must be assigned before a click.
    /// ItemFilterView assigns it when it creates each row.
    /// </summary>
    protected virtual void OnClick()
    {
        hdlFilterClicked(mFilter, mIndex);
    }
}
