/*
 * Shows one unit group in a battle summary: the commander and troop items, the starting count and
 * the count lost, on an attack or defence background. The commander and troop items are created
 * from templates on first use and reused by later SetData calls. A null orgInfo or hurtInfo hides
 * the contents instead.
 */
using System;
using UnityEngine;
using GDSKit;
using proto_structs;
using common;

public class UnitGroupItem : MonoBehaviour {
	GeneralItem generalItem;
	TroopItem troopItem;
	proto_structs.UnitGroupInfo clickOrgInfo;

	public GameObject generalItemAnchor;
	public GameObject troopItemAnchor;

	public UILabel lblLost;
	public UILabel lblFight;

	public UISprite sprBg;

	public Color colAttackTroopBg;
	public Color colDefenceTroopBg;

	public Color colAttackBg;
	public Color colDefenceBg;

	public GameObject troopItemTemplate;
	public GameObject generalItemTemplate;


	public void SetData(proto_structs.UnitGroupInfo orgInfo, proto_structs.UnitGroupInfo hurtInfo, bool isAttack, bool isShowBg) {

		// The background colour is set before the null check, so it also applies when the contents
		// are hidden.
		sprBg.color = isAttack ? colAttackBg : colDefenceBg;
		Utils.SetActive(sprBg.gameObject, isShowBg);

		if(orgInfo == null || hurtInfo == null) {
			//shield
			troopItemAnchor.SetActive(false);
			generalItemAnchor.SetActive(false);
			lblLost.gameObject.SetActive(false);
			lblFight.gameObject.SetActive(false);
			return;
		}

		troopItemAnchor.SetActive(true);
		generalItemAnchor.SetActive(true);
		lblLost.gameObject.SetActive(true);
		lblFight.gameObject.SetActive(true);

		clickOrgInfo = orgInfo;
		if (generalItem == null) {
			GameObject go = GameObject.Instantiate(generalItemTemplate) as GameObject;
			Utils.AddChildAndReset (generalItemAnchor, go, true, true);
			go.transform.localScale = new Vector3 (0.65f, 0.65f, 0.65f);
			generalItem = go.GetComponent<GeneralItem> ();
			generalItem.generalStyle = GeneralItem.GeneralStyle.LevelScale;
			// The click handler reads the orgInfo stored by the latest SetData call, so the detail
			// dialog shows the current commander.
			UIEventListener.Get (go).onClick = delegate(GameObject tgo) {
				General general = GeneralProxy.CreateGeneralByUnitGroupInfo (clickOrgInfo);
				App.GUIMgr.OpenDialog (GUIDialogId.GeneralDetail, general);
			};
		}

		if (troopItem == null) {
			GameObject troopItemGo = GameObject.Instantiate(troopItemTemplate) as GameObject;
			troopItem = troopItemGo.GetComponent<TroopItem>();
			Utils.AddChildAndReset(troopItemAnchor, troopItem.gameObject, true, true);
		}
		int general_quality = general_stats.GetInstance(orgInfo.hero_name).general_quality;
		generalItem.SetData (orgInfo.hero_name, orgInfo.hero_level, general_quality, (int)orgInfo.hero_evolve);
		string unit_name = null;
		if(orgInfo.unit_name.StartsWith("pve_")) {
			// Drops the 4-character prefix and the final character: a name of length 11 gives
			// Substring(4, 6), the six characters after the prefix.
			unit_name = orgInfo.unit_name.Substring(4, orgInfo.unit_name.Length - 5);
		}
		else {
			unit_name = orgInfo.unit_name;
		}
		troopItem.SetData(unit_name, orgInfo.unit_level);
		troopItem.SetBgColor(isAttack ? colAttackTroopBg : colDefenceTroopBg);

		// lblFight shows the unit count from orgInfo and lblLost the count from hurtInfo.
		lblFight.text = orgInfo.unit_qty.ToString();
		lblLost.text = hurtInfo.unit_qty.ToString();
	}
}
