using UnityEngine;

/// <summary>
/// Side button of the console that switches its state; it shows an unread count badge.
/// </summary>
public class ConsoleNavigationButton : MonoBehaviour
{
    public UILabel lblCount;
    public GameObject badge;

    public void SetData(int unreadCount)
    {
        Utils.SetActive(badge, unreadCount > 0);
        lblCount.text = unreadCount > 99 ? "99+" : unreadCount.ToString();
    }
}
