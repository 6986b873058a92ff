/*
 * Acts as one selectable sub-filter entry in the rank list. SetData sets its label, filter type
 * and owning list, and it hooks clicks on the background. A click reports the filter type back to
 * the list, and Select switches the colours between normal and active.
 */
using UnityEngine;

public class RankFilterItem :MonoBehaviour
{
    public UILabel lblText;
    public UISprite sprBack;
    public UISprite sprSelectImage;

    public RankListView.PlayerFilterType filterType;

    public Color colTextNormal;  
    public Color colTextActive;
    public Color colBgNormal;
    public Color colBgActive;
    
    private RankListView parentView;

    public void SetData(string text, RankListView.PlayerFilterType infilterType, RankListView parnetListView)
    {
        lblText.text = text;
        parentView = parnetListView;
        filterType = infilterType;

        UIEventListener.Get(sprBack.gameObject).onClick = OnSelect;
    }

    public void Select(bool flag)
    {
        sprSelectImage.gameObject.SetActive(flag);
        if (flag)
        {
            sprBack.color = colBgActive;
            lblText.color = colTextActive;
        }
        else
        {
            sprBack.color = colBgNormal;
            lblText.color = colTextNormal;
        }
    }

    public void OnSelect(GameObject obj)
    {
        // Unity's bool conversion skips the call when no parent list has been set or the parent
        // has been destroyed.
        if (parentView)
        {
            parentView.OnSelectSubFilter(filterType);
        }
    }
}
