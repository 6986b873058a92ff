/*
 * Lets the player edit an alliance banner through three linked pickers: a fixed three-row category
 * list (shape, background, icon), a graph list whose contents follow the focused category, and a
 * color list built from the banner's color table. Init must run first, because it creates the live
 * banner and installs every list callback; SetData then loads a flag string and moves the pickers
 * to its values. The bouncers report the entry that gains focus. The handlers write that index
 * into the banner field for the focused category, so categoryBouncer.CurrentFocusEntry is the
 * state every callback reads.
 */
using UnityEngine;

public class AllianceBannerView : GUIView, IEventMenuView
{
    public GameObject bannerRoot;
    public ListView categoryPicker;
    public ListViewEntryBounce categoryBouncer;

    public ListView graphPicker;
    public ListViewEntryBounce graphBouncer;

    public ListView colorPicker;
    public ListViewEntryBounce colorBouncer;

    public UIButton btnRandomize;
    public UIButton btnSave;
    public UIButton btnCancel;

    /// <summary>
    /// The live banner being edited; it is created in Init from bannerTemplate, so it is null until
    /// Init runs.
    /// </summary>
    public AllianceBanner banner;
    public AllianceBanner bannerTemplate;
    public BannerCategoryItem categoryItemTemplate;
    public BannerGraphItem graphItemTemplate;
    public BannerColorItem colorItemTemplate;

    public UILabel lblRandomText;
    public UILabel lblSave;
    public UILabel lblCancel;

    //For Anchor
    public GUIAnchor anchorBannerArea;
    public GameObject bannerAreaLine;
    public GUIAnchor anchorPickerArea;

    public GUIAnchor anchorButtonArea;

    /// <summary>
    /// Set by the owner; each button method checks for null, so an unassigned action makes its
    /// button do nothing.
    /// </summary>
    public System.Action hdlBtnRandomize = null;
    public System.Action hdlBtnSave = null;
    public System.Action hdlBtnCancel = null;

    public void SetFooterHandler(System.Action<EventMenuFooter.FooterInfo> setFooterHdl)
    {

    }
    public void AfterAttach()
    {

    }
    public bool HasFooter()
    {
        return true;
    }

    public void Init()
    {
        lblRandomText.text = DI18n.T("button.random_flag");
        lblSave.text = DI18n.T("button.save");
        lblCancel.text = DI18n.T("button.cancel");

        banner = GameObject.Instantiate(bannerTemplate) as AllianceBanner;
        Utils.AddChildAndReset(bannerRoot, banner.gameObject);

        // Always three rows; the row index 0, 1 or 2 is the category number that the graph and
        // color handlers switch on.
        categoryPicker.getItemCountHandler = delegate() { return 3; };
        categoryPicker.getItemHeightHandler = delegate(int idx) { return 72f; };
        // Rows come from the shared pool and go back under the template's name, so the spawned
        // prefab and the recycle key must match.
        categoryPicker.getItemHandler = delegate(int idx) { return App.GameObjectPool.SpawnGo(categoryItemTemplate.gameObject); };
        categoryPicker.returnItemHandler = delegate(GameObject go, int idx) { App.GameObjectPool.RecycleGo(categoryItemTemplate.name, go); };
        categoryPicker.updateItemDataHandler = delegate(GameObject go, int idx)
        {
            BannerCategoryItem comp = go.GetComponent<BannerCategoryItem>();
            switch (idx)
            {
                case 0:
                    comp.SetLabel(DI18n.T("button.flag_shape"));
                    break;
                case 1:
                    comp.SetLabel(DI18n.T("button.flag_background"));
                    break;
                case 2:
                    comp.SetLabel(DI18n.T("button.flag_icon"));
                    break;
            }
        };

        categoryBouncer.onEntryEntered = OnCategorySwitch;
        // The row count depends on the focused category, so the list must be reloaded when the
        // category changes; an unknown category gives an empty list.
        graphPicker.getItemCountHandler = delegate() 
        {
            int cat = categoryBouncer.CurrentFocusEntry;
            switch (cat)
            {
                case 0:
                    return banner.shapeCount;
                case 1:
                    return banner.patternCount;
                case 2:
                    return banner.symbolCount;
                default:
                    return 0;
            }
        };
        graphPicker.getItemHeightHandler = delegate(int idx) { return 142f; };
        graphPicker.getItemHandler = delegate(int idx) { return App.GameObjectPool.SpawnGo(graphItemTemplate.gameObject); };
        graphPicker.returnItemHandler = delegate(GameObject go, int idx) { App.GameObjectPool.RecycleGo(graphItemTemplate.name, go); };
        graphPicker.updateItemDataHandler = delegate(GameObject go, int idx)
        {
            BannerGraphItem comp = go.GetComponent<BannerGraphItem>();
            int cat = categoryBouncer.CurrentFocusEntry;
            switch (cat)
            {
                case 0:
                    comp.SetGraph(AllianceBanner.GetShapeSprName(idx));
                    break;
                case 1:
                    // Pattern sprites are looked up by the chosen shape as well as the row, so the
                    // background list follows the current shape.
                    comp.SetGraph(AllianceBanner.GetPatternSprName(banner.ShapeIdx, idx));
                    break;
                case 2:
                    comp.SetGraph(AllianceBanner.GetSymbolSprName(idx));
                    break;
            }
        };

        graphBouncer.onEntryEntered = OnGraphSwitch;
        // One row per entry in the banner's color table, shared by all three categories.
        colorPicker.getItemCountHandler = delegate() { return banner.colors.Length; };
        colorPicker.getItemHeightHandler = delegate(int idx) { return 67f; };
        colorPicker.getItemHandler = delegate(int idx) { return App.GameObjectPool.SpawnGo(colorItemTemplate.gameObject); };
        colorPicker.returnItemHandler = delegate(GameObject go, int idx) { App.GameObjectPool.RecycleGo(colorItemTemplate.name, go); };
        colorPicker.updateItemDataHandler = delegate(GameObject go, int idx)
        {
            BannerColorItem comp = go.GetComponent<BannerColorItem>();
            comp.SetColor(banner.colors[idx]);
        };

        colorBouncer.onEntryEntered = OnColorSwitch;
        categoryPicker.ReloadData();
    }

