using UnityEngine;

/// <summary>
/// Bar under the event menu that a view can fill with a title and a description; null hides it.
/// </summary>
public class EventMenuFooter : MonoBehaviour
{
    public class FooterInfo
    {
        public string title;
        public string desc;
    }

    public UILabel lblTitle;
    public UILabel lblDesc;

    public void SetInfo(FooterInfo info)
    {
        if (info == null)
        {
            Utils.SetActive(gameObject, false);
            return;
        }

        Utils.SetActive(gameObject, true);
        lblTitle.text = info.title;
        lblDesc.text = info.desc;
    }
}
