/*
 * Shows one colour swatch by tinting its sprite to the given colour.
 */
using UnityEngine;

public class BannerColorItem : MonoBehaviour
{
    public UISprite sprColor;

    public void SetColor(Color c)
    {
        sprColor.color = c;
    }
}
