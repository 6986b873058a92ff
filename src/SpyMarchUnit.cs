/*
 * Shows one troop slot in three visual states: unknown, empty, or known with a general and troop.
 * SetUnknown and SetEmpty switch which of the three child objects is active. SetData shows the
 * known state and builds the general and troop items on first use, then reuses them.
 */
using proto_structs;
using UnityEngine;

public class SpyMarchUnit : MonoBehaviour
{
	public UILabel lblTroopCount;
	public GameObject gnrAnchor;
	public GameObject troopAnchor;

	public GameObject goUnknown;
	public GameObject goKnown;
	public GameObject goEmpty;

	public GeneralItem gnrItemTemplate;
	public TroopItem troopItemTemplate;

	[HideInInspector]
	public GeneralItem gnrItem;
	[HideInInspector]
	public TroopItem troopItem;

	private proto_structs.General _general;


	public void SetUnknown(bool unknown)
	{
		goUnknown.SetActive(unknown);
		goKnown.SetActive(!unknown);
		// The empty state is always cleared here, so SetEmpty must be called after SetUnknown if
		// both are used.
		goEmpty.SetActive(false);
	}

	public void SetEmpty()
	{
		goUnknown.SetActive(false);
		goKnown.SetActive(false);
		goEmpty.SetActive(true);
	} 

	public void SetData(proto_structs.General gnr)
	{
		SetUnknown(false);

		_general = gnr;

		if (gnrItem == null)
		{
			var gnrObj = Utils.AddPrefab(gnrItemTemplate.gameObject, gnrAnchor);
			gnrItem = gnrObj.GetComponent<GeneralItem>();
			// The handler reads _general when clicked, so it uses the general from the latest
			// SetData. It copies only its name and level into the new object for the detail
			// dialog.
			gnrItem.onClickHdl = delegate(General general)
			{
				General gen = new General ();
				gen.name = _general.name;
				gen.level = _general.level;
				App.GUIMgr.OpenDialog (GUIDialogId.GeneralDetail, gen);
			};
		}

		gnrItem.SetData(_general, true);

		if (troopItem == null)
		{
			var troopObj = Utils.AddPrefab(troopItemTemplate.gameObject, troopAnchor);
			troopItem = troopObj.GetComponent<TroopItem>();
		}

		troopItem.SetData(_general.unitType, _general.unitLevel);
		// The quantity is shown as a raw integer with no number formatting.
		lblTroopCount.text = _general.unitQty.ToString();
	}
}
