/*
 * Shows one of two sprite names on toggleImg depending on the state; assigning curState switches
 * the sprite at once.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {

	public UISprite toggleImg;
	public string image_on;
	public string image_off;

	public enum TOGGLE_STATE
	{
		ON,
		OFF,
	};
	/// <summary>
	/// The sprite is not touched until curState is first assigned.
	/// </summary>
	private TOGGLE_STATE _curState = TOGGLE_STATE.OFF;
	public TOGGLE_STATE curState {get { return _curState; } set{ _curState = value; resetSprite();}}

	private void resetSprite()
	{
		if (_curState == TOGGLE_STATE.ON) {
			toggleImg.spriteName = image_on;
		} else {
			toggleImg.spriteName = image_off;
		}
	}
}
