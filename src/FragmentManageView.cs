/*
 * Drives the fragment management screen. On Start it localizes the static labels. SetGridData
 * passes fragment entries to the grid and switches between the content panels and the blank-state
 * labels. SetDisplayData shows the selected general either as a Spine prefab or as a fallback
 * texture, and SetCompositeData hands the composite data to the composite panel. The name of the
 * loaded Spine prefab is kept so that UnLoadPrefab can release it when a new general is shown and
 * when the view is destroyed. PlayCompositeEffect restarts the compose particles and animation,
 * and OnDisable stops both.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragmentManageView : GUIView
{
    public UILabel lblBlankGrid;
    public UILabel lblBlankInfo;
    public UILabel lblAlreadyHave;
    public UISprite sprBgAlreadyHave;
    public GameObject boardAlreadyHave;
    public UILabel lblBtnComposite;
    public UILabel lblCompositeDesc;
    public FragmentGrid fragmentGrid;
    public FragmentComposite fragmentComposite;
    public GeneralColor generalColor;

    public GameObject displayRoot;
    public UILabel lblGeneralName;
    public UISprite sprQuality;
    public LoadTexture texGeneral;
    public GameObject spineRoot;
    /// <summary>
    /// Semi-transparent tint for a general who is not owned yet. The fallback texture always uses
    /// this tint, whatever the ownership.
    /// </summary>
    public Color fragmentGeneralColor = new Color(1f, 1f, 1f, 0.55f);
    private static Color completeGeneralColor = new Color(1f, 1f, 1f, 1f);

    public GameObject compositeEffect;
    public Animator composeAnimator;
    public AnimatorObserver composeAnimatorObserver;

    /// <summary>
    /// Resource name of the Spine prefab now under spineRoot. An empty value means there is nothing
    /// to unload.
    /// </summary>
    private string mLoadedSpineName = string.Empty;

    private void Start()
    {
        lblAlreadyHave.text = DI18n.T("dialog.general.composite.alreadyhave");
        lblCompositeDesc.text = DI18n.T("dialog.general.composite.title");
        lblBtnComposite.text = DI18n.T("button.composite");
        lblBlankGrid.text = DI18n.T("dialog.general.no.pieces");
        lblBlankInfo.text = DI18n.T("dialog.general.no.select.general");
    }

    public void Init()
    {
        fragmentGrid.needUpgradeFlag = true;
        fragmentGrid.Init();
    }

    public void SetGridData(List<FragmentGridItem.FragmentVO> vos, bool isGetGeneral = false)
    {
        // When isGetGeneral is true, the display and composite panels keep their current
        // visibility; only the blank labels and the grid contents change.
        if (!isGetGeneral)
        {
            Utils.SetActive(displayRoot, vos.Count > 0);
            Utils.SetActive(fragmentComposite.gameObject, vos.Count > 0);
        }

        // Both blank-state labels show only for an empty list, the opposite of the panels above.
        Utils.SetActive(lblBlankGrid.gameObject, vos.Count <= 0);
        Utils.SetActive(lblBlankInfo.gameObject, vos.Count <= 0);

        fragmentGrid.SetData(vos);
    }

    public void SetDisplayData(GDSKit.general_stats gds, FragmentComposite.CompositeVO vo)
    {
        // The lower-cased icon name builds both resource names. For example, icon "Abc" gives
        // prefab "Spine_abc" and fallback sprite "gnr_tex_abc".
        string avatar = gds.general_icon.ToLower();
        // Old children are destroyed and the previous prefab is unloaded before the new load
        // starts. This keeps only one model under spineRoot, and mLoadedSpineName tracks it.
        Utils.DestroyAllChildren(spineRoot);
        UnLoadPrefab();
        string prefabName = "Spine_" + avatar;
        Utils.AddPrefab(this, prefabName, spineRoot, Vector3.zero, (spine) =>
        {
            // A null result means no Spine prefab was loaded, so the static texture is shown
            // instead.
            if (spine == null)
            {
                texGeneral.spriteName = "gnr_tex_" + avatar;
                Utils.SetActive(texGeneral.gameObject, true);
                texGeneral.color = fragmentGeneralColor;
            }
            else
            {
                // The name is recorded only when loading succeeds, so UnLoadPrefab releases
                // nothing when the fallback texture was used.
                mLoadedSpineName = prefabName;
                Utils.ModifySkeletonColor(spine, vo.generalAlreadyExist ? completeGeneralColor : fragmentGeneralColor);
                Utils.SetActive(texGeneral.gameObject, false);
            }
        });


        sprQuality.spriteName = "general_quality" + gds.general_quality;

        // Quality is 1-based: quality 3 picks colors[2].
        lblGeneralName.color = generalColor.colors[gds.general_quality - 1];
        lblGeneralName.text = DI18n.T("general." + gds.general_name + ".name");
        // Marking the anchor dirty makes it recompute the layout after the name text changes.
        lblGeneralName.GetComponent<GUIAnchor>().SetDirty();

        Utils.SetActive(boardAlreadyHave, vo.generalAlreadyExist);
    }

    public void SetCompositeData(FragmentComposite.CompositeVO vo)
    {
        fragmentComposite.SetData(vo);
    }
    public void PlayCompositeEffect(Color color)
    {
        composeAnimator.enabled = true;
        // Turning the effect off and then on restarts its hierarchy from the beginning, even if it
        // was still playing.
        compositeEffect.SetActive(false);
        compositeEffect.SetActive(true);
        foreach (ParticleSystem particle in compositeEffect.GetComponentsInChildren<ParticleSystem>())
        {
            // Every child particle system gets the given tint before the animation starts.
            particle.startColor = color;
        }
        composeAnimator.Play("ComposeAnimation");
    }

    private void OnDestroy()
    {
        UnLoadPrefab();
    }

    private void UnLoadPrefab()
    {
        if (!string.IsNullOrEmpty(mLoadedSpineName))
        {
            App.ResMgr.Unload(mLoadedSpineName, typeof(GameObject));
        } 
        mLoadedSpineName = string.Empty;
    }

    private void OnDisable()
    {
        // This leaves the animator disabled, which is why PlayCompositeEffect enables it first.
        compositeEffect.SetActive(false);
        composeAnimator.enabled = false;
    }
}
