/*
 * Base mediator for building views. It stores the slot id passed to OnOpen, which subclasses then
 * use to look up their building data.
 */
using UnityEngine;

/// <summary>
/// The base mediator used by building view.
/// </summary>
public class CityBuildingMediator : Mediator<CityBuilding>
{
    public uint slotId;

    #region Properties



    #endregion // Properties

    #region Public

    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnOpen(System.Object param)
    {
        base.OnOpen(param);

        slotId = (uint)param;
    }

    #endregion // Public

    #region Private


    #endregion // Private
}
