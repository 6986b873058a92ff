/*
 * Feeds TournamentView. On open it sorts the visible tournaments into a player list and an
 * alliance list, wires the view's category and selection callbacks, calls View.Init, and shows the
 * first available list. Each selection goes through SetView_DataAndSelection, which shows a
 * preview for a tournament that has not started, or otherwise blanks the view and fills it when
 * the summary reply arrives. Switching to the alliance category requires the player to be in an
 * alliance. The summary callbacks compare against currentCategory and currentSelection to drop
 * replies meant for an earlier choice.
 */
using System.Collections.Generic;
using System;

public class TournamentViewMediator : Mediator<TournamentView>
{
    /// <summary>
    /// Looked up when switching category. When no tournament has this id, FindIndex gives -1 and
    /// the selection falls back to index 0.
    /// </summary>
    private string savedPlayerTournamentId = null;
    private string savedAllianceTournamentId = null;
    private proto_structs.TournamentCategory currentCategory;

    private List<proto_structs.TournamentInfo> playerTournaments = new List<proto_structs.TournamentInfo>();
    private List<proto_structs.TournamentInfo> allianceTournaments = new List<proto_structs.TournamentInfo>();
    /// <summary>
    /// -1 while no tournament is selected.
    /// </summary>
    private int currentSelection = -1;

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        InitData();
        // The callbacks are set before View.Init and before the first SetView_ call, so they are
        // in place when the lists first load.
        View.hdlSelection = ChangeSelection;
        View.hdlPlayerCategoryChosen = () =>
            {
                SwitchCategory(proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER);
            };
        View.hdlAllianceCategoryChosen = () =>
            {
                SwitchCategory(proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE);
            };
        View.Init();

        // Player tournaments come first. Alliance tournaments are shown first only when there are
        // no player ones and the player is in an alliance; otherwise the player no-data view is
        // shown.
        if (playerTournaments.Count > 0)
        {
            SetView_DataAndSelection(proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER, 0);
        }
        else if (allianceTournaments.Count > 0 && App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            SetView_DataAndSelection(proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE, 0);
        }
        else
        {
            SetView_NoData(proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER);
        }

