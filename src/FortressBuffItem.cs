/*
 * Holds the icon and name and description labels for one buff entry.
 */
using UnityEngine;

public class FortressBuffItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel lblBuffName;
    public UILabel lblBuffDesc;
}
