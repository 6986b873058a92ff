/*
 * A sprite whose pixel size follows one side of the widget, so the other side keeps the sprite's
 * proportion when resized.
 */
using UnityEngine;


/// <summary>
/// 可变化的Sprite
/// 作用于缩放时，长宽不变
/// </summary>
public class ScalableSprite : UISprite
{
	public enum ScalableType
	{
		None,
		KeepHorizontalRadian,
		KeepVerticalRadian
	}

	public ScalableType scalableType;

	public override float pixelSize {
		get {
			var origPixelSize = base.pixelSize;

			if (mSprite != null) {
				if (scalableType == ScalableType.KeepHorizontalRadian) {
					// Widget height 60 over sprite height 30 gives pixel size 2.
					origPixelSize = (float)mHeight / (float)mSprite.height;
				} else if (scalableType == ScalableType.KeepVerticalRadian) {
					origPixelSize = (float)mWidth / (float)mSprite.width;
				}
			}

			return origPixelSize;
		}
	}
}
