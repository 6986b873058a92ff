/*
 * Draws, in the editor, the ground outline of the camera's visible area as a trapezoid. The
 * outline comes from MapLayout.CalcRelativeVisibleArea, drawn relative to this object's local
 * position.
 */
using UnityEngine;

public class TVisArea : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
	
	}
	void OnDrawGizmos()
    {
        // Rotation is left out of the matrix, so the trapezoid follows the camera's position but
        // not its heading.
        Matrix4x4 ltw = Matrix4x4.TRS(transform.localPosition, Quaternion.identity, Vector3.one);
        Gizmos.matrix = ltw;
        Vector3 center = GetComponent<Camera>().transform.localPosition;
        MapLayout.VisibleArea ra = MapLayout.CalcRelativeVisibleArea(GetComponent<Camera>());

        // Because the matrix adds the position back, y = -center.y puts the outline at height 0.
        Vector3 nearLeft = new Vector3(-ra.nearHalfWidth, -center.y, ra.near);
        Vector3 nearRight = new Vector3(ra.nearHalfWidth, -center.y, ra.near);
        Vector3 farLeft = new Vector3(-ra.farHalfWidth, -center.y, ra.far);
        Vector3 farRight = new Vector3(ra.farHalfWidth, -center.y, ra.far);
        Gizmos.DrawLine(nearLeft, nearRight);
        Gizmos.DrawLine(nearRight, farRight);
        Gizmos.DrawLine(farRight, farLeft);
        Gizmos.DrawLine(farLeft, nearLeft);
    }
}
