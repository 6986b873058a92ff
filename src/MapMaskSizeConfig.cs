

/*
 * Places the object in front of its parent camera at the depth where one unit of height fills the
 * vertical field of view, then widens it by the screen's aspect ratio.
 */
using UnityEngine;

public class MapMaskSizeConfig : MonoBehaviour
{
    public MapMaskSizeConfig()
    {
    }

    private void Start()
    {
        Camera camera = NGUITools.FindInParents<Camera>(base.gameObject);
        float num = 0.5f / Mathf.Tan((camera.fieldOfView / 2f) * 0.01745329f);
        base.transform.localPosition = new Vector3(0f, 0f, num);
        base.transform.localScale = new Vector3((float) camera.pixelWidth / ((float) camera.pixelHeight), 1f, 1f);
    }
}
