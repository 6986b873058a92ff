/*
 * One cell of the icon grid. SetData stores the icon info, sets the head sprite and toggles the
 * selection mark. OnSelect passes the stored info to hdlOnSelect when one is set.
 */
using System;
using UnityEngine;

public class PlayerChangeIconGridItem : MonoBehaviour
{
    private PlayerChangeIconDialog.PlayerIconInfo mIconInfo;
    public UISprite sprGeneralIcon;
    public GameObject objSelect;

    public System.Action<PlayerChangeIconDialog.PlayerIconInfo> hdlOnSelect;

    public void SetData(PlayerChangeIconDialog.PlayerIconInfo iconInfo, bool select)
    {
        mIconInfo = iconInfo;
        sprGeneralIcon.spriteName = PlayerInfoProxy.GetHeadIconSpriteName(mIconInfo.mPartType, mIconInfo.mIcon);
        // The select flag comes from the dialog's equality check, not from the item itself.
        Utils.SetActive(objSelect.gameObject, select);
    }

    public void OnSelect()
    {
        if (hdlOnSelect != null)
        {
            hdlOnSelect(mIconInfo);
        }
    }
}
