/*
 * Drives the general hall view. OnOpen wires the pages, tabs and grid, then fills the grid from
 * GeneralProxy or requests the list first. The selection is kept as an id and looked up through
 * the proxy on every use, so it always follows the proxy's current record. Each action stores a
 * before-value and sends a request; the matching proxy event then redraws the grid, header and
 * current page, and compares against that value to choose an effect. ShowPage loads the enhance
 * and rebirth pages on first use and switches the page anchors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

/// <summary>
/// Lists the generals from GeneralProxy, shows the selected one and its pages (level up, star
/// enhance/evolve, skills, rebirth, combos), and sends each action to the server through
/// GeneralProxy; the proxy's events redraw the view.
/// </summary>
public class GeneralManageMediator : Mediator<GeneralManageView>
{
    enum Page
    {
        Info,
        Enhance,
        Skill,
        Reborn,
        Combo,
    }

    /// <summary>
    /// The page shown; it stays when another general is selected.
    /// </summary>
    Page _page = Page.Info;
    /// <summary>
    /// Id of the selected general; null when there is none.
    /// </summary>
    string _selectedId;
    // Taken before a request, to tell what changed when the reply arrives.
    int _levelBeforeUpgrade;
    /// <summary>
    /// Evolve count taken before either an enhance or an evolve request.
    /// </summary>
    int _evolveBeforeEnhance;

    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.GeneralsReceived, OnGeneralsChanged);
        AddListener(EventId.GeneralUpgraded, OnGeneralUpgraded);
        AddListener(EventId.GeneralEnhanceUpdated, OnGeneralEnhanced);
        AddListener(EventId.GeneralSkillUpgraded, OnGeneralSkillUpgraded);
        AddListener(EventId.GeneralFragmentUpdated, OnRefreshPage);
        AddListener(EventId.PlayerUpdate, OnRefreshPage);
        // A heartbeat only refreshes the skill point display.
        AddListener(EventId.HeartBeat, OnHeartBeat);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // Must run before the pages below are wired.
        View.Init();

        // The pages are built below the visible area; they are shown by their anchors.
        View.generalInfo.transform.localPosition = Vector3.zero;
        View.generalSkills.transform.localPosition = Vector3.zero;

        View.generalInfo.levelUpItem.lvlUpHdl = OnLevelUp;
        View.generalSkills.generalSkillList.generalSkillUpHandler = OnSkillLevelUp;
        View.generalSkills.generalSkillList.InitListView();
        View.generalSkills.generalSkillPoints.generalSkillPointsBuyHandler = OnBuySkillPoints;
        View.enterSkillHandler = () => ShowPage(Page.Skill);
        View.UpdateCombHandle = () => ShowPage(Page.Combo);

        // All five tabs share OnTabChanged, which acts only on the toggle being turned on.
        EventDelegate.Add(View.tglInfo.onChange, OnTabChanged);
        EventDelegate.Add(View.tglEnhance.onChange, OnTabChanged);
        EventDelegate.Add(View.tglSkill.onChange, OnTabChanged);
        EventDelegate.Add(View.tglReborn.onChange, OnTabChanged);
        EventDelegate.Add(View.tglCombo.onChange, OnTabChanged);

        View.generalGrid.needUpgradeFlag = true;
        View.generalGrid.displayNew = true;
        // A tap on a grid item selects that general.
        View.generalGrid.InitGridView(SelectGeneral);

        // ShowPage is also called directly, so the first page shows even if the toggle raises no
        // change.
        View.tglInfo.value = true;
        ShowPage(Page.Info);

        if (App.ProxyMgr.GeneralProxy.GeneralList == null)
        {
            // Not received yet: the list arrives as GeneralsReceived.
            App.ProxyMgr.GeneralProxy.GetGeneralList();
            // An empty list shows the no-generals labels until GeneralsReceived refills the grid.
            SetGenerals(new List<General>());
        }
        else
        {
            SetGenerals(App.ProxyMgr.GeneralProxy.GetGeneralListForGeneralHall());
        }
    }

    #region List and selection

    /// <summary>
    /// Redraws the grid, switches the no-generals labels and swap buttons, and keeps or picks a
    /// selection.
    /// </summary>
    void SetGenerals(List<General> generals)
    {
        View.generalGrid.SetData(generals);

        bool hasGenerals = generals.Count > 0;
        Utils.SetActive(View.lblNoGenerals.gameObject, !hasGenerals);
        Utils.SetActive(View.lblNoGeneralContent.gameObject, !hasGenerals);
        Utils.SetActive(View.gnrMgrSwapButtons, hasGenerals);

        if (!hasGenerals)
        {
            _selectedId = null;
            // With no generals, every page anchor is hidden.
            ShowPageAnchors(null);
            return;
        }

        // The selection stays on the same general if it is still owned, else the first one.
        General selected = generals.Find(g => g.id == _selectedId);
        // For example, if the selected general has been reborn away, the first one in the list is
        // selected.
        SelectGeneral(selected != null ? selected : generals[0]);
    }

    /// <summary>
    /// Looked up by id on each read; null when nothing is selected or the list has not arrived.
    /// </summary>
    General Selected
    {
        get
        {
            if (string.IsNullOrEmpty(_selectedId) || App.ProxyMgr.GeneralProxy.GeneralList == null)
                return null;
            return App.ProxyMgr.GeneralProxy.GetGeneral(_selectedId);
        }
    }

    void SelectGeneral(General general)
    {
        if (general == null)
            return;

        _selectedId = general.id;

        // A general looked at is no longer new.
        App.ProxyMgr.GeneralProxy.AddOwnedGenerals(general.id);
        // The grid item, if drawn, drops its new mark at once.
        GeneralItem item;
        if (View.generalGrid.activeItems.TryGetValue(general.id, out item))
        {
            item.SetNew(false);
        }

        ShowGeneral(general);
        // Shows the anchor of the page last chosen, then draws it for this general.
        ShowPageAnchors(_page);
        RefreshPage();
    }

    void ShowGeneral(General general)
    {
        // The final info is keyed by the general's name, not its id.
        GeneralProxy.GeneralFinalInfo info = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(general.name);

        View.lblGeneralName.text = DI18n.T("general." + general.name + ".name");
        View.lblGeneralName.color = Utils.getQualityColor(info.quality);
        View.lblGeneralLevel.text = general.level.ToString();
        View.sprGeneralQuality.spriteName = "general_quality" + info.quality;
        View.recTroop.spriteName = "icon_" + info.recommendedTroop;
        View.texGeneral.spriteName = "gnr_tex_" + info.avatar;
        // The stars shown equal the evolve count.
        View.ShowStars(general.evolveTimes);
    }

    #endregion

    #region Pages

    void OnTabChanged()
    {
        UIToggle toggle = UIToggle.current;
        // Only the toggle turned on picks the page.
        if (toggle == null || !toggle.value)
            return;

        if (toggle == View.tglInfo) ShowPage(Page.Info);
        else if (toggle == View.tglEnhance) ShowPage(Page.Enhance);
        else if (toggle == View.tglSkill) ShowPage(Page.Skill);
        else if (toggle == View.tglReborn) ShowPage(Page.Reborn);
        else if (toggle == View.tglCombo) ShowPage(Page.Combo);
    }

    void ShowPage(Page page)
    {
        // Stored even without a selection, so it applies once a general is selected.
        _page = page;

        // The enhance and rebirth pages are built the first time they are shown.
        if (page == Page.Enhance && View.generalEnhancement == null)
        {
            View.LoadGeneralEnhancement(() =>
            {
                View.generalEnhancement.transform.localPosition = Vector3.zero;
                // These handlers are attached inside the load callback, which runs only when the
                // page is still null, so they are not added twice.
                UIEventListener.Get(View.generalEnhancement.btnEnhance.gameObject).onClick += OnEnhance;
                UIEventListener.Get(View.generalEnhancement.btnEvolve.gameObject).onClick += OnEvolve;
            });
        }
        else if (page == Page.Reborn && View.generalReborn == null)
        {
            View.LoadGeneralReborn(() =>
            {
                View.generalReborn.transform.localPosition = Vector3.zero;
                View.generalReborn.rebornHandler = OnReborn;
            });
        }

        // With no selection, all anchors stay hidden.
        ShowPageAnchors(Selected != null ? (Page?)page : null);
        RefreshPage();
    }

    // Only the anchor of the page shown is active; none when no general is selected.
    void ShowPageAnchors(Page? page)
    {
        Utils.SetActive(View.generalInfoAnchor, page == Page.Info);
        Utils.SetActive(View.generalEnhancementAnchor, page == Page.Enhance);
        Utils.SetActive(View.generalSkillsAnchor, page == Page.Skill);
        Utils.SetActive(View.generalRebornAnchor, page == Page.Reborn);
        Utils.SetActive(View.generalComboAnchor, page == Page.Combo);
    }

    void RefreshPage()
    {
        General general = Selected;
        if (general == null)
            return;

        GeneralProxy proxy = App.ProxyMgr.GeneralProxy;
        GeneralProxy.GeneralFinalInfo info = proxy.GetGeneralFinalInfo(general.name);

        // Only the page shown is drawn; others are drawn by ShowPage when they are opened.
        switch (_page)
        {
            case Page.Info:
                View.generalInfo.SetData(general, info, proxy.MaxGeneralLevel, false);
                break;
            case Page.Enhance:
                View.generalEnhancement.SetData(general, info);
                break;
            case Page.Skill:
                View.generalSkills.SetData(info, general);
                View.UpdateGeneralSkillPoints();
                break;
            case Page.Reborn:
                View.generalReborn.SetData(proxy.GetRebornCompensation(general.name));
                break;
            case Page.Combo:
                View.UpdateComboInfo(proxy.GetGeneralComboByName(general.name));
                break;
        }
    }

    #endregion

    #region Actions

    void OnLevelUp()
    {
        General general = Selected;
        if (general == null)
            return;

        // OnGeneralUpgraded compares against this to tell whether the level actually rose.
        _levelBeforeUpgrade = general.level;
        App.ProxyMgr.GeneralProxy.UpgradeGeneralUnit(general.id);
    }

    void OnEnhance(GameObject go)
    {
        General general = Selected;
        if (general == null)
            return;

        _evolveBeforeEnhance = general.evolveTimes;
        App.ProxyMgr.GeneralProxy.EnhanceGeneral(general.id);
    }

    void OnEvolve(GameObject go)
    {
        General general = Selected;
        if (general == null)
            return;

        // Enhance and evolve both store the same value, and OnGeneralEnhanced tells them apart by
        // the reply.
        _evolveBeforeEnhance = general.evolveTimes;
        App.ProxyMgr.GeneralProxy.EvolveGeneral(general.id);
    }

    void OnSkillLevelUp(GeneralSkillItem item)
    {
        // The row has already checked level, skill points and silver; a refusal comes with its
        // message.
        if (!string.IsNullOrEmpty(item.cannotLevelupMsg))
        {
            App.GUIMgr.OpenConfirmation(item.cannotLevelupMsg, null);
            return;
        }

        General general = Selected;
        if (general == null)
            return;

        // One level up for the skill at this position.
        var incr = new Dictionary<uint, uint>();
        // Key is the skill's position, value the number of levels to add.
        incr.Add((uint)item.skillIndex, 1);
        App.ProxyMgr.GeneralProxy.UpgradeGeneralSkill(general.id, incr);
    }

    void OnBuySkillPoints()
    {
        // The reply opens the skill point dialog.
        App.ProxyMgr.PlayerProxy.RequestSkillBuyTimes();
    }

    void OnReborn()
    {
        General general = Selected;
        if (general == null)
            return;

        // The name is copied so the confirmation still acts on this general after the selection
        // changes.
        string generalName = general.name;
        GeneralProxy.RebornInfo info = App.ProxyMgr.GeneralProxy.GetRebornCompensation(generalName);
        // Sums only the gold-type costs. For example, gold 100 plus gold 50 plus a non-gold cost
        // gives 150.
        int gold = 0;
        foreach (var cost in info.consumes)
        {
            if (cost.consume_type == GeneralReborn.ConsumeTypeGold)
            {
                gold += cost.consume_quantity;
            }
        }

        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(DI18n.T("popup.general.reborn.confirm"), () =>
        {
            // Short of gold, the shop opens instead.
            if (!App.ProxyMgr.PlayerProxy.IsEnoughGold(gold))
                return;

            App.ProxyMgr.GeneralProxy.Reborn(generalName, () =>
            {
                View.PlayRebornEffect();
                // Reloads the list after the rebirth; SetGenerals keeps the selection if the
                // general is still present, else picks the first.
                SetGenerals(App.ProxyMgr.GeneralProxy.GetGeneralListForGeneralHall());
            });
        }));
    }

    #endregion

    #region Events

    void OnGeneralsChanged(object param)
    {
        SetGenerals(App.ProxyMgr.GeneralProxy.GetGeneralListForGeneralHall());
    }

    void OnGeneralUpgraded(object param)
    {
        // Read through the proxy, so this is the record after the upgrade.
        General general = Selected;
        // The proxy replaced the general's record, so the grid takes the new list.
        View.generalGrid.SetData(App.ProxyMgr.GeneralProxy.GetGeneralListForGeneralHall());
        if (general == null)
            return;

        GeneralProxy.GeneralFinalInfo info = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(general.name);
        // For example, level 9 before and 10 now plays the level effects; the same level plays
        // none.
        bool levelUpgraded = general.level > _levelBeforeUpgrade;

        ShowGeneral(general);
        View.generalInfo.AfterUpgraded(general, info, App.ProxyMgr.GeneralProxy.MaxGeneralLevel, levelUpgraded);
        if (levelUpgraded)
        {
            View.PlayLevelUpEffect();
            View.generalInfo.PlayLevelUpEffect();
        }

        // Skills unlocked by the new level light up on the skill page.
        List<uint> unlocked = App.ProxyMgr.GeneralProxy.GetUnlockedSkillsAndRemove(general.id);
        // Null means no skill was unlocked by this upgrade.
        if (unlocked != null)
        {
            View.generalSkills.SetData(info, general);
            View.generalSkills.PlayUnlockEffect(unlocked);
        }
    }

    void OnGeneralEnhanced(object param)
    {
        General general = Selected;
        View.generalGrid.SetData(App.ProxyMgr.GeneralProxy.GetGeneralListForGeneralHall());
        if (general == null)
            return;

        // A new star means an evolve, otherwise an enhance.
        if (general.evolveTimes > _evolveBeforeEnhance)
            View.PlayEvolveEffect();
        else
            View.PlayEnhanceEffect();

        ShowGeneral(general);
        RefreshPage();
    }

    void OnGeneralSkillUpgraded(object param)
    {
        // A skill upgrade leaves the header alone and redraws only the grid and the current page.
        View.generalGrid.SetData(App.ProxyMgr.GeneralProxy.GetGeneralListForGeneralHall());
        RefreshPage();
    }

    void OnRefreshPage(object param)
    {
        RefreshPage();
    }

    void OnHeartBeat(object param)
    {
        // Redraws the skill points on each heartbeat, even when the skill page is not shown.
        View.UpdateGeneralSkillPoints();
    }

    #endregion
}
