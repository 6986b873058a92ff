/*
 * Shows a general's details: a portrait as a Spine prefab with a texture fallback, the name
 * colored by quality, level, quality badge, recommended troop icon and description, above a
 * scrolling list. The list's first row is a single attribute panel, and every later row is one of
 * the general's combinations drawn by pooled combo items. Row heights are measured before display
 * by filling the attribute panel, or a hidden count-height combo item, with that row's data. The
 * mediator opens the dialog with a General and its final info, swapping in the icon name when it
 * differs from the general name.
 */
using UnityEngine;
using proto_structs;
using System.Collections.Generic;
using System;
using System.Collections;

public class GeneralDetailDialog : GUIDialog {
    //show general's overview
    public LoadTexture img;
    public UILabel introTxt;
    public UISprite generalQuality;
    public UILabel generalName;
    public UILabel generalLevel;
    public UIGrid    recommendIcons;
    public GeneralColor generalColor;
    public GameObject spineRoot;
    public Transform left;
    public Transform right;

    //show tips
    public GameObject recommendArea;
    public UILabel recommendStr;

    public ListView listview;
    public GameObject attributeItem;
    public GeneralDetailAttribute attr;

    //generalcomb
    public GameObject generalCombTemp;
    /// <summary>
    /// Hidden combo item used only to measure combo row heights.
    /// </summary>
    private GameObject generalComboCountItem;
    private GeneralComboTipItem countFucItem;

    bool isInit = false;

    proto_structs.General ge;
    GeneralProxy.GeneralFinalInfo gnInfo;

    public float itemGap = 25f;

    /// <summary>
    /// Combo rows handed back by the list, reused before new ones are instantiated.
    /// </summary>
    Queue<GameObject> objPool = new Queue<GameObject>();

    /// <summary>
    /// Combinations for the current general; list row n shows combos[n - 1].
    /// </summary>
    List<GeneralProxy.GeneralCombInfo> combos = new List<GeneralProxy.GeneralCombInfo>();
    /// <summary>
    /// Name of the Spine resource loaded for the current portrait, or empty when none is loaded;
    /// UnLoadPrefab releases it.
    /// </summary>
    private string mLoadedSpineName = string.Empty;
    public void Init(proto_structs.General ge, GeneralProxy.GeneralFinalInfo generalFinalInfo)
    {
        this.ge = ge;
        
		this.gnInfo = generalFinalInfo;
		// List handlers are installed once; later Init calls reuse them and only reload data.
		if (!isInit) {
			InitList ();
		}

        recommendStr.text = DI18n.T("dialog.general.recommendedtroop");

        //overview
        combos.Clear();
        // Combos must be refreshed before ReloadData below, since the count, height and data
        // handlers all read this list.
        combos.AddRange(App.ProxyMgr.GeneralProxy.GetGeneralComboByName(ge.name));
        string generalKey = generalFinalInfo.name.ToLower();
        // The previous portrait is removed and its resource released before the next one loads.
        Utils.DestroyAllChildren(spineRoot);
        UnLoadPrefab();
        string spineName = "Spine_" + generalFinalInfo.avatar;
        // The load reports through the callback: a null result falls back to the avatar texture;
        // otherwise the texture is hidden and the loaded name is kept for unloading.
        Utils.AddPrefab(this, spineName, spineRoot, new Vector3(0, 0, 0), (spine) =>
        {
            if (spine == null)
            {
                img.spriteName = "gnr_tex_"+ generalFinalInfo.avatar;
                img.gameObject.SetActive(true);
            }
            else
            {
                img.gameObject.SetActive(false);
                mLoadedSpineName = spineName;
            }
        },true);
        introTxt.text = DI18n.T("general." + generalKey + ".desc");
        generalName.text = DI18n.T("general." + generalKey + ".name");
        generalName.color = generalColor.GetGeneralColor(generalFinalInfo.quality);
        generalLevel.text = DI18n.T("common.level")+" " + ge.level;
        generalQuality.spriteName = "general_quality" + generalFinalInfo.quality;
        recommendIcons.GetChild(0).GetComponent<UISprite>().spriteName = "icon_"+ generalFinalInfo.recommendedTroop;

        //attibute
        listview.ResetPosition();
        listview.ReloadData();
    }

	public void ShowOpenAnimation() {
        App.TaskMgr.Exec(OpenAnimation());
	}

