/*
 * Plays resource collection effects for silver, food or wood. It clones the matching animation
 * prefab under this object, places it at an offset converted from a viewport point and plays a
 * resource-specific sound. SetTargetScreenPos sets where the coins fly by projecting screen points
 * through the camera onto the z=0 plane and moving each template's Target there.
 */
using UnityEngine;
using System;
using proto_structs;

public class ResourceCollectionGroup : MonoBehaviour {

    public ResourceCollectionAnim food;
    public ResourceCollectionAnim silver;
    public ResourceCollectionAnim wood;
    public Camera camera;

    public void SetTargetScreenPos(Vector2 silverPos, Vector2 foodPos, Vector2 woodPos)
    {
        Plane plane = new Plane(Vector3.forward, 0f);
        Ray ray = camera.ScreenPointToRay(woodPos);
        float dis;
        // Each ray meets the plane through the origin facing along z, and dis is the distance
        // along the ray to that point.
        plane.Raycast(ray, out dis);
        Vector3 woodPoint = ray.GetPoint(dis);
        wood.template.Target.position=woodPoint;

        ray = camera.ScreenPointToRay(foodPos);
        plane.Raycast(ray, out dis);
        Vector3 foodPoint = ray.GetPoint(dis);
        food.template.Target.position=foodPoint;

        ray = camera.ScreenPointToRay(silverPos);
        plane.Raycast(ray, out dis);
        Vector3 silverPoint = ray.GetPoint(dis);
        silver.template.Target.position=silverPoint;
    }

    Vector2 ViewPortPos2Offset(Vector2 vppos)
    {
        // Viewport 0..1 maps to -1..1, then to orthographic world units: orthographicSize 5,
        // aspect 2 and viewport (0.75, 0.5) give the offset (5, 0).
        Vector2 offset = vppos * 2 - Vector2.one;

        return new Vector2(offset.x * camera.orthographicSize * camera.aspect, offset.y * camera.orthographicSize);
    }

    public void Play(CityProxy.ResType res, Vector2 vpPos)
    {
        // The sound name is built from the lowercased enum name, so each ResType needs a clip
        // under that name.
        App.SoundMgr.Play("se_city_collect" + res.ToString().ToLower());


        Vector2 position = ViewPortPos2Offset(vpPos);

        switch (res)
        {
            case CityProxy.ResType.SILVER:
                // A missing prefab for a type skips the animation, but the sound has already
                // played.
                if (silver)
                {
                    ResourceCollectionAnim anim = Instantiate<ResourceCollectionAnim>(silver);
                    Utils.AddChildAndReset(gameObject, anim.gameObject);
                    anim.Play(position);
                }
                break;
            case CityProxy.ResType.FOOD:
                if (food)
                {
                    ResourceCollectionAnim anim = Instantiate<ResourceCollectionAnim>(food);
                    Utils.AddChildAndReset(gameObject, anim.gameObject);
                    anim.Play(position);
                }
                break;
            case CityProxy.ResType.WOOD:
                if (wood)
                {
                    ResourceCollectionAnim anim = Instantiate<ResourceCollectionAnim>(wood);
                    Utils.AddChildAndReset(gameObject, anim.gameObject);
                    anim.Play(position);
                }
                break;
        }
    }
}
