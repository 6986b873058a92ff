/*
 * One action button on the player card. SetData sets its icon, localised label and normal sprite,
 * then tweens it from the parent's origin to its assigned slot. A click calls hdlBtnClicked when
 * one is set.
 */
using System;
using UnityEngine;

public class PlayerOperateFuncBtn : MonoBehaviour
{
    public UILabel lblBtnName;
    public UISprite sprBtnIcon;
    public TweenPosition tweenPos;
    public UIButton btn;

    public Action hdlBtnClicked;

    public void SetData(string btnKey, string spriteName, Vector3 stopPos)
    {
        sprBtnIcon.spriteName = spriteName;
        // The button's normal sprite matches the icon, so its idle state shows the same image.
        btn.normalSprite = spriteName;
        lblBtnName.text = DI18n.T(btnKey);
        lblBtnName.GetComponent<GUIAnchor>().SetDirty();

        // The tween starts at the parent's origin and ends at stopPos, so each button slides out
        // to its own slot.
        tweenPos.from = Vector3.zero;
        tweenPos.to = stopPos;
        tweenPos.Play();
    }

    public void onBtnClicked()
    {
        if (hdlBtnClicked != null)
            hdlBtnClicked.Invoke();
    }
}
