/*
 * Shared row base that sets the row icon from a job type; SatelliteCityBuilding reuses the
 * Building icon.
 */
using UnityEngine;

public class JobMenuItemBase : MonoBehaviour
{
    public UISprite sprItem;

    public void Init()
    {

    }
    public void SetData(JobVO.JobType type)
    {
        if(type == JobVO.JobType.SatelliteCityBuilding)
        {
            type = JobVO.JobType.Building;
        }
        // For example, Building gives "job_building"; MakePixelPerfect then sizes the sprite to
        // its image.
        sprItem.spriteName = "job_" + type.ToString().ToLower();
        sprItem.MakePixelPerfect();
    }
}
