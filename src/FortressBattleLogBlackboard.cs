/*
 * Renders the fortress battle log as a vertical stack of pooled label items inside a content
 * region. SetData returns early when the first log's id matches the last one it applied. Otherwise
 * it recycles every current item and turns each log into a colored localized string with a margin
 * through GetLogUIString. It then spawns a pooled item per entry and stacks the items downward
 * until the region's height is filled. visibleItems holds the spawned items so RecycleItems can
 * hand them back to the pool on the next refresh and on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class FortressBattleLogBlackboard : MonoBehaviour
{
    public FortressBattleDialog viewRef;
    public GUIAnchor anchorContentRegion;
    public FortressBattleLogItem pfbLogItem;

    /// <summary>
    /// Padding in pixels for each log category, chosen by GetLogUIString; FortressBattleLogItem
    /// applies it both above and below the label, so an entry grows by twice this value.
    /// </summary>
    public int marginSideChange = 5;
    public int marginMyBattle = 5;
    public int marginStreak = 5;
    public int marginBreakStreak = 5;
    public int marginNotMyBattle = 5;

    /// <summary>
    /// Id of logs[0] from the last call that had any logs; a later call whose first id equals it
    /// returns before touching the items.
    /// </summary>
    string savedLogId = string.Empty;

    /// <summary>
    /// Items currently spawned and parented under the content region; they stay owned by this
    /// component until RecycleItems returns them to the pool.
    /// </summary>
    List<FortressBattleLogItem> visibleItems = new List<FortressBattleLogItem>();

    public void SetData(List<FFortressLog> logs)
    {
        // Only the first entry is compared, so a list is treated as unchanged whenever its first
        // id matches. A null or empty list falls through and clears the display.
        if (null != logs && logs.Count > 0 && logs[0].id == savedLogId)
        {
            return;
        }

        // Recycling has to come before the Clear, since the list is the only record of which
        // pooled objects are still active under the region.
        RecycleItems();
        visibleItems.Clear();

        // Running y offset in pixels. Each item is placed at -timelineHeight, so with heights 40
        // and 30 the items sit at 0 and -40, and the next one goes at -70.
        int timelineHeight = 0;
        if (null != logs)
        {
            foreach (var log in logs)
            {
                bool ignore = true;
                int margin = 0;
                // ignore comes back true only when no category in GetLogUIString matches; such
                // logs take no space.
                string text = GetLogUIString(log, out margin, out ignore);
                if (ignore)
                {
                    continue;
                }

                // Spawned from the pool keyed by the prefab and then reactivated, because
                // RecycleItems deactivates items before recycling them.
                FortressBattleLogItem item = App.GameObjectPool.SpawnGo(pfbLogItem.gameObject).GetComponent<FortressBattleLogItem>();
                Utils.SetActive(item.gameObject, true);

                // The region width is floored to an int for the label. SetData must run before
                // Height is read below, because it computes that height.
                item.SetData(text, margin, Mathf.FloorToInt(anchorContentRegion.width));
                Utils.AddChildAndReset(anchorContentRegion.gameObject, item.gameObject);
                // The offset is applied after parenting, so it is local to the content region.
                item.transform.SetLocalY(-timelineHeight);

                timelineHeight += item.Height;
                visibleItems.Add(item);
                // The check comes after adding, so the item that crosses the height is kept and
                // may overflow. With a region height of 100 and items of 40 each, the third goes
                // at -80, the total reaches 120, and the loop stops.
                if (timelineHeight >= anchorContentRegion.Height)
                    break;
            }
        }

        // Null or empty input leaves savedLogId as it was.
        if (null != logs && logs.Count > 0)
        {
            savedLogId = logs[0].id;
        }
    }

    /// <summary>
    /// Deactivates each item and returns it to the pool under the prefab's name. It leaves
    /// visibleItems untouched, so the caller must clear the list afterwards, as SetData does.
    /// </summary>
    void RecycleItems()
    {
        foreach (var item in visibleItems)
        {
            Utils.SetActive(item.gameObject, false);
            App.GameObjectPool.RecycleGo(pfbLogItem.gameObject.name, item.gameObject);
        }
    }

    private string GetLogNGUIText_CHANGE_SIDE(FFortressLog log)
    {
        return Utils.DI18N_NGUIStringWithColors(
                "border_fortress.spectator.log.change_side",
                viewRef.colorLogTextBase);
    }

    /// <summary>
    /// Picks one category in fixed priority order: side change, a streak broken by the attacker, a
    /// streak broken by the defender, an attacker or defender win streak, the local player's own
    /// battle, then any other battle. The first match sets margin and returns the text. A winner
    /// value of 0 means the attacker won, and any other value counts as a defender win.
    /// </summary>
    private string GetLogUIString(FFortressLog log, out int margin, out bool ignore)
    {
        margin = 0;
        ignore = false;
        if (log.type == FFortressLogType.CHANGE_SIDE)
        {
            margin = marginSideChange;
            // The new holder's camp is colored left or right by comparing it with the view's
            // LeftCamp.
            Color color = log.defenderCamp == viewRef.LeftCamp ? viewRef.colorLeft : viewRef.colorRight;
            // The camp name is looked up under "common.camp" followed by the enum's numeric value.
            var camp = DI18n.T("common.camp" + ((int)log.defenderCamp).ToString());
            return Utils.DI18N_NGUIStringWithColors(
                    "border_fortress.spectator.log.change_side",
                    viewRef.colorCommonText,
                    new Tupple<string, string, Color>(
                        "win_camp",
                        camp,
                        color));
        }

        var playerName = App.ProxyMgr.PlayerProxy.player.name;
        proto_structs.CampType campType = App.ProxyMgr.PlayerProxy.player.campType;
        BorderFortressProxy bfProxy = App.ProxyMgr.BorderFortressProxy;

        bool isAttackerWin = log.winner == 0;
        // An attacker win ends the defender's run. Count shows the broken run, so with
        // StreakEliminateCount 3, defenderWinTimes 3 and winner 0, this line reads with count 3.
        if (isAttackerWin && log.defenderWinTimes >= bfProxy.StreakEliminateCount)
        {
            margin = marginBreakStreak;
            // The winner gets its own camp's side color and the loser gets the opposite one.
            Color winColor = log.attackerCamp == viewRef.LeftCamp ? viewRef.colorLeft : viewRef.colorRight;
            Color lossColor = log.attackerCamp == viewRef.LeftCamp ? viewRef.colorRight : viewRef.colorLeft;
            return Utils.DI18N_NGUIStringWithColors(
                    "border_fortress.spectator.log.player_break_streak",
                    viewRef.colorCommonText,
                    new Tupple<string, string, Color>(
                        "player_name",
                        log.attacker,
                        winColor),
                    new Tupple<string, string, Color>(
                        "opponent_name",
                        log.defender,
                        lossColor),
                    new Tupple<string, string, Color>(
                        "count",
                        log.defenderWinTimes.ToString(),
                        viewRef.colorGolden)); ;
        }

        // Mirror of the case above: a defender win ends the attacker's run of attackerWinTimes.
        if (!isAttackerWin && log.attackerWinTimes >= bfProxy.StreakEliminateCount)
        {
            margin = marginBreakStreak;
            Color winColor = log.defenderCamp == viewRef.LeftCamp ? viewRef.colorLeft : viewRef.colorRight;
            Color lossColor = log.defenderCamp == viewRef.LeftCamp ? viewRef.colorRight : viewRef.colorLeft;
            return Utils.DI18N_NGUIStringWithColors(
                    "border_fortress.spectator.log.player_break_streak",
                    viewRef.colorCommonText,
                    new Tupple<string, string, Color>(
                        "player_name",
                        log.defender,
                        winColor),
                    new Tupple<string, string, Color>(
                        "opponent_name",
                        log.attacker,
                        lossColor),
                    new Tupple<string, string, Color>(
                        "count",
                        log.attackerWinTimes.ToString(),
                        viewRef.colorGolden)); ;
        }

        // The count includes the current win. With attackerWinTimes 2 and StreakCount 3, the sum 2
        // + 1 reaches 3 and "3" is shown. Because the break checks run first, a fight that both
        // breaks one streak and extends another shows only the break.
        if (isAttackerWin && log.attackerWinTimes + 1 >= bfProxy.StreakCount)
        {
            margin = marginStreak;
            Color winColor = log.attackerCamp == viewRef.LeftCamp ? viewRef.colorLeft : viewRef.colorRight;
            return Utils.DI18N_NGUIStringWithColors(
                    "border_fortress.spectator.log.player_win_streak",
                    viewRef.colorCommonText,
                    new Tupple<string, string, Color>(
                        "player_name",
                        log.attacker,
                        winColor),
                    new Tupple<string, string, Color>(
                        "count",
                        (log.attackerWinTimes + 1).ToString(),
                        viewRef.colorGolden)); ;
        }

        // Mirror for the defender, also counting the current win.
        if (!isAttackerWin && log.defenderWinTimes + 1 >= bfProxy.StreakCount)
        {
            margin = marginStreak;
            Color winColor = log.defenderCamp == viewRef.LeftCamp ? viewRef.colorLeft : viewRef.colorRight;
            return Utils.DI18N_NGUIStringWithColors(
                    "border_fortress.spectator.log.player_win_streak",
                    viewRef.colorCommonText,
                    new Tupple<string, string, Color>(
                        "player_name",
                        log.defender,
                        winColor),
                    new Tupple<string, string, Color>(
                        "count",
                        (log.defenderWinTimes + 1).ToString(),
                        viewRef.colorGolden)); ;
        }

        // Matches the local player by name. In own battles the opponent is always shown in
        // colorRight, whichever camp it belongs to.
        if (playerName == log.attacker)
        {
            margin = marginMyBattle;
            if (isAttackerWin)
            {
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.my_player_win",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            log.defender,
                            viewRef.colorRight));
            }
            else
            {
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.my_player_lose",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            log.defender,
                            viewRef.colorRight));
            }
        }
        else if (playerName == log.defender)
        {
            // The local player defended, so win and lose are the reverse of the attacker case
            // above.
            margin = marginMyBattle;
            if (isAttackerWin)
            {
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.my_player_lose",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            log.attacker,
                            viewRef.colorRight));
            }
            else
            {
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.my_player_win",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            log.attacker,
                            viewRef.colorRight));
            }
        }
        else if (IsImportantLog(log))
        {
            // IsImportantLog returns true for every log, so every battle not involving the local
            // player reaches this branch.
            margin = marginNotMyBattle;
            // A loss by someone in the local player's camp is reported as player_lose, with that
            // player in colorLeft and the winner in colorRight.
            if (isAttackerWin && log.defenderCamp == campType)
            {
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.player_lose",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "player_name",
                            log.defender,
                            viewRef.colorLeft),
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            log.attacker,
                            viewRef.colorRight));
            }
            else if (!isAttackerWin && log.attackerCamp == campType)
            {
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.player_lose",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "player_name",
                            log.attacker,
                            viewRef.colorLeft),
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            log.defender,
                            viewRef.colorRight));
            }
            else
            {
                // For any other result the winner is colored by the side of its own camp: left if
                // the winning camp is LeftCamp, otherwise right.
                Color winColor;
                Color lossColor;
                if (isAttackerWin && log.attackerCamp == viewRef.LeftCamp
                    || !isAttackerWin && log.defenderCamp == viewRef.LeftCamp)
                {
                    winColor = viewRef.colorLeft;
                    lossColor = viewRef.colorRight;
                }
                else
                {
                    winColor = viewRef.colorRight;
                    lossColor = viewRef.colorLeft;
                }
                return Utils.DI18N_NGUIStringWithColors(
                        "border_fortress.spectator.log.player_win",
                        viewRef.colorCommonText,
                        new Tupple<string, string, Color>(
                            "player_name",
                            isAttackerWin ? log.attacker : log.defender,
                            winColor),
                        new Tupple<string, string, Color>(
                            "opponent_name",
                            isAttackerWin ? log.defender : log.attacker,
                            lossColor));
            }
        }
        ignore = true;
        return string.Empty;
    }

    private bool IsImportantLog(FFortressLog log)
    {
        return true;
    }

    /// <summary>
    /// Returns the spawned items to the pool when this component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        RecycleItems();
    }
}
