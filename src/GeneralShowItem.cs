/*
 * Shows a featured general's head icon, named from the lowercased name, with a quality-coloured
 * frame, and keeps the name for later lookups.
 */
using UnityEngine;
using proto_structs;

public class GeneralShowItem : MonoBehaviour
{

	public UISprite generalHead;
	public UISprite generalFrame;
	public string generalName;

	public void SetData(string gName, int quality)
	{
		this.generalName = gName;
		this.generalHead.spriteName = "gnr_icon_" + this.generalName.ToLower();
		this.generalFrame.color = Utils.getQualityColor(quality);
	}

}
