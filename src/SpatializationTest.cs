/*
 * Draws editor gizmos for a circle and a segment taken from three objects' local positions. When
 * V2.SpaceInfo.IntersectCircleAndLine reports a hit, it marks the two returned points with small
 * red spheres.
 */
using UnityEngine;

public class SpatializationTest : MonoBehaviour {

    public GameObject segmentStart;
    public GameObject segmentEnd;
    public GameObject circleCenter;
    public float radius;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(circleCenter.transform.localPosition, radius);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(segmentStart.transform.localPosition, segmentEnd.transform.localPosition);
        Gizmos.color = Color.red;

        V2.SpaceInfo.Offset base0, base1;
        // The segment is passed as a direction from its start point, and the call takes dy before
        // dx.
        float segDx = segmentEnd.transform.localPosition.x - segmentStart.transform.localPosition.x;
        float segDy = segmentEnd.transform.localPosition.y - segmentStart.transform.localPosition.y;
        float c0x = circleCenter.transform.localPosition.x;
        float c0y = circleCenter.transform.localPosition.y;

        if (V2.SpaceInfo.IntersectCircleAndLine(out base0, out base1, segDy, segDx, segmentStart.transform.localPosition.x, segmentStart.transform.localPosition.y, c0x, c0y, radius))
        {
            // Only x and y are used, so the markers sit at z = 0 even when the objects have depth.
            Gizmos.DrawSphere(new Vector2(base0.x, base0.y), 0.01f);
            Gizmos.DrawSphere(new Vector2(base1.x, base1.y), 0.01f);
        }
    }
}
