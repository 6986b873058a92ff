/*
 * Shows a collection screen with a list of bonus entries and a two-row grid of general entries,
 * both filled on demand through handler delegates. Init must run before SetData, since it wires
 * those handlers and lays out the filter toggles; SetData then stores both lists, writes the
 * progress text and rebuilds both views. Toggle changes are forwarded through hdlToggleSwapped,
 * and the event-menu members report an empty menu with no footer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class IllustrationView : GUIView, IEventMenuView
{
    public class IllustrationBonusInfo
    {
        public GDSKit.general_illustrations gds;
        public int demand;
        public int progress;
        public bool isUnlocked;
        public bool isNew;
    }

    public class IllustrationGeneralInfo
    {
        public GDSKit.general_stats gds;
        public bool isNew;
        public bool isUnlocked;
        public Action callback;
    }

    public UILabel lblBonusTitle;
    public UILabel lblBonusTip;
    public ListView lstBonus;
    public IllustrationBonusItem bonusItemTemplate;

    // General
    public List<UIToggle> toggles = new List<UIToggle>();
    public List<UILabel> togglesLabelCheck = new List<UILabel>();
    public List<UILabel> togglesLabelUnCheck = new List<UILabel>();
    private string[] ToggleLabelText = new string[] { "common.all", "common.common", "common.rare", "common.epic", "common.legendary", "common.myth"};

    public GridView griGeneral;
    public IllustrationGeneralItem generalItemTemplate;

    public Action hdlToggleSwapped;

    List<IllustrationBonusInfo> _bonusList;
    float bonusItemFixedHeight;
    List<IllustrationGeneralInfo> _generalList;

    void Start()
    {
        // Every bonus row gets this height: the template's anchor height plus 3 units of spacing,
        // read once when the component starts.
        bonusItemFixedHeight = bonusItemTemplate.GetComponent<GUIAnchor>().height + 3f;
    }

    public void Init(List<bool> toggleFlags)
    {
        // Each toggle needs a matching flag; the label loop below also indexes the check and
        // uncheck label lists through all six entries of ToggleLabelText.
        Utils.Assert(toggles.Count == toggleFlags.Count, string.Empty);
        lblBonusTitle.text = DI18n.T("dialog.general_collection_status.title");

        lstBonus.getItemCountHandler = GetBonusItemCount;
        lstBonus.getItemHandler = GetBonusItem;
        lstBonus.updateItemDataHandler = UpdateBonusItem;
        lstBonus.getItemHeightHandler = GetBonusItemHeight;
        lstBonus.returnItemHandler = ReturnBonusItem;

        griGeneral.getItemCountHandler = GetGeneralItemCount;
        griGeneral.getItemHandler = GetGeneralItem;
        griGeneral.updateItemDataHandler = UpdateGeneralItem;
        griGeneral.returnItemHandler = ReturnGeneralItem;

        // The first toggle is always shown at x 45 whatever its flag says; each shown toggle after
        // it takes the next slot 210 units further right.
        float nextPosX = 45f;
        GUIAnchor anchor = toggles[0].GetComponent<GUIAnchor>();
        anchor.Position = new Vector2(nextPosX, anchor.position.y);
        nextPosX += 210f;

        // Walks the remaining toggles from the last index down to 1, so shown toggles are placed
        // in reverse index order. With six flags T,T,F,T,T,T: toggle 5 goes to 255, 4 to 465, 3 to
        // 675, 2 is hidden, 1 goes to 885.
        for (int i = 1; i < toggleFlags.Count; ++i)
        {
            int index = toggleFlags.Count - i;
            GUIAnchor t = toggles[index].GetComponent<GUIAnchor>();

            if (!toggleFlags[index])
            {
                t.gameObject.SetActive(false);
            }
            else
            {
                t.Position = new Vector2(nextPosX, t.position.y);
                nextPosX += 210f;
            }
        }

        for (int i = 0; i < ToggleLabelText.Length; ++i)
        {
            this.togglesLabelCheck[i].text = DI18n.T(ToggleLabelText[i]);
            this.togglesLabelUnCheck[i].text = DI18n.T(ToggleLabelText[i]);
        }
    }

    public void SetData(int progress, int total, List<IllustrationBonusInfo> bonusList, List<IllustrationGeneralInfo> generalList)
    {
        lblBonusTip.color = Color.white;

        // Unfinished progress uses two color tags, one for the count and one for the slash and
        // total, as in 3 and /10; once progress reaches total the whole 10/10 sits in a single
        // tag.
        if (progress < total)
        {
            string firstStr = "[c4b596]" + progress.ToString() + "[-]";
            string secondStr = "[f0c067]" + "/" + total.ToString() + "[-]";
            lblBonusTip.text = firstStr + secondStr;
        }
        else
        {
            lblBonusTip.text = "[fa7800]" + progress.ToString() + "/" + total.ToString() + "[-]";
        }

        _bonusList = bonusList;
        _generalList = generalList;

        // Both views are cleared, reloaded and reset only after the new lists are stored, because
        // the count and update handlers read _bonusList and _generalList.
        lstBonus.Clear();
        lstBonus.ReloadData();
        lstBonus.ResetPosition();

        griGeneral.Clear();
        // Columns needed for two rows, rounded up: 7 items give 4 columns, 1 item gives 1, and an
        // empty list still gets 1.
        griGeneral.colLimit = Math.Max(1, (generalList.Count + 1) / 2);
        griGeneral.ReloadData();
        griGeneral.ResetPosition();
    }

    public void OnToggleSwaped()
    {
        if (hdlToggleSwapped != null)
        {
            hdlToggleSwapped();
        }
    }

    private int GetBonusItemCount()
    {
        return _bonusList != null ? _bonusList.Count : 0;
    }

    private GameObject GetBonusItem(int index)
    {
        // Every request makes a new copy of the template, and ReturnBonusItem resets and destroys
        // it again, so rows are not pooled.
        return UnityEngine.Object.Instantiate(bonusItemTemplate.gameObject) as GameObject;
    }

    private void UpdateBonusItem(GameObject item, int index)
    {
        Utils.AssertNotNull(_bonusList);

        IllustrationBonusInfo info = _bonusList[index];
        IllustrationBonusItem bonusItem = item.GetComponent<IllustrationBonusItem>();
        bonusItem.SetData(info);
    }

    private void ReturnBonusItem(GameObject item, int index)
    {
        item.GetComponent<IllustrationBonusItem>().Reset();
        UnityEngine.Object.DestroyImmediate(item);
    }

    private float GetBonusItemHeight(int index)
    {
        return bonusItemFixedHeight;
    }

    private int GetGeneralItemCount()
    {
        return _generalList != null ? _generalList.Count :  0;
    }

    private GameObject GetGeneralItem(int row, int col)
    {
        return UnityEngine.Object.Instantiate(generalItemTemplate.gameObject) as GameObject;
    }

    private void UpdateGeneralItem(GameObject item, int row, int col)
    {
        Utils.AssertNotNull(_generalList);

        IllustrationGeneralInfo info = _generalList[GeneralIndexFromCoord(row, col)];
        IllustrationGeneralItem itemScript = item.GetComponent<IllustrationGeneralItem>();
        itemScript.SetData(info);
    }

    private void ReturnGeneralItem(GameObject item, int row, int col)
    {
        item.GetComponent<IllustrationGeneralItem>().Reset();
        UnityEngine.Object.DestroyImmediate(item);
    }

    /// <summary>
    /// Cells are filled column by column, two per column: (row 0, col 0) is 0, (row 1, col 0) is 1,
    /// (row 0, col 1) is 2, and with 8 items (row 1, col 3) is 7.
    /// </summary>
    private int GeneralIndexFromCoord(int row, int col)
    {
        return col * 2 + row;
    }

    #region EventMenu
    /// <summary>
    /// No menu entries and no footer; the footer handler passed in is ignored.
    /// </summary>
    public List<EventMenuClick.EventMenuItemInfo> GetMenuInfos()
    {
        return new List<EventMenuClick.EventMenuItemInfo>();
    }

    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> setFooterHdl)
    {
    }

    public void AfterAttach() { }

    public bool HasFooter()
    {
        return false;
    }
    #endregion
}
