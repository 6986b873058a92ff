/*
 * Shows its tooltip text while the button is held and hides it on release.
 */
using UnityEngine;

public class TooltipBtn : MonoBehaviour 
{
	public Tooltip tooltip;
	public string msg;
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(gameObject).onPress = OnPressBtn;
	}

	void	OnPressBtn(GameObject go, bool isPressed)
	{
		if(isPressed)
			tooltip.ShowTooltip(msg);
		else
			tooltip.HideTooltip();
	}
}
