/*
 * Renders one mail report row with its title, age, a type icon and read state. In edit mode it
 * slides its content sideways to expose a selection toggle. SetData stores the mail and Refresh
 * redraws from it, so Refresh can be called again after the mail's read state changes.
 */
using UnityEngine;

public class ReportItem : MonoBehaviour
{
    #region Inspector
    public UILabel lblTitle;
    public UILabel lblTime;
    public UISprite sprWinLose;
    public UIToggle tglFavorite;
    public Transform movable;
    public UIToggle tglSelect;

    public Color TitleReadColor;
    public Color TitleUnReadColor;
    public Color targetColor;
    #endregion

    private MailVo mVO;

    public void SetData(MailVo vo)
    {
        mVO = vo;
        Refresh();
    }

    public void Refresh()
    {
        lblTitle.text = mVO.subject;
        // The label shows the seconds elapsed since creation, measured against the application
        // proxy's clock at the moment Refresh runs.
        lblTime.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(mVO.createdAt));
        string spriteName = string.Empty;
        switch(mVO.GetSummaryType())
        {
            case MailVo.SummaryType.Resource:
                    spriteName = "mail_collection";
                break;
            case MailVo.SummaryType.Scout:
                    spriteName = "com_mail_scout";
                break;
            case MailVo.SummaryType.Transport:
                    spriteName = "com_mail_transport";
                break;
            case MailVo.SummaryType.ReinforceWon:
            case MailVo.SummaryType.ReinforceLose:
                    spriteName = "com_mail_aid";
                break;
			case MailVo.SummaryType.Battle_Won:
				spriteName = "mail_victory";
				break;
			case MailVo.SummaryType.Battle_Lose:
				spriteName = "mail_defeat";
				break;
            // Summary types without a case leave the sprite name empty.
            default:
                break;
        }
        sprWinLose.spriteName = spriteName;
        sprWinLose.MakePixelPerfect();
        sprWinLose.GetComponent<GUIAnchor>().SetDirty();

        lblTitle.color = mVO.HasRead() ? TitleReadColor : TitleUnReadColor;
        // Read mails tint both title and icon with the read color; unread ones use the unread
        // title color and keep the icon white.
        sprWinLose.color = mVO.HasRead() ? TitleReadColor : Color.white;
    }


    public MailVo VO { get { return mVO; } }

    public void ChangeToEdit()
    {
        // Edit mode shifts the content 100 units right over 0.2 and enables the toggle's collider
        // so it can be clicked; Reset snaps back to zero, disables the collider and clears the
        // selection.
        movable.localPositionTo(0.2f, new Vector3(100f, 0f, 0f), false);
        tglSelect.GetComponent<BoxCollider>().enabled = true;
    }

    public void ChangeToEditImmediately()
    {
        movable.localPosition = new Vector3(100f, 0f, 0f);
        tglSelect.GetComponent<BoxCollider>().enabled = true;
    }

    public void Reset()
    {
        movable.localPosition = Vector3.zero;
        tglSelect.GetComponent<BoxCollider>().enabled = false;
        tglSelect.value = false;
    }
}
