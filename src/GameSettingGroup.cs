/*
 * Builds one titled group of setting rows. SetData creates a row per info, stacks the rows
 * downward and sizes the group to fit them. A frame later, AdjustCo widens each row's name and
 * description anchors to match the widest row. RefreshGroupData later re-feeds the existing rows
 * in place.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameSettingGroup : MonoBehaviour {
    public UILabel lblGroupName;
    public GameObject gameSettingItemTemplate;
    public float yStartOffset = -70f;

    private List<GameSettingItem> _items = new List<GameSettingItem>();

    public void SetData(string groupName, List<GameSettingMgr.GameSettingInfo> infos) {
        lblGroupName.text = DI18n.T("dialog.setting." + groupName);

        float curYOffset = yStartOffset;
        foreach (var info in infos) {
            GameObject golittle = GameObject.Instantiate(gameSettingItemTemplate) as GameObject;
            golittle.SetActive(true);

            GUIAnchor acLittle = golittle.GetComponent<GUIAnchor>();
            acLittle.Position = new Vector2(0f, curYOffset);
            // Rows stack downward. Starting at -70 with heights 50 and 60, the rows sit at -70 and
            // -120 and the offset ends at -180.
            curYOffset -= acLittle.Height;

            _items.Add(golittle.GetComponent<GameSettingItem>());

            golittle.GetComponent<GameSettingItem>().SetData(info);
            Utils.AddChildAndReset(gameObject, golittle, true, true);
        }
        // The group height is the total extent reached, 180 in that example.
        GetComponent<GUIAnchor>().Height = -curYOffset;

        App.TaskMgr.Exec(AdjustCo());
    }

    public void RefreshGroupData(List<GameSettingMgr.GameSettingInfo> infos) {
        // The infos must match the built rows one-to-one and in order; any other count leaves the
        // rows untouched.
        if (infos == null || infos.Count != _items.Count) {
            return;
        }

        for (int index = 0; index < infos.Count; ++index) {
            var item = _items[index];
            if (item != null) {
                item.SetData(infos[index], false);
            }
        }
    }

    /// <summary>
    /// Waits one frame so the rows' Start has run, then compares every pair so that all rows end up
    /// with the widest name and description widths.
    /// </summary>
    IEnumerator AdjustCo() {
        yield return null;
        for (int i = 0; i < _items.Count; ++i) {
            for (int j = 0; j < _items.Count; ++j) {
                if (i == j)
                	continue;

				_items[i].AdjustSelfToBenchmarck(_items[j]);
            }
        }
    }
}
