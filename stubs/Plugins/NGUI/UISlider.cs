// Stand-in for NGUI's UISlider: a progress bar the player can set; same value and onChange. As in NGUI, a press
// or a drag on it sets the value from where the finger is along its foreground (a tap on its middle: half).
using UnityEngine;

public class UISlider : UIProgressBar
{
	void OnPress(bool pressed) { if (pressed) SetFromTouch(Touch()); }

	void OnDrag(Vector2 delta) { SetFromTouch(Touch() + delta); }

	static Vector2 Touch() { return UICamera.currentTouch != null ? UICamera.currentTouch.pos : UICamera.lastTouchPosition; }

	void SetFromTouch(Vector2 touch)
	{
		if (mFG == null) return;
		Vector3[] c = mFG.worldCorners;
		Camera cam = UICamera.currentCamera;
		Vector3 a = cam != null ? cam.WorldToScreenPoint(c[0]) : c[0], b = cam != null ? cam.WorldToScreenPoint(c[2]) : c[2];
		bool across = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
		float from = across ? a.x : a.y, to = across ? b.x : b.y, at = across ? touch.x : touch.y;
		if (to == from) return;
		float v = (at - from) / (to - from);
		value = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom ? 1f - v : v;
	}
}
