// Stand-in for Standard Assets' BlurOptimized image effect (with the screenshot hook the game
// sets): draws nothing; while enabled, it hands a blank screen-sized RenderTexture to the pending
// ScreenShotHandler once, at the end of the next frame.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour
	{
		public Action<RenderTexture> ScreenShotHandler;

		void LateUpdate()
		{
			if (ScreenShotHandler == null)
				return;
			Action<RenderTexture> handler = ScreenShotHandler;
			ScreenShotHandler = null;
			handler(new RenderTexture(Screen.width, Screen.height, 0));
		}
	}
}
