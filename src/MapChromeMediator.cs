/*
 * Mediator for MapChromeT that adds nothing beyond base registration.
 */
using UnityEngine;

public class MapChromeMediator : Mediator<MapChromeT>
{
    public override void OnRegister()
    {
        base.OnRegister();
    }
}