        // 金牌赛场已经更新
        AddListener(EventId.TournamentListUpdated, p =>
            {
                // The sorted lists are built only once, in InitData, so an update to the
                // tournament list closes the event menu instead of repainting.
                App.GUIMgr.MainChrome.CloseEventMenu();
            });
    }


    private void InitData()
    {
        var tournaments = App.ProxyMgr.TournamentProxy.Tournaments;
        foreach (var kvp in tournaments)
        {
            var stage = kvp.Value.GetStage();
            // Tournaments in the NOT_VISIBLE stage are left out, and every category other than
            // player goes to the alliance list.
            if (stage == TournamentStage.NOT_VISIBLE)
            {
                continue;
            }

            if (kvp.Value.category == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER)
            {
                playerTournaments.Add(kvp.Value);
            }
            else
            {
                allianceTournaments.Add(kvp.Value);
            }
        }

        // Sorted once here; the indexes handed to the view refer to these sorted lists.
        playerTournaments.Sort(TournamentInfoComparer);
        allianceTournaments.Sort(TournamentInfoComparer);
    }


    private void SetView_DataAndSelection(proto_structs.TournamentCategory c, int selection)
    {
        currentCategory = c;

        List<proto_structs.TournamentInfo> infos = null;
        if (c == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER)
        {
            infos = playerTournaments;
        }
        else if (c == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE)
        {
            infos = allianceTournaments;
        }
        else
        {
            throw new NotSupportedException();
        }

        // A running or closed tournament first blanks the view and then fills it when the summary
        // arrives. A reply that comes late, after the user has moved to another tournament, is
        // dropped.
        switch (infos[selection].GetStage())
        {
            case TournamentStage.NOT_START:
                View.SetData_Preview(c, infos, selection);
                break;
            case TournamentStage.RUNNING:
            case TournamentStage.CLOSED:
                {
                    View.SetData_Blank(c);
                    App.ProxyMgr.TournamentProxy.RequestTournamentSummary(infos[selection].id, infos[selection].category, resp =>
                        {
                            if (c != currentCategory || selection != currentSelection) return;
                            View.SetData_RunningOrClosed(c, infos, selection, resp as proto_structs.RpTournamentSummary, false);
                        });
                    break;
                }
            default:
                throw new NotSupportedException();
        }

        // currentSelection is updated after the request is sent, and the callback compares against
        // it when the reply comes back.
        currentSelection = selection;
    }


    private void SetView_NoData(proto_structs.TournamentCategory c)
    {
        currentCategory = c;
        currentSelection = -1;

        View.SetData_NoDataMode(c);
    }


    private void SwitchCategory(proto_structs.TournamentCategory c)
    {
        if (c == currentCategory)
        {
            return;
        }

        if (c == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER)
        {
            if (playerTournaments.Count > 0)
            {
                // Math.Max turns FindIndex's -1 for a missing id into 0, which is the first
                // tournament.
                int savedPlayerTournamentIdx = Math.Max(0, playerTournaments.FindIndex(obj => { return obj.id == savedPlayerTournamentId; }));
                SetView_DataAndSelection(c, savedPlayerTournamentIdx);
            }
            else
            {
                SetView_NoData(c);
            }
        }
        else if (c == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE)
        {
            // Without an alliance the player is guided to join one, and the category stays as it
            // was.
            if (false == App.ProxyMgr.AllianceProxy.HasAlliance())
            {
                // 弹出提示框，木有联盟啊，木有联盟啊！
                App.ProxyMgr.PlayerProxy.GuideToJoinAlliance();
            }
            else
            {
                currentCategory = c;

                if (allianceTournaments.Count > 0)
                {
                    int savedAllianceTournamentIdx = Math.Max(0, allianceTournaments.FindIndex(obj => { return obj.id == savedAllianceTournamentId; }));
                    SetView_DataAndSelection(c, savedAllianceTournamentIdx);
                }
                else
                {
                    SetView_NoData(c);
                }
            }
        }
        else
        {
            throw new System.NotSupportedException();
        }
    }


    private void ChangeSelection(int selection)
    {
        // Clicking the row that is already selected does nothing; a new index stays within the
        // current category.
        if (currentSelection == selection)
        {
            return;
        }

        SetView_DataAndSelection(currentCategory, selection);
    }


    /// <summary>
    /// Orders first by the stage's numeric enum value, then within a stage: running by closeAt
    /// ascending, not started by openAt ascending, and closed by closeAt descending. Equal times
    /// fall back to comparing ids, and any other stage throws.
    /// </summary>
    private int TournamentInfoComparer(proto_structs.TournamentInfo lhr, proto_structs.TournamentInfo rhr)
    {
        var lhrStage = lhr.GetStage();
        var rhrStage = rhr.GetStage();
        if (lhrStage != rhrStage)
        {
            return (int)lhrStage - (int)rhrStage;
        }
        else
        {
            switch (lhrStage)
            {
                case TournamentStage.RUNNING:
                    {
                        if (lhr.closeAt == rhr.closeAt)
                        {
                            return lhr.id.CompareTo(rhr.id);
                        }
                        else
                        {
                            // Running tournaments that close soonest come first.
                            return lhr.closeAt < rhr.closeAt ? -1 : 1;
                        }
                    }
                case TournamentStage.NOT_START:
                    {
                        if (lhr.openAt == rhr.openAt)
                        {
                            return lhr.id.CompareTo(rhr.id);
                        }
                        else
                        {
                            return lhr.openAt < rhr.openAt ? -1 : 1;
                        }
                    }
                case TournamentStage.CLOSED:
                    {
                        if (lhr.closeAt == rhr.closeAt)
                        {
                            return lhr.id.CompareTo(rhr.id);
                        }
                        else
                        {
                            // closeAt descending
                            return lhr.closeAt > rhr.closeAt ? -1 : 1;
                        }
                    }
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
