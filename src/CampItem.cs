/*
 * Camp choice tile. SetData stores the camp and picks the sprite and name from the camp type. In
 * the disabled state it also tints the sprite, hides the recommended effect, shows the lock flag
 * and turns off the collider. OnClick passes the stored camp to selectCampHandler.
 */
using UnityEngine;
using System;
using proto_structs;

public class CampItem : MonoBehaviour
{
	public UISprite sprCamp;
	public UILabel lblCampName;
	public GameObject goRecommended;
	public System.Action<CampStatus> selectCampHandler;
	public Color disabledColor;
	public GameObject goDisabledFlag;
	public UILabel lblDisabled;

	private CampStatus _camp;
	private bool _disabled;

	public void SetData(CampStatus camp, bool ignoreRecommended = false, bool disabled = false)
	{
		_camp = camp;
		_disabled = disabled;
		// For example, campType 2 uses the sprite "login_camp2".
		sprCamp.spriteName = "login_camp" + (int)camp.campType;
		if (_disabled)
		{
			sprCamp.color = disabledColor;
			lblDisabled.text = DI18n.T("dialog.campselect.locked");
		}

		lblCampName.text = GetCampName();

		// The effect prefab is created only while goRecommended has no children, so repeated
		// SetData calls don't stack copies; a load error is ignored.
		if (goRecommended.transform.childCount == 0)
		{
			App.ResMgr.LoadAsync<GameObject>(this, "EF_xuanzezhenying_" + (int)camp.campType, (GameObject obj) =>
	            {
	                var go = Instantiate(obj) as GameObject;
	                Utils.AddChildAndReset(goRecommended, go);
	            }, (string error) =>
	            {
	            });
		}
		goRecommended.SetActive(!_disabled);
		if (goDisabledFlag != null)
		{
			goDisabledFlag.SetActive(disabled);
		}
		// With the collider off, a locked tile stops receiving clicks.
		GetComponent<BoxCollider>().enabled = !_disabled;
	}

	public void OnClick()
	{
		if (selectCampHandler != null)
		{
			selectCampHandler(_camp);
		}
	}

	private string GetCampName()
	{
		return DI18n.T("common.camp" + (int)_camp.campType);
	}
}
