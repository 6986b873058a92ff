/*
 * Keeps scaledSprite sized to the GUIAnchor on this object by converting the anchor's size through
 * the sprite's local scale whenever the size changes.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ScaledSpriteContainer : MonoBehaviour
{
	GUIAnchor													_containerAnchor;
	public UISprite												scaledSprite;

	private void Start ()
	{
		Attach ();
	}

	void Attach ()
	{
		_containerAnchor = gameObject.GetOrAddComponent<GUIAnchor> ();
		_containerAnchor.sizeChangedHandler += OnAnchorSizeChanged;
	}

	void OnDestroy ()
	{
		if (_containerAnchor != null)
		{
			// Unsubscribes so the anchor no longer calls into a destroyed component.
			_containerAnchor.sizeChangedHandler -= OnAnchorSizeChanged;
		}
	}

	void OnAnchorSizeChanged (Vector2 size)
	{
		var localScaleX = scaledSprite.transform.localScale.x;
		scaledSprite.width = (int) (size.x / localScaleX);
		// Both axes use the x scale: size (200,100) with scale x 2 gives a 100×50 sprite.
		scaledSprite.height = (int) (size.y / localScaleX);
	}

}
