/*
 * Fills one rule row with its description, its +score text and the localized score suffix, which
 * uses the same key as the leaderboard's score column header.
 */
using UnityEngine;

public class TournamentRuleListItem : MonoBehaviour
{
    private const string I18N_SCORE = "dialog.tournament.score";

    public UILabel lblPrefix;
    public UILabel lblScore;
    public UILabel lblSuffix;

    public void SetData(string prefixStr, string scoreStr)
    {
        lblPrefix.text = prefixStr;
        lblScore.text = scoreStr;
        lblSuffix.text = DI18n.T(I18N_SCORE);
    }
}
