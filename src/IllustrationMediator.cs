/*
 * Drives the general collection view: it builds bonus rows and general entries for a chosen
 * quality filter, sorts them and pushes them to the view. Quality toggles only set a dirty flag.
 * UpdateProc, registered with the update manager on open and removed on close, rebuilds the data
 * on the next tick. Quality -1 means no filter throughout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IllustrationMediator : Mediator<IllustrationView>
{
    bool isDataDirty = false;
    List<GDSKit.general_illustrations> bonusGDSList = new List<GDSKit.general_illustrations>();

    static GDSKit.general_illustrations.general_illustrationsFilter allBonusFilter = delegate(GDSKit.general_illustrations obj) { return true; };

    /// <summary>
    /// Orders new entries first, then unlocked before locked. Unlocked ones sort by larger
    /// need_general_count first and locked ones by smaller first; e.g. unlocked 20 comes before 10,
    /// but locked 30 comes before 40.
    /// </summary>
    static Comparison<IllustrationView.IllustrationBonusInfo> bonusComparison = delegate(IllustrationView.IllustrationBonusInfo lhr, IllustrationView.IllustrationBonusInfo rhr)
        {
            if (lhr.isNew != rhr.isNew)
            {
                return lhr.isNew ? -1 : 1;
            }
            if (lhr.isUnlocked != rhr.isUnlocked)
            {
                return lhr.isUnlocked ? -1 : 1;
            }
            if (lhr.isUnlocked)
            {
                return rhr.gds.need_general_count - lhr.gds.need_general_count;
            }
            else
            {
                return (lhr.gds.need_general_count - rhr.gds.need_general_count);
            }
        };

    static Comparison<IllustrationView.IllustrationGeneralInfo> generalComparison = delegate(IllustrationView.IllustrationGeneralInfo lhr, IllustrationView.IllustrationGeneralInfo rhr)
        {
            // Higher general_quality sorts first.
            return rhr.gds.general_quality - lhr.gds.general_quality;
        };
    public override void OnOpen(object param)
    {
        this.bonusGDSList = GDSKit.general_illustrations.Find(allBonusFilter);
        // Six entries: index 0, the unfiltered toggle, is always enabled, and index q for quality
        // 1 to 5 is enabled only when some general_stats row has that quality.
        List<Boolean> stateList = new List<Boolean>();
        stateList.Add(true);
        for (int i = 1; i <= 5; ++i)
        {
            stateList.Add(GDSKit.general_stats.Find(delegate(GDSKit.general_stats obj) { return (obj.general_quality == i); }).Count > 0);
        }
        View.Init(stateList);
        View.hdlToggleSwapped = OnChangeQuality;
        // The first build runs before AbandonAllBonusFlag, so it reads the bonus new flags as they
        // were at open.
        UpdateViewByQuality(-1);
        App.UpdateMgr.AddUpdate(UpdateProc);
        App.ProxyMgr.IllustrationProxy.AbandonAllBonusFlag();
    }

    public override void OnRemove()
    {
        App.UpdateMgr.RmvUpdate(UpdateProc);
        base.OnRemove();
    }

    public void UpdateViewByQuality(int quality)
    {
        List<GDSKit.general_stats> gdsList = GDSKit.general_stats.Find(
            delegate(GDSKit.general_stats obj)
        {
            // Only rows with general_type "1" are listed, and a quality of 0 or below keeps every
            // quality.
            if (obj.general_type != "1") { return false; }
            if (quality > 0 && obj.general_quality != quality) { return false; }
            return true;
        });
        int currProgress = GetCollectedNumberByQuality(quality);
        List<IllustrationView.IllustrationBonusInfo> biList = new List<IllustrationView.IllustrationBonusInfo>();
        List<IllustrationView.IllustrationGeneralInfo> giList = new List<IllustrationView.IllustrationGeneralInfo>();
        foreach (var gds in bonusGDSList)
        {
            // With a quality selected, only bonuses needing exactly that quality remain, so rows
            // whose need_general_quality is 0 appear only in the unfiltered view.
            if (quality > 0 && quality != gds.need_general_quality) { continue; }
            IllustrationView.IllustrationBonusInfo bonusInfo = new IllustrationView.IllustrationBonusInfo();
            bonusInfo.demand = gds.need_general_count;
            // A need quality of 0 counts collected generals of all qualities.
            int num_quality = (gds.need_general_quality == 0) ? (-1) : gds.need_general_quality;
            bonusInfo.progress = GetCollectedNumberByQuality(num_quality);
            bonusInfo.isUnlocked = bonusInfo.progress >= bonusInfo.demand;
            bonusInfo.isNew = App.ProxyMgr.IllustrationProxy.IsNewBonusCollection(gds.general_collection_effect_name);
            bonusInfo.gds = gds;
            biList.Add(bonusInfo);
        }

        foreach (var gds in gdsList)
        {
            IllustrationView.IllustrationGeneralInfo giv = new IllustrationView.IllustrationGeneralInfo();
            giv.gds = gds;
            giv.isNew = App.ProxyMgr.IllustrationProxy.IsNewCollection(gds.general_name);
            giv.isUnlocked = App.ProxyMgr.IllustrationProxy.IsInCollection(gds.general_name);
            giv.callback = (() =>
            {
                // Opening details clears the new flag only for a collected general, both on this
                // info object and in the proxy.
                if (giv.isUnlocked && giv.isNew)
                {
                    giv.isNew = false;
                    App.ProxyMgr.IllustrationProxy.AbandonNewFlag(giv.gds.general_name);
                }
                App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, GeneralProxy.CreateOriginalGeneral(giv.gds.general_name),null, null, GUIMgr.GUIDialogWaitOption.Inherited);
            });
            giList.Add(giv);
        }
        GFunc.StableSort(biList, bonusComparison);
        GFunc.StableSort(giList, generalComparison);
        // The header progress is the collected count for the filter, shown against the number of
        // listed generals.
        View.SetData(currProgress, gdsList.Count, biList, giList);

    }

    int GetCollectedNumberByQuality(int quality)
    {
        int result = App.ProxyMgr.IllustrationProxy.GetCollectionNumberByQuality(quality);
        return result;
    }

    void OnChangeQuality()
    {
        isDataDirty = true;
    }

    void UpdateProc()
    {
        if (!isDataDirty) { return; }
        int quality = -1;
        for (int i = 0; i < View.toggles.Count; ++i)
        {
            if (View.toggles[i].value)
            {
                // The first toggle that is on wins: index 0 maps to -1 and any other index is the
                // quality itself. With no toggle on, the filter stays -1.
                quality = i == 0 ? -1 : i;
                break;
            }
        }
        UpdateViewByQuality(quality);
        isDataDirty = false;
    }
}
