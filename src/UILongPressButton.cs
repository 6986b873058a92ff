/*
 * Handles NGUI press messages: pressing records the time, Update then calls OnLongPress(true)
 * every frame once pressAndHoldDelay has passed while held, and release calls it with false.
 */
using UnityEngine;

public class UILongPressButton : MonoBehaviour  {

	public float pressAndHoldDelay = 1f;
	public delegate void OnLongPressHandler(bool isPressed);
	public OnLongPressHandler OnLongPress;
	private float mPressTime = 0;
	
	void OnPress (bool isPressed) {
		if (isPressed) {
			mPressTime = RealTime.time;
		}
		else {
			// Zero means not pressed and stops Update from firing.
			mPressTime = 0;
			OnLongPress (false);
		}
	}
	
	void Update () {
		if (mPressTime != 0) {
			if (mPressTime + pressAndHoldDelay > RealTime.time) {
				return;
			}

			OnLongPress (true);
		}
	}
}
