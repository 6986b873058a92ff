/*
 * Shows a troop type's image, locked state and highlight effects, and owns one TroopItem child.
 * Init must run before SetData, because SetData passes the name and level to that child. The two
 * light effects are child objects found by name and cached after the first lookup.
 */
using UnityEngine;
using System;

public class TroopUnit : MonoBehaviour {
	public LoadTexture img;
	public UISprite sprLocked;
	public string troopName;
	public Color lockedCol;
	public GameObject troopItemParent;
	public int lv;
	public UInt64 count;
	public UInt64 curConfigCount;

	public bool isRecommended;
	public bool isLocked;

	private TroopItem mTroopItem;

	private GameObject normalEffect;
	private GameObject bigEffect;

	public GameObject troopItemTemplate;

	public void Init() {

		if (null == mTroopItem) {
			mTroopItem = Instantiate(troopItemTemplate).GetComponent<TroopItem>();
			Utils.AddChildAndReset(troopItemParent, mTroopItem.gameObject);
		}
	} //~func

	/// <summary>
	/// Releases the "TroopItem" resource by name when this unit is destroyed.
	/// </summary>
	void OnDestroy() {
		// unload the prefab:
		App.ResMgr.Unload("TroopItem", typeof(GameObject));
	}

	public void SetData(string name, int troopLv, UInt64 troopCount) {
		// The sprite name is the troop name plus its level; for example, "archer" at level 3 gives
		// "archer_3".
		img.spriteName = name + "_" + troopLv;
		troopName = name; lv = troopLv;
		count = troopCount;

		img.MarkAsChanged();

		// SetData clears the recommended flag but leaves isLocked as it was.
		isRecommended = false;

		mTroopItem.SetData(name, troopLv);
	} // ~func

	public void SetLocked() {
		isLocked = true;
		sprLocked.gameObject.SetActive(true);

		img.color = lockedCol;
	}//~func


	/// <summary>
	/// Looked up once by the child name "bgLight" and then cached.
	/// </summary>
	private GameObject NormalLightEffect {
		get {
			if (null == this.normalEffect) {
				this.normalEffect = this.transform.FindChild("bgLight").gameObject;
			}

			return this.normalEffect;
		}
	}

	/// <summary>
	/// Looked up once by the child name "bgLight_tuijian" and then cached.
	/// </summary>
	private GameObject BigLightEffect {
		get {
			if (null == this.bigEffect) {
				this.bigEffect = this.transform.FindChild("bgLight_tuijian").gameObject;
			}

			return this.bigEffect;
		}
	}


	public void ShowNoralEffect(bool st) {
		var e = NormalLightEffect;
		if (e != null) {
			e.SetActive(st);
		}
	}

	public void ShowBigEffect(bool st) {
		var e = BigLightEffect;
		if (e != null) {
			e.SetActive(st);
		}
	}
}//~class
