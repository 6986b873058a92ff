/*
 * A chrome menu showing food, silver and wood, which slides in from above and passes each amount
 * and capacity to its own item.
 */
using proto_structs;
using UnityEngine;

public class ResourceMenu : ChromeIconsMenu
{
    public ResourceMenuItem resourceFood;
    public ResourceMenuItem resourceSilver;
    public ResourceMenuItem resourceWood;

    public MapCoordMenu mapCoordMenu;

    public override void InitMenu (Chrome chrome)
    {
        base.InitMenu(chrome);
        
        GUIAnchor anchor = GetComponent<GUIAnchor>();

        // Opening moves the layout from a height offset down to the origin, and closing moves it
        // back.
        openingAnim =
        new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(0, anchor.Height),
            new Vector2(0, 0),
            this.openDuration);
        
        closingAnim =
        new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this),
            new Vector2(0, 0),
            new Vector2(0, anchor.Height),
            this.closeDuration);
    }

    public void SetData (ulong foodCapacity, ulong food, ulong silverCapacity, ulong silver, ulong woodCapacity, ulong wood, bool needAnimation)
    {
        // Note the order: this method takes capacity before amount, while each item takes the
        // amount first.
        resourceFood.SetData(food, foodCapacity, needAnimation);
        resourceSilver.SetData(silver, silverCapacity, needAnimation);
        resourceWood.SetData(wood, woodCapacity, needAnimation);
    }
}
