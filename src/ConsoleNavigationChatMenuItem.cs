using System;
using UnityEngine;

/// <summary>
/// Mail or report tab of the console; shows its unread count and reports its state when clicked.
/// </summary>
public class ConsoleNavigationChatMenuItem : MonoBehaviour
{
    public UISprite sprMenu;
    public UILabel lblName;
    public UILabel lblCount;
    public GameObject countRoot;
    public Color normalColor = Color.white;
    public Color selectedColor = Color.yellow;

    [HideInInspector]
    public ConsoleMenuMediator.ChatMenuState menuState;
    public Action<ConsoleMenuMediator.ChatMenuState> onClickHandler;

    public void ChangeColor(bool selected)
    {
        lblName.color = selected ? selectedColor : normalColor;
        sprMenu.color = selected ? selectedColor : normalColor;
    }

    public void SetData(int count, bool showCount)
    {
        Utils.SetActive(countRoot, showCount);
        lblCount.text = count.ToString();
    }

    void OnClick()
    {
        if (onClickHandler != null)
        {
            onClickHandler(menuState);
        }
    }
}
