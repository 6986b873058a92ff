/*
 * Acts as one title tab of the rank list filters. SetData sets its text, icon, title type and
 * owning list, and it hooks clicks on the background image. A click passes the title type to the
 * list's OnSelectTitle. Select swaps the icon background sprite and recolours the tab and icon.
 * The selection marker is visible only while the tab is selected.
 */
using UnityEngine;

public class RankFilterTitleItem : MonoBehaviour
{
    public UILabel lblTitleText;
    public UISprite sprIcon;
    public UISprite sprIconBack;
    public UISprite sprBackImage;
    public UISprite sprSelectImage;

    public RankListView.FilterTitleType titleType;

    private RankListView parentView;

    public void SetData(string text,string icon, RankListView.FilterTitleType type ,RankListView parnetListView)
    {
        lblTitleText.text = text;
        sprIcon.spriteName = icon;
        parentView = parnetListView;
        titleType = type;

        UIEventListener.Get(sprBackImage.gameObject).onClick = OnSelect;
    }

    public void Select(bool flag)
    {
        if (flag)
        {
            sprIconBack.spriteName = "evt_menu2_bg_selected";
            // Both states use the same tab sprite, so only its colour tells them apart.
            sprBackImage.spriteName = "com_tab_button";
            sprBackImage.color = new Color(109 / 255.0f, 66 / 255.0f, 31 / 255.0f);
            sprIcon.color = Color.white;
        }
        else
        {
            sprIconBack.spriteName = "evt_menu2_bg_normal";
            sprBackImage.spriteName = "com_tab_button";
            sprBackImage.color = new Color(59 / 255.0f, 45 / 255.0f, 33 / 255.0f);
            sprIcon.color = new Color(199 / 255.0f, 149 / 255.0f, 94 / 255.0f); 
        }
        
        sprSelectImage.gameObject.SetActive(flag);
    }

    public void OnSelect(GameObject obj)
    {
        if (parentView)
        {
            parentView.OnSelectTitle(titleType);
        }
    }
}
