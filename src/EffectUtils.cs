/*
 * Renders one frame of every camera in the scene into a single screen-sized RenderTexture and
 * hands that texture to a callback once the frame is complete.
 */
using UnityEngine;
using System;

public class EffectUtils
{
    public static void CaptureScreenShot(Action<RenderTexture> onComplete)
    {   
        var rtt = new RenderTexture(Screen.width, Screen.height, 1);
        var cameras = GameObject.FindObjectsOfType<Camera>();		

		int maxDepthCameraIndex = 0;
		float maxDepth = -1000;
		for(int i = 0; i < cameras.Length; i++)
		{
			Camera cam = cameras[i];
			if(cam.depth > maxDepth)
			{
				maxDepth = cam.depth;
				maxDepthCameraIndex = i;
			}
		}
		Camera maxDepthCamera = cameras[maxDepthCameraIndex];

		for(int i = 0; i < cameras.Length; i++)
        {
			Camera cam = cameras[i];
          	cam.targetTexture = rtt;
        }
        
		// Unity renders cameras in ascending depth order, so waiting for the highest-depth camera
		// means the texture holds the full composited frame; the handler then detaches the
		// texture, skipping destroyed cameras, and clears itself so it runs once.
		Camera.onPostRender = delegate(Camera cam)
        {
			if(cam == maxDepthCamera)
			{
				for(int i = 0; i < cameras.Length; i++)
				{
					Camera _cam = cameras[i];
					if(_cam != null) {
					    _cam.targetTexture = null;
					}
				}
                	
				onComplete(rtt);
                Camera.onPostRender = null;
			}
		};
	}
}
