/*
 * Renders one collection bonus row: lock, unlock and new markers, a title with a progress count,
 * and a localized description. The description holds the bonus value as a percentage, and all
 * parts are styled with NGUI color tags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IllustrationBonusItem : MonoBehaviour
{
    public UILabel lblBonusName;
    public UILabel lblBonusProgress;
    public UILabel lblBonusDesc;
    public GameObject goNewFlag;
    public GameObject goLock;
    public GameObject goUnlock;

    // c4b596
    static Color disabledColor = new Color(196f / 255f, 181f / 255f, 150f / 255f);

    // 15d740
    static Color enabledColor = new Color(21f / 255f, 215f / 255f, 64f / 255f);
    public void SetData(IllustrationView.IllustrationBonusInfo bi)
    {
        goNewFlag.SetActive(bi.isNew);
        goLock.SetActive(!bi.isUnlocked);
        goUnlock.SetActive(bi.isUnlocked);
        lblBonusProgress.text = string.Empty;
        string title = DI18n.T("general_collection." + bi.gds.general_collection_effect_name + ".name");
        Dictionary<string, object> param = new Dictionary<string, object>();
        GDSKit.buff_table buff = GDSKit.buff_table.GetInstance(bi.gds.buff_table_id);
        lblBonusProgress.color = Color.white;
        string subtitle = string.Empty;
        // Progress coloring follows progress against demand, while the title and description
        // coloring below follow isUnlocked. For example, progress 3 of demand 5 puts the count and
        // the "/5" in separate tags, and 5 of 5 puts "5/5" in one tag.
        if (bi.progress < bi.demand) // locked
        {
            
            string prog = "[c4b596]" + bi.progress.ToString() + "[-]";
            string demand = "[f0c067]" + "/" + bi.demand.ToString()+"[-]";
            subtitle = prog + demand;
        }
        else // unlocked
        {
            subtitle = "[fa7800]" + bi.progress.ToString() + "/" + bi.demand.ToString() + "[-]";
        }
        // Both branches fill the same placeholder; they differ only in the description and title
        // colors.
        if (bi.isUnlocked)
        {
            // buff_value is a fraction shown to one decimal place; e.g. 0.125 becomes 12.5 and
            // renders as 12.5%.
            param.Add("general_collection_effect_value", "[fabb30]" + Math.Round(buff.buff_value * 100, 1) + "%" + "[-]");
            lblBonusDesc.color = Color.white;
            lblBonusDesc.text = "[15d740]" + DI18n.T("general_collection." + bi.gds.general_collection_effect_name + ".desc", param) + "[-]";
            title = Utils.Color2NGUIPrefix(enabledColor) + title+"[-]";
        }
        else
        {
            param.Add("general_collection_effect_value", "[fabb30]" + Math.Round(buff.buff_value * 100, 1) + "%" + "[-]"); 
            lblBonusDesc.color = Color.white;
            lblBonusDesc.text = "[f0c067]" + DI18n.T("general_collection." + bi.gds.general_collection_effect_name + ".desc", param) + "[-]";
            title = Utils.Color2NGUIPrefix(disabledColor) + title+"[-]";
        }
        lblBonusName.color = Color.white;
        // Title and progress are joined by two spaces into a single label.
        lblBonusName.text = title + "  " + subtitle;
    }

    public void Reset()
    {
    }
}
