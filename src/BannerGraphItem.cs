/*
 * Shows one graphic whose sprite can be swapped by name and tinted by colour.
 */
using UnityEngine;

public class BannerGraphItem : MonoBehaviour
{
    public UISprite sprGraph;

    public void SetGraph(string spriteName)
    {
        sprGraph.spriteName = spriteName;
    }

    public void SetColor(Color c)
    {
        sprGraph.color = c;
    }
}
