/*
 * Shows a troop icon with its level badge on a background that can be tinted.
 */
using UnityEngine;

public class TroopItem : MonoBehaviour
{
    public UISprite sprBg;
    public UISprite sprTroop;
    public UISprite sprTroopLevel;

    public void SetData(string troopName, int troopLevel)
    {
        // The icon sprite name is the troop name prefixed with "icon_".
        sprTroop.spriteName = "icon_" + troopName;
        sprTroopLevel.spriteName = TroopProxy.GetTroopSpritename(troopLevel);
        // Resizes the level sprite to its native size, so each level sprite shows at its own size.
        sprTroopLevel.MakePixelPerfect();
    }

    public void SetBgColor(Color bgCol)
    {
        sprBg.color = bgCol;
    }
}
