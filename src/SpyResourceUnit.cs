/*
 * Shows one resource: its icon, the amount in the city, and the amount that can be taken.
 */
using proto_structs;
using UnityEngine;

public class SpyResourceUnit : MonoBehaviour
{
	public LoadTexture texItem;
	public UILabel lblInCity;

	public UILabel lblAvailable;

	public void SetData(string itemIco, ulong inCity, ulong available, bool unknown, bool exactly, bool isResource)
	{
        // A non-exact amount gets a "～" prefix and uses the short number format.
        lblInCity.text = (exactly ? string.Empty : "～") + UILabel.FormateNumberText(inCity.ToString(), UILabel.NumShowType.Short);
		// The available amount shows "???" when unknown, and its label is hidden entirely when
		// isResource is true.
		lblAvailable.text = unknown ? "???" : available.ToString();
		lblAvailable.gameObject.SetActive(!isResource);
		texItem.spriteName = itemIco;
	}
}
