/*
 * Lays out one general-combination entry: a row of member general icons, greyed when not owned,
 * plus the combo name and icon and a stack of effect description labels, then sizes the background
 * to fit. SetData first recycles the previous labels and destroys the previous icons. It then
 * writes active effects in the active color and inactive ones in the inactive color followed by
 * their unlock condition, placing each label under the one before it. GetHeight reports the
 * background height and caches it until SetData or SetDirty marks it stale. In count-height mode
 * the icons and name are skipped, so the same object can measure entries without showing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GeneralComboTipItem : MonoBehaviour {
 
	public UISprite sprBG;
	public UILabel lbComboName;
    public UILabel lbTipTemp;
    public GameObject generalDropitemTemp;
	public UISprite sprComboIcon;

    public GameObject tipContentRoot;
    public GameObject generalRoot;
    public float gneralIconWidth = 90f;
    public float tipGap = 5f;
    public float generalIconScale = 0.6f;
    public Color activeEffectColor = Color.green;
    public Color inactiveEffectColor = Color.grey;
    public Color unLockTipColor = Color.red;
    public Color greyIconColor = Color.grey;

    /// <summary>
    /// Labels currently shown, in top-to-bottom order; the last one anchors the next label's
    /// position and the background sizing.
    /// </summary>
    List<UILabel> tipLabCache = new List<UILabel>();
    /// <summary>
    /// Member icons created by the current SetData; their objects are destroyed through generalRoot
    /// in CollectObj.
    /// </summary>
    List<GameObject> dropList = new List<GameObject>();
	public bool canClick = true;

    /// <summary>
    /// Cached background height, returned by GetHeight while isDirty is false.
    /// </summary>
    float height;
    bool isDirty = true;

    /// <summary>
    /// Hidden labels from earlier SetData calls, reused before any new clone is instantiated.
    /// </summary>
    Queue<UILabel> tipPool = new Queue<UILabel>();
    /// <summary>
    /// Set through SetCountHeight; when true, SetData skips the icons and combo name and builds
    /// only the labels that decide the height.
    /// </summary>
    private bool _countHeightMode;
    const string percent_char = "%";
    public void SetData(GeneralProxy.GeneralCombInfo comboInfo)
    {
        if (comboInfo == null)
        {
            return;
        }
        // Marks the cached height stale so the next GetHeight reads the new background height.
        isDirty = true;

        // Must run before the loops below: it empties tipLabCache, so the first new label is
        // placed at y 0 instead of under the previous call's labels.
        CollectObj();
        // The template only supplies look and width for clones and stays hidden.
        lbTipTemp.gameObject.SetActive(false);

		sprComboIcon.spriteName = "combo_" + comboInfo.gds.general_composition_icon;
		if (!_countHeightMode) {
			for (int i = 0; i < comboInfo.gds.composition_general_condition.Count; i++) {
				string generalKey = comboInfo.gds.composition_general_condition [i];
				DropItemVO itemData = new DropItemVO (DropItemVO.DropType.GENERAL);
				itemData.mGeneralInfo.name = generalKey;
				itemData.isShowName = false;
				itemData.isShowCount = false;
				GDSKit.general_stats generalGds = App.GDSMgr.Getgeneral_stats (generalKey);
				// A key missing from the stats table yields quality 0.
				itemData.quality = generalGds != null ? generalGds.general_quality : 0;
				GameObject generalRootItem = null;
				generalRootItem = (GameObject)GameObject.Instantiate (generalDropitemTemp);
				DropItem c = generalRootItem.GetComponent<DropItem> ();
				c.SetData (itemData);
				Utils.AddChild (this.generalRoot, generalRootItem, true, true);
				generalRootItem.SetActive (true);
				// When clicks are disabled, the icon's collider is turned off so it takes no
				// input.
				if (!canClick) {
					generalRootItem.GetComponent<BoxCollider>().enabled = false;
				}
				generalRootItem.transform.localScale = Vector3.one * generalIconScale;
				generalRootItem.transform.localPosition = GetGeneralPos (i, comboInfo.gds.composition_general_condition.Count);
				// Members absent from had_generals are drawn grey.
				bool isGray = !(comboInfo.had_generals.Contains (generalKey));
				ResetDropItemColor (generalRootItem, isGray);
				dropList.Add (generalRootItem);
			}
			lbComboName.text = DI18n.T ("general_combo." + comboInfo.gds.general_composition_name + ".name");
		}
        int maxTipLabHeight = 0;
        var extraParamDic = new Dictionary<string, object>();
        float tipOriginX = lbTipTemp.transform.localPosition.x;
        for (int i = 0; i < comboInfo.activeEffect.Count; i++)
        {
            var gemEffect = comboInfo.activeEffect[i];

            // The description key index is the position within the active list; the inactive loop
            // below continues the index after the active effects.
            string descKey = "general_combo." + comboInfo.gds.general_composition_name + ".desc" + i;
            extraParamDic.Clear();
            // Each buff fills a placeholder numbered by its position j, with its value written as
            // a percentage: buff_value 0.15 becomes 15 followed by the percent sign. A buff
            // missing from the table adds no entry for that j.
            for (int j = 0; j < gemEffect.buffIds.Count; j++)
            {
                int buffId = gemEffect.buffIds[j];
                var buffInfo = GDSKit.buff_table.GetInstance(buffId);
                if (buffInfo != null)
                {
                    string key = "this_combo_effect_num" + j;
                    extraParamDic.Add(key, buffInfo.buff_value * 100 + percent_char);
                }
            }
            string effectS = DI18n.T(descKey, extraParamDic);

            UILabel tipLab = null;
            // Pooled labels are reused first; a new clone is made only when the pool is empty.
            if (tipPool.Count > 0)
            {
                tipLab = tipPool.Dequeue();
                tipLab.gameObject.SetActive(true);
            }
            else
            {
                tipLab = AddTipLb(lbTipTemp);
            }
            tipLab.gameObject.SetActive(true);
            // Wraps the text in NGUI color markup; [-] closes the color so text after it is
            // unaffected.
            effectS = Utils.Color2NGUIPrefix(activeEffectColor) + effectS + "[-]";
            tipLab.text = effectS;

            UILabel preLb = null;
            if (tipLabCache.Count > 0)
            {
                preLb = tipLabCache[tipLabCache.Count - 1];
            }
            // The first label goes to y 0; each later one sits below the previous label by that
            // label's height plus tipGap.
            float effectY = CountLbYPos(preLb);
            tipLab.transform.localPosition = new Vector3(tipOriginX, effectY);
            tipLabCache.Add(tipLab);
        }

        for (int i = 0; i < comboInfo.inactiveEffect.Count; i++)
        {
            var gemEffect = comboInfo.inactiveEffect[i];
            string descKey = "general_combo." + comboInfo.gds.general_composition_name + ".desc" + (comboInfo.activeEffect.Count + i);
            extraParamDic.Clear();
            for (int j = 0; j < gemEffect.buffIds.Count; j++)
            {
                int buffId = gemEffect.buffIds[j];
                var buffInfo = GDSKit.buff_table.GetInstance(buffId);
                if (buffInfo != null)
                {
                    string key = "this_combo_effect_num" + j;
                    extraParamDic.Add(key, buffInfo.buff_value * 100 + percent_char);
                }
            }
            string effectS = DI18n.T(descKey, extraParamDic);

            UILabel tipLab = null;
            if (tipPool.Count > 0)
            {
                tipLab = tipPool.Dequeue();
                tipLab.gameObject.SetActive(true);
            }
            else
            {
                tipLab = AddTipLb(lbTipTemp);
            }
            tipLab.gameObject.SetActive(true);
            effectS = Utils.Color2NGUIPrefix(inactiveEffectColor) + effectS + "[-]";

            // The unlock line is picked by the effect's cond_type and receives need_condition as
            // its placeholder value, reusing the cleared dictionary.
            string unlockEffect = "unlock_effect.general_combo.desc" + gemEffect.cond_type;
            extraParamDic.Clear();
            extraParamDic.Add("this_combo_effect_condition", gemEffect.need_condition);
            string unlockEffectS = Utils.Color2NGUIPrefix(unLockTipColor) + DI18n.T(unlockEffect, extraParamDic) + "[-]";

            // Effect text and unlock requirement share one label, separated by two spaces.
            tipLab.text = effectS + "  " + unlockEffectS;

            UILabel preLb = null;
            if (tipLabCache.Count > 0)
            {
                preLb = tipLabCache[tipLabCache.Count - 1];
            }

            float effectY = CountLbYPos(preLb);
            tipLab.transform.localPosition = new Vector3(tipOriginX, effectY);
            tipLabCache.Add(tipLab);
        }

        // lastLabYPos is the bottom edge of the last label in tipContentRoot's space, or 0 when
        // there are no effects.
        float lastLabYPos = 0;
        if (tipLabCache.Count > 0)
        {
            var endLab = tipLabCache[tipLabCache.Count - 1];
            lastLabYPos = endLab.transform.localPosition.y - endLab.height;
        }
        // The background spans from this object's origin to the last label's bottom, plus 8. With
        // tipContentRoot at y -100 and a last label at y -35 of height 30, the height is |-100 -
        // 65| + 8 = 173.
        sprBG.height = (int)(Mathf.Abs(this.tipContentRoot.transform.localPosition.y + lastLabYPos) + 8);
	} 

	public void SetDirty()
	{
		isDirty = true;
	}

	/// <summary>
	/// Reads sprBG.height once per dirty period; if sprBG is null, the old value is returned and
	/// the flag stays set.
	/// </summary>
	public float GetHeight()
	{
		if(!isDirty)
		{
			return height;
		}
        if (sprBG != null)
        {
            height = sprBG.height;
            isDirty = false;
        }
        return height;
	}

	/// <summary>
	/// Recolors every active UISprite under the icon to greyIconColor; when isGray is false it
	/// returns at once, so owned members keep their sprite colors.
	/// </summary>
	void ResetDropItemColor(GameObject dropItem, bool isGray = false)
	{
		if (!isGray)
		{
			return;
		}
		var boxColliders = dropItem.GetComponentsInChildren<UISprite>();
		if (boxColliders == null)
		{
			return;
		}
		for (int i = 0; i < boxColliders.Length; i++)
		{
			var boxCollider = boxColliders[i];
			if (boxCollider.gameObject.activeInHierarchy)
			{
				boxCollider.color = greyIconColor;
			}
		}
	}

    /// <summary>
    /// union general，get general icon item pos
    /// </summary>
	Vector3 GetGeneralPos(int index, int totalNum)
	{
        // Icons run leftward so the last one sits at x 0: with 3 members and width 90, indexes 0,
        // 1 and 2 land at -180, -90 and 0.
        float offsetX = -(totalNum - index - 1) * gneralIconWidth;
		return new Vector3(offsetX, 0, 0);
	}

	UILabel AddTipLb(UILabel prefab)
	{
		// Clones lbTipTemp under tipContentRoot with a top-left pivot, so localPosition is the
		// label's top-left corner and its height grows downward as text wraps at the template's
		// width. CountLbYPos and the background sizing rely on that.
		var lb = (UILabel)GameObject.Instantiate(lbTipTemp);
		lb.transform.parent = tipContentRoot.transform;
        lb.transform.localScale = Vector3.one;
        lb.pivot = UIWidget.Pivot.TopLeft;
        lb.alignment = NGUIText.Alignment.Left;
        lb.ambigiousFont = lbTipTemp.ambigiousFont;
        lb.fontSize = 30;
        lb.overflowMethod = UILabel.Overflow.ResizeHeight;
        lb.width = lbTipTemp.width;
        return lb; 
	}

    /// <summary>
    /// pool logic
    /// </summary>
    void CollectObj()
    {
        // Hides and pools every shown label, then destroys all member icons, so SetData rebuilds
        // from empty.
        for (int i = 0; i < tipLabCache.Count; i++)
        {
            UILabel tipLab = tipLabCache[i];
            tipLab.gameObject.SetActive(false);
            tipPool.Enqueue(tipLab);
        }
        tipLabCache.Clear();
        Utils.DestroyAllChildren(this.generalRoot);
        dropList.Clear();
    }


    /// <summary>
    /// Example: a previous label at y -35 with height 30 and tipGap 5 gives -70.
    /// </summary>
    float CountLbYPos(UILabel preLb)
    {
        if (preLb == null)
        {
            return 0;
        }
        float originY = preLb.transform.localPosition.y;
        originY -= preLb.height;
        originY -= tipGap;
        return originY;
    }

    void OnDestroy()
    {
        tipLabCache.Clear();
        dropList.Clear();
        tipPool.Clear();
    }

    public void SetCountHeight(bool status)
    {
        // Turns count-height mode on for this item.
        _countHeightMode = true;
    }
}