    /// <summary>
    /// Expects Init to have run. Always opens on the shape category: a flag with shape index 2 and
    /// shape color 5 puts the graph picker on row 2 and the color picker on row 5.
    /// </summary>
    public void SetData(string flagStr)
    {
        banner.SetFlagStr(flagStr);

        categoryBouncer.JumpToEntry(0);
        graphBouncer.JumpToEntry(banner.ShapeIdx);
        colorBouncer.JumpToEntry(banner.ShapeColorIdx);
    }

    /// <summary>
    /// Rebuilds both dependent lists for the new category before jumping, so the jumps land on rows
    /// that exist; for example, category 1 jumps to PatternIdx and PatternColorIdx.
    /// </summary>
    private void OnCategorySwitch(int idx)
    {
        graphPicker.ReloadData();
        colorPicker.ReloadData();

        switch (idx)
        {
            case 0:
                graphBouncer.JumpToEntry(banner.ShapeIdx);
                colorBouncer.JumpToEntry(banner.ShapeColorIdx);
                break;
            case 1:
                graphBouncer.JumpToEntry(banner.PatternIdx);
                colorBouncer.JumpToEntry(banner.PatternColorIdx);
                break;
            case 2:
                graphBouncer.JumpToEntry(banner.SymbolIdx);
                colorBouncer.JumpToEntry(banner.SymbolColorIdx);
                break;
        }
    }

    /// <summary>
    /// Stores the focused graph row in the banner field of the focused category; categories outside
    /// 0 to 2 change nothing.
    /// </summary>
    private void OnGraphSwitch(int idx)
    {
        int cat = categoryBouncer.CurrentFocusEntry;
        switch (cat)
        {
            case 0:
                banner.ShapeIdx = idx;
                break;
            case 1:
                banner.PatternIdx = idx;
                break;
            case 2:
                banner.SymbolIdx = idx;
                break;
        }
    }

    /// <summary>
    /// Same mapping as OnGraphSwitch, but for the color index; the graph list is reloaded
    /// afterwards.
    /// </summary>
    private void OnColorSwitch(int idx)
    {
        int cat = categoryBouncer.CurrentFocusEntry;
        switch (cat)
        {
            case 0:
                banner.ShapeColorIdx = idx;
                break;
            case 1:
                banner.PatternColorIdx = idx;
                break;
            case 2:
                banner.SymbolColorIdx = idx;
                break;
        }

        graphPicker.ReloadData();
    }

    public void OnBtnSaveClicked()
    {
        if (null != hdlBtnSave)
        {
            hdlBtnSave();
        }
    }

    public void OnBtnCancelClicked()
    {
        if (null != hdlBtnCancel)
        {
            hdlBtnCancel();
        }
    }

    public void OnBtnRandomClicked()
    {
        if (null != hdlBtnRandomize)
        {
            hdlBtnRandomize();
        }
    }
}