	private IEnumerator OpenAnimation() {
		yield break;
	}



    void OnDestroy()
    {
        UnLoadPrefab();
    }

    void UnLoadPrefab()
    {
        // Only a recorded successful load is released; the name is cleared either way, so a second
        // call does nothing.
        if (!string.IsNullOrEmpty(mLoadedSpineName))
        {
            App.ResMgr.Unload(mLoadedSpineName, typeof(GameObject));
        }
        mLoadedSpineName = string.Empty;
    }

    void InitList()
    {
        if (this.generalComboCountItem == null)
        {
            generalComboCountItem = (GameObject)GameObject.Instantiate(generalCombTemp);
            gameObject.AddChildAndReset(generalComboCountItem, true, true);
            countFucItem = generalComboCountItem.GetComponent<GeneralComboTipItem>();
            // Count-height mode makes its SetData skip icons, so measuring a row builds only the
            // labels that fix the height.
            countFucItem.SetCountHeight(true);
            this.generalComboCountItem.SetActive(false);//do not delete
        }

        listview.getItemHandler = (index) =>
        {
            GameObject item = null;
            // Row 0 always reuses the single attribute object instead of a pooled item.
            if (index == 0)
            {
                item = attributeItem;
                item.SetActive(true);
                return item;
            }
            if (objPool.Count > 0)
            {
                item = objPool.Dequeue();
            }
            else
            {
                item = (GameObject)GameObject.Instantiate(generalCombTemp);
            }
            item.SetActive(true);
            return item;
        };

        listview.updateItemDataHandler = (item, index) =>
        {
            if (index == 0)
            {
                attr.SetData(this.ge, this.gnInfo, true);
            }
            else
            {
                var tip = item.GetComponent<GeneralComboTipItem>();
                tip.SetData(combos[index - 1]);
            }
        };

        listview.returnItemHandler = (item, index) =>
        {
            // The attribute object is only hidden, while combo items go back to the pool for
            // reuse.
            if (index == 0)
            {
                item.SetActive(false);
            }
            else
            {
                item.SetActive(false);
                objPool.Enqueue(item);
            }
        };

        listview.getItemCountHandler = () =>
        {
            // One attribute row plus one row per combo; with no combos the list has a single row.
            return combos.Count + 1;
        };

        listview.getItemHeightHandler = (index) =>
        {
            float height = 0;
            if (index == 0)
            {
                // Heights come from running SetData on the attribute panel or the hidden combo
                // item, then adding itemGap. For example, a combo background of 173 gives a row
                // height of 198 with the default gap of 25.
                attr.SetData(this.ge, this.gnInfo, true);
                return attr.GetHeight() + itemGap;
            }
            GeneralProxy.GeneralCombInfo info = combos[index - 1];
            countFucItem.SetData(info);
            return countFucItem.GetHeight() + itemGap;
        };
        isInit = true;
    }
}

public class GeneralDetailMediator : Mediator<GeneralDetailDialog>
{
    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    public override void OnOpen(object param)
    {
        // param must be a General; the cast throws otherwise.
        var p = (proto_structs.General)param;
        GeneralProxy.GeneralFinalInfo generalFinalInfo = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(p.name);
        GDSKit.general_stats generalInfo = GDSKit.general_stats.GetInstance(p.name);
        // When the icon name differs from the general's name, a new info object carries the icon
        // name, so the dialog's text keys are looked up under the icon name. Avatar, quality,
        // troop and skills are taken from the general's own info.
        if (generalInfo.general_name != generalInfo.general_icon)
        {
            GeneralProxy.GeneralFinalInfo m_GeneralFinalInfo = new GeneralProxy.GeneralFinalInfo();
            m_GeneralFinalInfo.name = generalInfo.general_icon;
            m_GeneralFinalInfo.avatar = generalFinalInfo.avatar;
            m_GeneralFinalInfo.quality = generalFinalInfo.quality;
            m_GeneralFinalInfo.recommendedTroop = generalFinalInfo.recommendedTroop;
            m_GeneralFinalInfo.skills = generalFinalInfo.skills;
            View.Init(p, m_GeneralFinalInfo);
        }
        else
        {
            View.Init(p, generalFinalInfo);
        }
    }

    public override void OnOpened()
    {
        // Runs after the dialog is open, once OnOpen has filled the view through Init.
        View.ShowOpenAnimation();
    }
}
