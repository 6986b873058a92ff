/*
 * Draws a line sprite from a head world position to a tail, with width set to the local distance
 * rounded up and rotation pointing at the tail.
 */
using UnityEngine;

public class GeneralUIReel : MonoBehaviour
{
    public UISprite sprReel;

    public void SetData(Vector3 headWorldPos, Vector3 tailWorldPos)
    {
        transform.position = headWorldPos;
        var vec = (Vector2)transform.InverseTransformPoint(tailWorldPos);
        sprReel.width = Mathf.CeilToInt(vec.magnitude);
        var rot = Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
        sprReel.transform.localRotation = Quaternion.Euler(0f, 0f, rot);
    }
}
