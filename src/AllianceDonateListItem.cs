/*
 * Renders one row of the donation ranking list. Ranks 1 to 3 show a medal sprite and its
 * background in place of the number. Every other rank shows the number as text. Name and rank text
 * use colorSelf for the local player and colorOther for everyone else.
 */
using UnityEngine;

/// <summary>
/// Item for the alliance donate list.
/// </summary>
public class AllianceDonateListItem : MonoBehaviour
{
    public UISprite sprRank;
    public UISprite sprRankBg;
    public UILabel lblRank;
    public UILabel lblPlayerName;
    public UILabel lblScore;

    public Color colorSelf = new Color(240 / 255f, 192 / 255f, 103 / 255f);
    public Color colorOther = new Color(255 / 255f, 248 / 255f, 202 / 255f);

    private static string[] ICONS = new string[] { "icon_1st", "icon_2nd", "icon_3rd" };

    public void SetData(int rank, string name, ulong score, bool isSelf)
    {
        switch (rank) {
            case 1:
            case 2:
            case 3:
                Utils.SetActive(sprRank.gameObject, true);
                Utils.SetActive(sprRankBg.gameObject, true);
                Utils.SetActive(lblRank.gameObject, false);
                // Ranks 1, 2 and 3 map to ICONS entries 0, 1 and 2.
                sprRank.spriteName = ICONS[rank - 1];
                break;
            default:
                Utils.SetActive(sprRank.gameObject, false);
                Utils.SetActive(sprRankBg.gameObject, false);
                Utils.SetActive(lblRank.gameObject, true);
                // Covers ranks 0 and below too, which are shown as plain numbers.
                lblRank.text = "" + rank;
                break;
        }
        lblPlayerName.text = name;
        lblScore.text = "" + score;
        lblPlayerName.color = isSelf ? colorSelf : colorOther;
        lblRank.color = isSelf ? colorSelf : colorOther;
    }
}
