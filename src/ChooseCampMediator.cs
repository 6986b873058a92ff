/*
 * Drives camp selection for one realm. On open it reads the server's camp list and lays out four
 * camp items around the dialog centre, then waits for a pick. Picking a camp hides the panel and
 * plays a map-camera clip. When the clip's end is reported and a camp is set, the dialog closes
 * and then posts the camp and realm together. Static helpers keep per-device, per-realm choices in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using common;
using proto_structs;
using UnityEngine;

public class ChooseCampMediator : Mediator<ChooseCampDialog>
{
    public ChooseCampMediator()
    {
    }

    /// <summary>
    /// Prefix of the PlayerPrefs key for the random-choice flag; the full key appends mobile id and
    /// realm id, so mobile id "abc" and realm 7 give "RandomChooseCampFlag_abc_7".
    /// </summary>
    private const string RandomChooseCampFlag = "RandomChooseCampFlag";

    List<CampStatus> _campList;

    /// <summary>
    /// Set by SelectCamp; until it is non-null, OnAnimationEnd only logs.
    /// </summary>
    CampStatus _campChosen;

    uint _realmChosen;

    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ChooseCampShow, string.Empty);
        // Unboxing requires param to be a boxed uint realm id; a null or any other type throws
        // here.
        _realmChosen = (uint)param;
        // Must be read before InitCamps, which looks up each camp in this list.
        _campList = App.ProxyMgr.LoginProxy.CampList.campList;
        InitCamps();

        // The end-of-animation hook is wired only when a map view exists; without it a selection
        // never reaches OnAnimationEnd.
        if (MapView.Current != null)
        {
            var observer = MapView.Current.MapCamera.GetComponent<AnimatorObserver>();
            observer.onAnimationEnd = OnAnimationEnd;
        }

        View.randomChooseCampView.hdlBtnRandomClick = OnRandomChooseCampClick;
    }

    void OnAnimationEnd(String clipName)
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ChooseCampClickCamp, string.Empty);
        var ani = MapView.Current.MapCamera.GetComponent<Animator>();

        if (_campChosen != null)
        {
            AnimatorStateInfo animState = ani.GetCurrentAnimatorStateInfo(0);
            // A normalizedTime of 1 or more means the current clip on layer 0 has played through
            // at least once, so an end report that arrives mid-clip is ignored.
            if (animState.normalizedTime >= 1.0f)
            {
                Tupple<CampStatus, uint> para = new Tupple<CampStatus, uint>();
                para.Item1 = _campChosen;
                para.Item2 = _realmChosen;

                GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
                request.dialogId = GUIDialogId.ChooseCamp;
                // The camp event is posted only after the dialog has finished closing.
                request.afterClosed = () =>
                {
                    App.EventMgr.Post(EventId.OnCampClick, para);
                };

                App.GUIMgr.CloseDialog(request);
            }
        }
    }

    void OnRandomChooseCampClick()
    {
        // When FTE is skipped the dialog closes first; the log and event below are posted in
        // either case.
        if (App.ProxyMgr.LoginProxy.SkipFTE)
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ChooseCampClickRandom, string.Empty);       
        App.EventMgr.Post(EventId.OnRandomCampClick, null);
    }

    /// <summary>
    /// Places north on top, west on the left, east on the right and south at the bottom, each
    /// attached by its opposite edge, so the items sit around the centre anchor.
    /// </summary>
    public void InitCamps()
    {
        AddCamp(GUIAnchor.AnchorType.Top, GUIAnchor.AnchorType.Bottom, CampType.CAMP_TYPE_N);
        AddCamp(GUIAnchor.AnchorType.Left, GUIAnchor.AnchorType.Right, CampType.CAMP_TYPE_W);
        AddCamp(GUIAnchor.AnchorType.Right, GUIAnchor.AnchorType.Left, CampType.CAMP_TYPE_E);
        AddCamp(GUIAnchor.AnchorType.Bottom, GUIAnchor.AnchorType.Top, CampType.CAMP_TYPE_S);

        // Marking the anchor dirty and forcing a layout pass positions the new children now, not
        // on a later update.
        View.centerAnchor.SetDirty();
        View.centerAnchor.ForceUpdateLayouts(true);
        
        // Bot logins pick a camp automatically instead of waiting for a tap.
        if (AppEnv.LoginBot)
        {
            App.TaskMgr.Exec(SelectCampCor());
        }
    }

    /// <summary>
    /// Waits one second, then selects the north camp; Find yields null if the list has no north
    /// entry.
    /// </summary>
    System.Collections.IEnumerator SelectCampCor()
    {
        yield return new WaitForSeconds(1f);
        CampStatus northCamp = _campList.Find((CampStatus ct) => { return ct.campType == CampType.CAMP_TYPE_N; });
        SelectCamp(northCamp);
    }

    void AddCamp(GUIAnchor.AnchorType anchorType, GUIAnchor.AnchorType attAnchorType, CampType campType)
    {
        GameObject item = GameObject.Instantiate(View.campItemTemplate);
        CampItem cptItem = item.GetComponent<CampItem>();
        GUIAnchor anchor = item.GetComponent<GUIAnchor>();

        // Each item gets the first list entry of its camp type, or null when the list has none.
        cptItem.SetData(_campList.Find((CampStatus ct) => { return ct.campType == campType; }));
        cptItem.selectCampHandler = SelectCamp;
        anchor.anchorType = anchorType;
        anchor.attachmentAnchorType = attAnchorType;

        Utils.AddChildAndReset(View.centerAnchor.gameObject, item);

        item.SetActive(true);
    }

    void SelectCamp(CampStatus campStat)
    {
        _campChosen = campStat;
        // Hides the game object three parents above this mediator's before the camera clip plays.
        base.gameObject.transform.parent.parent.parent.gameObject.SetActive(false);

        // The clip name is a fixed prefix followed by the camp type's integer value, so a camp
        // type whose value is 3 plays "ani_choose_camp_3".
        if (MapView.Current != null)
            MapView.Current.MapCamera.GetComponent<Animator>().Play("ani_choose_camp_" + ((int)campStat.campType).ToString());
    }

    public static void SetRandomChooseFlag(bool flag, string mobileId, uint realmId)
    {
        PlayerPrefs.SetInt(RandomChooseCampFlag + "_" + mobileId + "_" + realmId, flag ? 1 : 0);
    }

    public static bool GetRandomChooseFlag(string mobileId, uint realmId)
    {
        // A missing key reads as 0, so the flag is true only when 1 was stored.
        int value = PlayerPrefs.GetInt(RandomChooseCampFlag + "_" + mobileId + "_" + realmId, (int)0);
        return value == 1;
    }

    private static string CurrentSelectedCampKey(string mobileId, uint realmId)
    {
        return "CurrentSelectedCamp_" + mobileId + "_" + realmId;
    }

    public static int GetCurrentSelectedCamp(string mobileId, uint realmId)
    {
        string key = CurrentSelectedCampKey(mobileId, realmId);
        // Returns -1 when no camp has been stored for this device and realm.
        return PlayerPrefs.GetInt(key, -1);
    }

    public static void SetCurrentSelectedCamp(int camp, string mobileId, uint realmId)
    {
        string key = CurrentSelectedCampKey(mobileId, realmId);
        PlayerPrefs.SetInt(key, camp);
    }
}
