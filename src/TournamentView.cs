/*
 * Drives the tournament panel: a scrolling list of tournament slogans, a description, a score
 * progress bar with reward markers, and two reward boards, one for tier rank and one for total
 * rank. A controller sets the callbacks, calls Init once, then calls one SetData_ method for each
 * state. Each SetData_ method copies the given tournaments into its own list, records the
 * selection and summary, and repaints. The slogan and board lists pull their rows through handlers
 * bound in Init, so reloading them rereads whatever the last SetData_ call stored. Button handlers
 * read the stored selection and summary to request rank data and to refresh the summary in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentView : GUIView, IEventMenuView
{
    private const string I18N_NO_DATA = "dialog.tournament.list_empty";
    private const string I18N_SCORE = "dialog.tournament.score";
    private const string I18N_PLAYER = "button.individual_tournament";
    private const string I18N_ALLIANCE = "button.alliance_tournament";
    private const string I18N_TIER_RANK_PLAYER = "dialog.tournament.league_ranking";
    private const string I18N_TOTAL_RANK_PLAYER = "dialog.tournament.realm_ranking";
    private const string I18N_TIER_RANK_ALLIANCE = "dialog.tournament.alliance_league_ranking";
    private const string I18N_TOTAL_RANK_ALLIANCE = "dialog.tournament.alliance_realm_ranking";
    /// <summary>
    /// Every slogan row reports this height to the slogan list, whatever its index.
    /// </summary>
    private const float SLOGAN_HEIGHT = 231f;

    /// <summary>
    /// The category buttons only forward to these callbacks; the view does not switch category on
    /// its own but waits for a SetData_ call.
    /// </summary>
    public Action hdlPlayerCategoryChosen;
    public Action hdlAllianceCategoryChosen;
    /// <summary>
    /// Handed to each slogan row on every data update, so a row click reports its index to whoever
    /// set this callback.
    /// </summary>
    public Action<int> hdlSelection;

    public UIButton btnPlayerCategory;
    public UIButton btnAllianceCategory;
    public Transform trPlayerChosen;
    public Transform trAllianceChosen;

    public UILabel lblPlayer;
    public UILabel lblPlayer2;
    public UILabel lblAlliance;
    public UILabel lblAlliance2;

    public Transform trHasDataRoot;
    public Transform trNoDataRoot;
    public UILabel lblNoData;

    public ListView lsvSlogans;
    public TournamentSlogan pfbSloganTemplate;

    public TournamentRewardBoard pfbBoardTemplate;

    public TournamentScoreRewardItem pfbRewardItemTemplate;

    public UIButton btnMemberRank;
    public UILabel lblDesc;

    public UILabel lblScoreText;
    public UILabel lblScoreNumber;
    public UIProgressBar pbScore;

    public ListView lsvBoards;

    public GUIAnchor anchorScoreRewardRoot;

    /// <summary>
    /// Both boards are created once in Init and reused as the two fixed rows of lsvBoards; the list
    /// only hides them, never destroys them.
    /// </summary>
    private TournamentRewardBoard tierRankBoard;
    private TournamentRewardBoard totalRankBoard;

    /// <summary>
    /// The view's own copy of the shown tournaments: SetData_ methods clear it and copy the
    /// caller's list in, and the slogan list reads its count and row data from it.
    /// </summary>
    private List<proto_structs.TournamentInfo> infos = new List<proto_structs.TournamentInfo>();
    /// <summary>
    /// Shared empty list, passed to a board to show no rewards.
    /// </summary>
    private List<proto_structs.Reward> emptyReward = new List<proto_structs.Reward>();
    /// <summary>
    /// Tracks the created reward markers so that RefreshScoreRewards can destroy them before
    /// building new ones.
    /// </summary>
    private List<TournamentScoreRewardItem> rewardItems = new List<TournamentScoreRewardItem>();
    /// <summary>
    /// Starts as player, so a first SetData_ call for the player category does not call
    /// RefreshCategory.
    /// </summary>
    private proto_structs.TournamentCategory currentCategory = proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER;
    /// <summary>
    /// -1 means no tournament is selected; EnsureVOExist asserts against this.
    /// </summary>
    private int currentSelection = -1;
    /// <summary>
    /// Null in the preview, blank and no-data states; OnTierRewardList then falls back to tier 0.
    /// </summary>
    private proto_structs.RpTournamentSummary currentSummary = null;

    //=================================================
    // 实现 IEventMenuView 接口
    //=================================================
    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> setFooterHdl)
    {
    }


    public void AfterAttach()
    {
    }


    public bool HasFooter()
    {
        return false;
    }

    //=================================================
    // 实现 GUIView 接口
    //=================================================
    public void Init()
    {
        GetComponent<GUIAnchor>().SetDirty();

        lblNoData.text = DI18n.T(I18N_NO_DATA);

        lblPlayer.text = DI18n.T(I18N_PLAYER);
        lblAlliance.text = DI18n.T(I18N_ALLIANCE);
        lblPlayer2.text = DI18n.T(I18N_PLAYER);
        lblAlliance2.text = DI18n.T(I18N_ALLIANCE);

        // Both boards come from the same prefab. They start inactive and parented to this view
        // until lsvBoards activates them as rows.
        tierRankBoard = (TournamentRewardBoard)GameObject.Instantiate(pfbBoardTemplate);
        // The tier board's rank and reward buttons open the tier lists; the total board below gets
        // the total-rank handlers.
        tierRankBoard.hdlBtnRank = OnTierRankList;
        tierRankBoard.hdlBtnAllRewardList = OnTierRewardList;
        Utils.SetActive(tierRankBoard.gameObject, false);
        Utils.AddChildAndReset(gameObject, tierRankBoard.gameObject, true, true);

        totalRankBoard = (TournamentRewardBoard)GameObject.Instantiate(pfbBoardTemplate);
        totalRankBoard.hdlBtnRank = OnTotalRankList;
        totalRankBoard.hdlBtnAllRewardList = OnTotalRewardList;
        Utils.SetActive(totalRankBoard.gameObject, false);
        Utils.AddChildAndReset(gameObject, totalRankBoard.gameObject, true, true);

        lsvSlogans.Clear();
        lsvSlogans.getItemCountHandler = () =>
            {
                return infos.Count;
            };
        lsvSlogans.getItemHeightHandler = (int idx) =>
            {
                return SLOGAN_HEIGHT;
            };
        // Slogan rows are built fresh from the prefab here and destroyed in returnItemHandler,
        // unlike the reused boards.
        lsvSlogans.getItemHandler = (int idx) =>
            {
                var v = ((GameObject)GameObject.Instantiate(pfbSloganTemplate.gameObject)).GetComponent<TournamentSlogan>();
                v.Init();
                return v.gameObject;
            };
        lsvSlogans.returnItemHandler = (GameObject go, int idx) =>
            {
                var v = go.GetComponent<TournamentSlogan>();
                v.Clear();
                GameObject.DestroyImmediate(go);
            };
        lsvSlogans.updateItemDataHandler = (GameObject go, int idx) =>
            {
                var v = go.GetComponent<TournamentSlogan>();
                // A row is highlighted when its index equals currentSelection, so a ReloadData
                // after a selection change moves the highlight.
                v.SetData(infos[idx], idx == currentSelection, idx);
                v.hdlClick = hdlSelection;
            };
        lsvSlogans.ResetPosition();


        lsvBoards.getItemCountHandler = () =>
            {
                // There are always two rows: index 0 is the tier board and index 1 is the total
                // board.
                return 2;
            };
        lsvBoards.getItemHeightHandler = (int idx) =>
            {
                // Heights come from each board's current anchor size; the tier row adds 18 units
                // of extra height below it.
                return idx == 0 ? tierRankBoard.anchor.Size.y + 18f : totalRankBoard.anchor.Size.y;
            };
        lsvBoards.getItemHandler = (int idx) =>
            {
                GameObject go = idx == 0 ? tierRankBoard.gameObject : totalRankBoard.gameObject;
                Utils.SetActive(go, true);
                return go;
            };
        lsvBoards.returnItemHandler = (GameObject go, int index) =>
            {
                // Returned boards are only hidden, because getItemHandler hands out the same two
                // instances again.
                Utils.SetActive(go, false);
            };
        lsvBoards.updateItemDataHandler = (GameObject go, int index) =>
            {
            };
        lsvBoards.ResetPosition();
    }


    private void OnDestroy()
    {
        lsvSlogans.Clear();
    }


    //=================================================
    // API
    //=================================================
    public void SetData_Preview(proto_structs.TournamentCategory category,
        List<proto_structs.TournamentInfo> vos, int selection)
    {
        // Preview for a tournament that has not started. No summary exists, so the score shows 0,
        // ranks show '-', the rank-list and member-rank buttons are hidden, and the boards show no
        // rewards.
        Utils.SetActive(btnMemberRank.gameObject, false);
        Utils.SetActive(trHasDataRoot.gameObject, true);
        Utils.SetActive(trNoDataRoot.gameObject, false);

        infos.Clear();
        infos.AddRange(vos);
        currentSelection = selection;
        currentSummary = null;

        // The slogan list scrolls back to the start only when the category changes; within a
        // category, a reload keeps the scroll position and only moves the highlight.
        var categoryChanged = category != currentCategory;
        if (categoryChanged)
        {
            RefreshCategory(category);

            lsvSlogans.ResetPosition();
            lsvSlogans.ReloadData();
        }
        else
        {
            lsvSlogans.ReloadData();
        }

        // 本轮次详情
        proto_structs.TournamentInfo cur = vos[selection];
        // selection must be a valid index into vos; the description key is built from the
        // tournament's templateId.
        var isAlliance = category == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE;

        lblDesc.text = DI18n.T("tournament." + cur.templateId + ".desc");

        lblScoreText.text = DI18n.T(I18N_SCORE);
        lblScoreNumber.text = "0";
        // With no summary, the first tier's score rewards are shown against a score of 0.
        RefreshScoreRewards(0, cur.tierList[0].scoreRewards);

        if (isAlliance == false)
        {
            if (cur.tierList.Count > 1)
            {
                // Titles use color markup of the form [rrggbb]text[-]. With several tiers the
                // title ends in a counter such as '(1/4)', with the current tier and the '/4' part
                // in different colors; a preview always shows tier 1.
                var r1 = "(" + ("[c4b596]" + "1" + "[-]");
                var r2 = ("[f0c067]" + "/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_PLAYER) + r1 + r2;
            }
            else
            {
                // A single tier is shown as one uniformly colored '(1/1)'.
                var r1 = "(" + ("[fa7800]" + "1/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_PLAYER) + r1;
            }
        }
        else
        {
            if (cur.tierList.Count > 1)
            {
                var r1 = "(" + ("[c4b596]" + "1" + "[-]");
                var r2 = ("[f0c067]" + "/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_ALLIANCE) + r1 + r2;
            }
            else
            {
                var r1 = "(" + ("[fa7800]" + "1/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_ALLIANCE) + r1;
            }
        }
        // No rank exists before the start, so the rank shows '-' and the rank-list button and its
        // label are hidden.
        tierRankBoard.lblRank.text = "-";
        Utils.SetActive(tierRankBoard.btnRank.gameObject, false);
        Utils.SetActive(tierRankBoard.lblRankBtn.gameObject, false);
        tierRankBoard.SetRewards(emptyReward);

        if (isAlliance == false)
        {
            totalRankBoard.lblTitle.text = DI18n.T(I18N_TOTAL_RANK_PLAYER);
        }
        else
        {
            totalRankBoard.lblTitle.text = DI18n.T(I18N_TOTAL_RANK_ALLIANCE);
        }
        totalRankBoard.lblRank.text = "-";
        Utils.SetActive(totalRankBoard.btnRank.gameObject, false);
        Utils.SetActive(totalRankBoard.lblRankBtn.gameObject, false);
        totalRankBoard.SetRewards(emptyReward);

        // Rewinds the board list and reloads it, so both board rows are requested again with their
        // new content.
        lsvBoards.ResetPosition();
        lsvBoards.ReloadData();
    }


    /// <summary>
    /// Clears the selection and summary and hides both the data root and the no-data root, which
    /// leaves an empty panel. The slogan list is not reloaded here, so its rows stay as they are
    /// until the next SetData_ call.
    /// </summary>
    public void SetData_Blank(proto_structs.TournamentCategory category)
    {
        infos.Clear();
        currentSelection = -1;
        currentSummary = null;

        if (category != currentCategory)
        {
            RefreshCategory(category);
        }

        Utils.SetActive(trHasDataRoot.gameObject, false);
        Utils.SetActive(trNoDataRoot.gameObject, false);
    }


    /// <summary>
    /// Shows the no-data root with its empty-list text, clears the selection and summary, and
    /// reloads the slogan list, which now reports zero rows.
    /// </summary>
    public void SetData_NoDataMode(proto_structs.TournamentCategory category)
    {
        // Do NOT move this line around.
        Utils.SetActive(btnMemberRank.gameObject, false);

        Utils.SetActive(trHasDataRoot.gameObject, false);
        Utils.SetActive(trNoDataRoot.gameObject, true);

        infos.Clear();
        currentSelection = -1;
        currentSummary = null;

        if (category != currentCategory)
        {
            RefreshCategory(category);
        }

        lsvSlogans.ResetPosition();
        lsvSlogans.ReloadData();
    }


    /// <summary>
    /// Fills the panel from a server summary for a running or closed tournament. When isRefresh is
    /// true the board list keeps its scroll position; RefreshSummary passes true and the mediator's
    /// first load passes false.
    /// </summary>
    public void SetData_RunningOrClosed(proto_structs.TournamentCategory category,
        List<proto_structs.TournamentInfo> vos, int selection, proto_structs.RpTournamentSummary summary, bool isRefresh)
    {
        Utils.SetActive(trHasDataRoot.gameObject, true);
        Utils.SetActive(trNoDataRoot.gameObject, false);

        infos.Clear();
        infos.AddRange(vos);
        currentSelection = selection;
        // Stored so that OnTierRewardList can later find this summary's tier.
        currentSummary = summary;

        var categoryChanged = category != currentCategory;
        if (categoryChanged)
        {
            RefreshCategory(category);

            lsvSlogans.ResetPosition();
            lsvSlogans.ReloadData();
        }
        else
        {
            lsvSlogans.ReloadData();
        }

        // 本轮次详情
        proto_structs.TournamentInfo cur = vos[selection];
        var isAlliance = category == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE;
        // A score of 0 counts as unranked: ranks show '-' and the boards get no rank rewards,
        // though the rank-list buttons stay visible.
        var isRank = summary.score > 0;

        // Make sure following lines always in this ORDER !!!
        Utils.SetActive(btnMemberRank.gameObject, isAlliance);

        lblDesc.text = DI18n.T("tournament." + cur.templateId + ".desc");

        lblScoreText.text = DI18n.T(I18N_SCORE);
        lblScoreNumber.text = summary.score.ToString();
        // summary.tier picks the tier. It must be a valid index into cur.tierList, which supplies
        // both the score rewards and the tier rank rewards below.
        int idx = summary.tier;
        RefreshScoreRewards(summary.score, cur.tierList[idx].scoreRewards);

        if (isAlliance == false)
        {
            if (cur.tierList.Count > 1)
            {
                // idx is zero-based, so tier index 2 of 4 reads '(3/4)'.
                var r1 = "(" + ("[c4b596]" + (1 + idx).ToString() + "[-]");
                var r2 = ("[f0c067]" + "/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_PLAYER) + r1 + r2;
            }
            else
            {
                var r1 = "(" + ("[fa7800]" + "1/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_PLAYER) + r1;
            }
        }
        else
        {
            if (cur.tierList.Count > 1)
            {
                var r1 = "(" + ("[c4b596]" + (1 + idx).ToString() + "[-]");
                var r2 = ("[f0c067]" + "/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_ALLIANCE) + r1 + r2;
            }
            else
            {
                var r1 = "(" + ("[fa7800]" + (1 + idx).ToString() + "/" + cur.tierList.Count.ToString() + "[-]") + ")";
                tierRankBoard.lblTitle.text = DI18n.T(I18N_TIER_RANK_ALLIANCE) + r1;
            }
        }
        tierRankBoard.lblRank.text = (isRank ? summary.tierRank.ToString() : "-");
        Utils.SetActive(tierRankBoard.btnRank.gameObject, true);
        Utils.SetActive(tierRankBoard.lblRankBtn.gameObject, true);
        if (isRank == false)
        {
            tierRankBoard.SetRewards(emptyReward);
        }
        else
        {
            // A ranked player gets the reward bracket that contains their tier rank; if no bracket
            // matches, the board shows no rewards.
            var r = FindRankReward(summary.tierRank, cur.tierList[idx].rankRewards);
            tierRankBoard.SetRewards(r == null ? emptyReward : r.rewards);
        }

        if (isAlliance == false)
        {
            totalRankBoard.lblTitle.text = DI18n.T(I18N_TOTAL_RANK_PLAYER);
        }
        else
        {
            totalRankBoard.lblTitle.text = DI18n.T(I18N_TOTAL_RANK_ALLIANCE);
        }
        totalRankBoard.lblRank.text = (isRank ? summary.totalRank.ToString() : "-");
        Utils.SetActive(totalRankBoard.btnRank.gameObject, true);
        Utils.SetActive(totalRankBoard.lblRankBtn.gameObject, true);
        if (isRank == false)
        {
            totalRankBoard.SetRewards(emptyReward);
        }
        else
        {
            // The total rank is matched against the tournament-wide totalRankRewards, not against
            // a tier's list.
            var r = FindRankReward(summary.totalRank, cur.totalRankRewards);
            totalRankBoard.SetRewards(r == null ? emptyReward : r.rewards);
        }

        if (isRefresh == false)
        {
            lsvBoards.ResetPosition();
        }
        lsvBoards.ReloadData();
    }


    /// <summary>
    /// Returns the first entry in list order with startRank &lt;= rank and either a negative
    /// endRank, which is open-ended, or rank &lt;= endRank. It returns null if nothing matches or
    /// the list is empty. With brackets [1,3], [4,10] and [11,-1], rank 7 gives the second and rank
    /// 50 the third.
    /// </summary>
    private proto_structs.TournamentRankReword FindRankReward(int rank,
        List<proto_structs.TournamentRankReword> rankRewardList)
    {
        foreach (var rr in rankRewardList)
        {
            // 此条 rank 记录还未到即将搜索的 rank
            if (rr.startRank > rank)
            {
                continue;
            }

            // 此条 rank 记录包含 rank
            if (rr.endRank < 0 || rank <= rr.endRank)
            {
                return rr;
            }
        }
        return null;
    }


    /// <summary>
    /// Requests the summary for the selected tournament again and repaints with it while keeping
    /// scroll positions. It needs a selection, because EnsureVOExist asserts one.
    /// </summary>
    private void RefreshSummary()
    {
        var vo = EnsureVOExist();
        var requestedCategory = currentCategory;
        var requestedSelection = currentSelection;
        App.ProxyMgr.TournamentProxy.RequestTournamentSummary(vo.id, vo.category, (object obj) =>
            {
                // The reply is dropped if the category or selection has changed, or if the list no
                // longer holds the same tournament id at that index, so a late reply cannot paint
                // another tournament's data.
                if (currentCategory != requestedCategory || currentSelection != requestedSelection
                    || requestedSelection < 0 || infos.Count <= requestedSelection
                    || !object.Equals(infos[requestedSelection].id, vo.id))
                {
                    return;
                }
                var summary = obj as proto_structs.RpTournamentSummary;
                // A copy is passed because SetData_RunningOrClosed clears infos before adding the
                // given list; passing infos itself would leave the list empty.
                var infosCopy = new List<proto_structs.TournamentInfo>();
                infosCopy.AddRange(infos);
                SetData_RunningOrClosed(currentCategory, infosCopy, currentSelection, summary, true);
            });
    }


    /// <summary>
    /// Stores the category and toggles the chosen markers; any value other than player or alliance
    /// throws.
    /// </summary>
    private void RefreshCategory(proto_structs.TournamentCategory category)
    {
        currentCategory = category;

        switch (currentCategory)
        {
            case proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER:
                Utils.SetActive(trPlayerChosen.gameObject, true);
                Utils.SetActive(trAllianceChosen.gameObject, false);
                break;
            case proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE:
                Utils.SetActive(trPlayerChosen.gameObject, false);
                Utils.SetActive(trAllianceChosen.gameObject, true);
                break;
            default:
                throw new System.NotSupportedException();
        }
    }
    
    
    /// <summary>
    /// Rebuilds the score reward markers from scratch. Old markers are destroyed, then one marker
    /// per threshold is created in list order, flagged as reached when score &gt;= its threshold,
    /// and laid out. An empty list sets the bar to 0 and creates no markers, so
    /// LayoutScoreRewardItems never runs with zero items.
    /// </summary>
    private void RefreshScoreRewards(int score, List<proto_structs.TournamentScoreReword> rewardList)
    {
        foreach (var item in rewardItems)
        {
            GameObject.DestroyImmediate(item.gameObject);
        }
        rewardItems.Clear();

        var count = rewardList.Count;
        if (count <= 0)
        {
            pbScore.value = 0f;
        }
        else
        {
            pbScore.value = GetScoreProgress(score, rewardList);

            foreach (var r in rewardList)
            {
                var item = (TournamentScoreRewardItem)GameObject.Instantiate(pfbRewardItemTemplate);
                item.SetData(r, score >= r.score);
                rewardItems.Add(item);
                Utils.AddChildAndReset(anchorScoreRewardRoot.gameObject, item.gameObject, true, true);
            }

            LayoutScoreRewardItems();
        }
    }


    /// <summary>
    /// Splits the bar into equal sections, one per threshold. The first threshold above the score
    /// picks the section, and the score is interpolated from the previous threshold, or from 0 for
    /// the first. With thresholds 100, 300 and 600 and a score of 200, the result is 1/3 + 1/3 ×
    /// (200−100)/(300−100) = 0.5. A score at or above the last threshold gives 1.
    /// </summary>
    private float GetScoreProgress(int score, List<proto_structs.TournamentScoreReword> rewardList)
    {
        proto_structs.TournamentScoreReword s = rewardList[rewardList.Count - 1];
        if (score >= s.score)
        {
            return 1f;
        }

        float sectionLen = 1f / rewardList.Count;
        for (int j = 0; j < rewardList.Count; j++)
        {
            if (score < rewardList[j].score)
            {
                int sectionEnd = rewardList[j].score;
                int sectionBegin = j == 0 ? 0 : rewardList[j - 1].score;
                return (j * sectionLen) + (sectionLen * ((float)(score - sectionBegin) / (float)(sectionEnd - sectionBegin)));
            }
        }

        return 0f;
    }


    /// <summary>
    /// Places each marker at the right edge of an equal slot across the anchor width, at minus half
    /// the anchor height. With a width of 600 and 3 items, the slots are 200 wide and the markers
    /// land at x = 200, 400 and 600, so the last one sits at the bar's end.
    /// </summary>
    private void LayoutScoreRewardItems()
    {
        int _numSlot = rewardItems.Count;

        float slotWidth = anchorScoreRewardRoot.width / _numSlot;
        float x = slotWidth;
        float y = -anchorScoreRewardRoot.height / 2f;
        foreach (var unit in rewardItems)
        {
            unit.transform.localPosition = new Vector3(x, y, 0);
            x += slotWidth;
        }
    }


    //=================================================
    // Helpers
    //=================================================
    private proto_structs.TournamentInfo EnsureVOExist()
    {
        // Every button handler goes through this, so each handler needs a selected tournament; in
        // the blank or no-data state the assert condition fails.
        Utils.Assert(infos.Count > 0 && currentSelection >= 0, string.Empty);
        return infos[currentSelection];
    }


    //////////////////////////////////////////////////////////////////////////
    // UIEvent handler
    //////////////////////////////////////////////////////////////////////////
    public void OnPlayerCategoryChosen()
    {
        if (hdlPlayerCategoryChosen != null)
            hdlPlayerCategoryChosen();
    }


    public void OnAllianceCategoryChosen()
    {
        if (hdlAllianceCategoryChosen != null)
            hdlAllianceCategoryChosen();
    }


    public void OnMemberRankList()
    {
        // Member ranks exist only for alliances; the member-rank button is shown only in the
        // alliance running-or-closed state.
        Utils.Assert(currentCategory == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE, string.Empty);
        var vo = EnsureVOExist();
        // The dialog opens with the raw response object when the request calls back. The summary
        // refresh below is sent alongside this request, not after its reply.
        App.ProxyMgr.TournamentProxy.RequestTournamentMemberRank(vo.id, (object obj) =>
        {
            App.GUIMgr.OpenDialog(GUIDialogId.TournamentMemberRanks, obj);
        });

        // 点击，刷新 summary
        RefreshSummary();
    }


    public void OnRuleDetails()
    {
        var vo = EnsureVOExist();
        App.GUIMgr.OpenDialog(GUIDialogId.TournamentRules, vo.scroeRules);
    }


    public void OnTierRewardList()
    {
        var vo = EnsureVOExist();
        // In preview there is no summary, so the first tier's rank rewards are listed.
        var tier = null == currentSummary ? 0 : currentSummary.tier;
        App.GUIMgr.OpenDialog(GUIDialogId.TournamentRewards, vo.tierList[tier].rankRewards);
    }


    public void OnTierRankList()
    {
        var vo = EnsureVOExist();
        // Both the request and the dialog depend on the category, and the dialog gets the response
        // object unchanged.
        if (currentCategory == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER)
        {
            App.ProxyMgr.TournamentProxy.RequestTournamentTierRankPlayer(vo.id, (object obj) =>
            {
                App.GUIMgr.OpenDialog(GUIDialogId.TournamentPlayerRanks, obj);
            });

            // 点击，刷新 summary
            RefreshSummary();
        }
        else if (currentCategory == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE)
        {
            App.ProxyMgr.TournamentProxy.RequestTournamentTierRankAlliance(vo.id, (object obj) =>
            {
                App.GUIMgr.OpenDialog(GUIDialogId.TournamentAllianceRanks, obj);
            });

            // 点击，刷新 summary
            RefreshSummary();
        }
        else
        {
            throw new System.NotSupportedException();
        }
    }


    public void OnTotalRewardList()
    {
        var vo = EnsureVOExist();
        // Total rank rewards belong to the tournament, not to a tier, so no tier lookup is needed.
        App.GUIMgr.OpenDialog(GUIDialogId.TournamentRewards, vo.totalRankRewards);
    }


    public void OnTotalRankList()
    {
        var vo = EnsureVOExist();
        if (currentCategory == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_PLAYER)
        {
            App.ProxyMgr.TournamentProxy.RequestTournamentTotalRankPlayer(vo.id, (object obj) =>
            {
                App.GUIMgr.OpenDialog(GUIDialogId.TournamentPlayerRanks, obj);
            });

            // 点击，刷新 summary
            RefreshSummary();
        }
        else if (currentCategory == proto_structs.TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE)
        {
            App.ProxyMgr.TournamentProxy.RequestTournamentTotalRankAlliance(vo.id, (object obj) =>
            {
                App.GUIMgr.OpenDialog(GUIDialogId.TournamentAllianceRanks, obj);
            });

            // 点击，刷新 summary
            RefreshSummary();
        }
        else
        {
            throw new System.NotSupportedException();
        }
    }
}
