/*
 * Passes wall damage and collapse state on to the assigned wall, doing nothing when no wall is
 * set.
 */
using UnityEngine;

public class PVPView : MonoBehaviour
{
    public CityBuildingWall wall;

    #region defence wall methods
    public void SetWallDamage(float[] damage)
    {
        if (wall != null) wall.SetFrontDamage(damage);
    } 

    public void SetWallCollapsed(bool collapsed, bool playEffect)
    {
        if (wall != null) wall.SetDamaged(collapsed, playEffect);
    }
    #endregion
}
