/*
 * Holds one category label and sets its text when SetLabel is called.
 */
using UnityEngine;

public class BannerCategoryItem : MonoBehaviour
{
    public UILabel lblCategory;

    public void SetLabel(string str)
    {
        lblCategory.text = str;
    }
}
