/*
 * Shows a grid of reward scraps with buttons for the full reward list and the leaderboard. Awake
 * records the prefab heights of the background and anchor, which Resize uses as the one-row base.
 * SetRewards destroys the previous scraps, resizes the board for the new count, then lays the new
 * scraps out five per row at 65% scale. Pretty keeps both buttons and their labels positioned
 * relative to the resized background. The button handlers forward to the assigned actions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TournamentRewardBoard : MonoBehaviour
{
    private const int MAX_SCRAPS_PER_LINE = 5;
    /// <summary>
    /// Distance between scrap positions both across and down, and also the height added for each
    /// extra row.
    /// </summary>
    private const float INTERVAL = 138f;

    private const string I18N_REWARD_LIST = "button.tournament_reward";
    private const string I18N_RANK = "button.tournament_leaderboard";

    public TournamentRewardScrap scrapTemplate;
    public UIButton btnAllRewardList;
    public UIButton btnRank;
    public UILabel lblTitle;
    public UILabel lblRank;
    public UILabel lblRewardListBtn;
    public UILabel lblRankBtn;
    public UISprite sprBlackBg;
    public GameObject trScrapRoot;
    public GUIAnchor anchor;
    public List<TournamentRewardScrap> scraps;
    public Action hdlBtnAllRewardList;
    public Action hdlBtnRank;

    private float initialBgHeight;
    private float initialAnchorHeight;

    void Awake()
    {
        // Captured before any resize, so later calls grow from the one-row size and not from an
        // already enlarged one.
        initialBgHeight = sprBlackBg.height;
        initialAnchorHeight = anchor.Size.y;
        lblRewardListBtn.text = DI18n.T(I18N_REWARD_LIST);
        lblRankBtn.text = DI18n.T(I18N_RANK);
    }

    public void SetRewards(List<proto_structs.Reward> rewards)
    {
        var children = new List<GameObject>();

        // Children are gathered into a list first and destroyed in a second pass.
        foreach (Transform tran in trScrapRoot.transform)
        {
            children.Add(tran.gameObject);
        }

        foreach (var go in children)
        {
            go.transform.localScale = Vector3.one;
            // Destroy is deferred to the end of the frame, so the old scraps still exist alongside
            // the new ones until then.
            Destroy(go);
        }

        Resize(rewards.Count);

        for (int index = 0; index < rewards.Count; index++)
        {
            var row = index / MAX_SCRAPS_PER_LINE;
            var col = index % MAX_SCRAPS_PER_LINE;
            var scrap = Instantiate(scrapTemplate).GetComponent<TournamentRewardScrap>();
            scrap.SetData(rewards[index]);
            Utils.AddChildAndReset(trScrapRoot, scrap.gameObject);
            scrap.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
            scrap.transform.localPosition = new Vector3(INTERVAL * col, -INTERVAL * row, 0f);
        }
    }

    private void Resize(int count)
    {
        if (count <= MAX_SCRAPS_PER_LINE)
        {
            anchor.Size = new Vector2(anchor.Size.x, initialAnchorHeight);
            anchor.SetDirty();
            // The stored float height is truncated to int for the sprite.
            sprBlackBg.height = (int)initialBgHeight;
            Pretty(); 
        }
        else
        {
            // Counts the rows beyond the first. Example: 12 rewards give (12 - 1) / 5 = 2 extra
            // rows, adding 276. 10 rewards give 1 extra row, adding 138.
            var append = INTERVAL * ((count - 1) / MAX_SCRAPS_PER_LINE);
            anchor.Size = new Vector2(anchor.Size.x, initialAnchorHeight + append);
            anchor.SetDirty();

            var target = initialBgHeight + append;
            sprBlackBg.height = (int)target;
            Pretty();
        }
    }

    /// <summary>
    /// Positions are taken from half the background height, so this must run after
    /// sprBlackBg.height is set. Example: height 200 puts both buttons at y = -85 and their labels
    /// at y = -165.
    /// </summary>
    private void Pretty()
    {
        var bgHeight = sprBlackBg.height;

        lblRankBtn.transform.SetLocalY(-bgHeight / 2 - 65);
        btnRank.transform.SetLocalY(-bgHeight / 2 + 15);

        lblRewardListBtn.transform.SetLocalY(-bgHeight / 2 - 65);
        btnAllRewardList.transform.SetLocalY(-bgHeight / 2 + 15);
    }

    /// <summary>
    /// Destroys the objects held in the scraps list. SetRewards does not add to that list.
    /// </summary>
    void OnDestroy()
    {
        foreach (var scrap in scraps)
        {
            Destroy(scrap.gameObject);
        }
    }

    /// <summary>
    /// Each button callback does nothing when its handler is unset.
    /// </summary>
    public void OnBtnAllRewardListClick()
    {
        if (null != hdlBtnAllRewardList)
        {
            hdlBtnAllRewardList();
        }
    }

    public void OnBtnRankClick()
    {
        if (null != hdlBtnRank)
        {
            hdlBtnRank();
        }
    }
}
