/*
 * Fills an info dialog from a drop entry, either an item or a general fragment, and then lays the
 * dialog out. Localized keys built from the entry's name give the name, description and optional
 * source text. The source label is placed below the description, and the background height is
 * sized from the measured label heights plus a bottom gap.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemInfoDialog : GUIDialog
{
    public DropItem imgIcon;
    public UILabel lblName;
    public UILabel lblCount;
    public UILabel lblDesc;
    public UILabel lblHowtoget;
    public UISprite sprBackgroud;

    public GUIAnchor selfAnchor;
    public GUIAnchor sizeWithoutSource;
    public float lbVertGap = 10.0f;
    public float bottom_gap = 15.0f;


    public void SetData(DropItemVO dropItemVO, bool showSource = true)
    {
        // In NGUI a maxLineCount of 0 lifts the line limit, so the heights read later cover the
        // whole text.
        lblDesc.maxLineCount = 0;

        lblHowtoget.maxLineCount = 0;

        // The description's local position is the top reference for the vertical layout below.
        Vector3 origBgPos = lblDesc.transform.localPosition;

        // Only ITEM and FRAGMENT entries set the name, description and source texts. Any other
        // drop type leaves those labels unchanged.
        if (dropItemVO.mDropType == DropItemVO.DropType.ITEM)
        {
            lblName.text = DI18n.T("item." + dropItemVO.mItemInfo.itemName + ".name");
            lblDesc.text = DI18n.T("item." + dropItemVO.mItemInfo.itemName + ".desc");
            if (showSource)
            {
                lblHowtoget.gameObject.SetActive(true);
                lblHowtoget.text = DI18n.T("item." + dropItemVO.mItemInfo.itemName + ".howtoget");
            }
            else
            {
                lblHowtoget.gameObject.SetActive(false);
            }
        }
        else if (dropItemVO.mDropType == DropItemVO.DropType.FRAGMENT)
        {
            // Fragment texts come from shared piece templates. The general's localized name and
            // the entry count are passed in as named parameters.
            string general_name = DI18n.T("general." + dropItemVO.mGeneralInfo.name + ".name");
            var param = new Dictionary<string, object>();
            param.Add("general_name", general_name);
            param.Add("piece_number", dropItemVO.count);
            lblName.text = DI18n.T("general.piece.name", param);
            lblDesc.text = DI18n.T("general.piece.desc", param);
            if (showSource)
            {
                lblHowtoget.gameObject.SetActive(true);
                lblHowtoget.text = DI18n.T("general_fragment." + dropItemVO.mGeneralInfo.name + ".howtoget");
            }
            else
            {
                lblHowtoget.gameObject.SetActive(false);
            }
        }

        // The own-count line is coloured with the name label's current colour.
        lblCount.text = DI18n.T("common.own") + ": " + Utils.ToHtmlColor(lblName.color) + UILabel.FormateNumberText(dropItemVO.ownCount.ToString(), UILabel.NumShowType.Full);
        // The style is set before the entry reaches the icon, so the icon is drawn without a
        // count.
        dropItemVO.style = DropItemVO.DropStyle.NoCount;
        imgIcon.SetData(dropItemVO);
        imgIcon.showItemToaster = false;

        if (!showSource)
        {
            // Without a source, the background ends bottom_gap below the description. For example,
            // a y of -40 and a description height of 60 give |-100 - 15| = 115.
            float y = origBgPos.y;
            y -= lblDesc.height;
            sprBackgroud.height = (int)Mathf.Abs(y - bottom_gap);
        }
        else
        {
            // With a source, the source label sits lbVertGap below the description. For example, y
            // -40, description height 60 and gap 10 put the source at -110. A source height of 50
            // then gives a background of |-160 - 15| = 175.
            float y = origBgPos.y;
            y -= lblDesc.height;

            y -= lbVertGap;
            lblHowtoget.transform.SetLocalY(y);

            y -= lblHowtoget.height;

            sprBackgroud.height = (int)Mathf.Abs(y - bottom_gap);
        }
    }
}
