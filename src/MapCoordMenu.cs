/*
 * Shows the map's x and y coordinates and forwards search-button clicks to whatever handler
 * hdlBtnSearchClicked holds.
 */
using System;
using UnityEngine;

using proto_structs;

public class MapCoordMenu : MonoBehaviour
{
	public Action hdlBtnSearchClicked;

	public GameObject root;
	public UILabel lblXValue;
	public UILabel lblYValue;

	public void SetData (Coord coord)
	{
		lblXValue.text = coord.x.ToString ();
		lblYValue.text = coord.y.ToString ();
	}

	public void SetActive (bool active)
	{
		root.SetActive (active);
	}

	public void OnBtnSearchClicked ()
	{
		// A click with no handler set does nothing.
		if (hdlBtnSearchClicked != null)
			hdlBtnSearchClicked ();
	}
}
