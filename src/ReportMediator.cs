/*
 * Drives the report dialog. On open it starts loading six report subviews, the map tiles and a
 * coordinate model asynchronously. Each finished load calls CheckLoadedFin, which waits until
 * every load is done, then passes the model to all subviews and calls CheckDataInfo. That method
 * shows the subview matching the current mail's report content, or first requests the content from
 * the mail proxy and continues when the ReportContentReceived event arrives. Browsing to a
 * neighbouring mail repeats the content check, and moving past the end loads the next page into
 * the MailList passed on open.
 */
using proto_structs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战报控制器
/// </summary>
public class ReportMediator : Mediator<ReportDialog>
{
    private enum ReportType
    {
        None,
        Battle,
        Resource,
        Transport,
        Spy,
        Spied,
        Reinforce
    }

    /// <summary>
    /// Subviews are created at this far-off position and moved to the origin once they have been
    /// added.
    /// </summary>
    private Vector3 mHidePos = new Vector3(10000.0f, 10000.0f, 10000.0f);
    public GameObject mCoordModel;

    private MailVo mMailVO;
    private MailList mMailList;

    private BattleReportMediator mBattleMediator;
    private ResourceReportMediator mResourceMediator;
    private TransportReportMediator mTransportMediator;
    private SpyReportMediator mSpyMediator;
    private SpiedReportMediator mSpiedMediator;
    private ReinforceReportMediator mReinforceMediator;

    /// <summary>
    /// Maps each report type except None to the GUI view id of its subview. It is filled once in
    /// OnRegister.
    /// </summary>
    private Dictionary<ReportType, GUIViewId> mTypeViewIdDic = new Dictionary<ReportType, GUIViewId>();
    /// <summary>
    /// Holds one mediator per report type, null until that subview has been added. HasLoaded treats
    /// any null entry as not loaded.
    /// </summary>
    private Dictionary<ReportType, IShowHideMediator> mMediatorDic = new Dictionary<ReportType, IShowHideMediator>();

    /// <summary>
    /// Id of the last mail whose content was requested. It stops CheckDataInfo from asking again
    /// for the same mail while it waits.
    /// </summary>
    private string mReqingReportId = string.Empty;

    /// <summary>
    /// Ids of reports whose content has been requested and not yet received, in request order.
    /// </summary>
    private Queue<string> mPendingReportIds = new Queue<string>();

    public override void OnRegister()
    {
        base.OnRegister();

        AddButtonListener();

        AddListener(EventId.ReportContentReceived, OnMailContentReceived);
        AddListener(EventId.MapTileLoaded, OnMapTileLoaded);

        mTypeViewIdDic.Add(ReportType.Battle, GUIViewId.BattleReportView);
        mTypeViewIdDic.Add(ReportType.Resource, GUIViewId.ResourceReportView);
        mTypeViewIdDic.Add(ReportType.Spy, GUIViewId.SpyReportView);
        mTypeViewIdDic.Add(ReportType.Transport, GUIViewId.TransportReportView);
        mTypeViewIdDic.Add(ReportType.Reinforce, GUIViewId.ReinforceReportView);
        mTypeViewIdDic.Add(ReportType.Spied, GUIViewId.SpiedReportView);

        // Seeding every key with null lets HasLoaded detect subviews that are not yet added, and
        // lets AddSubViewCo assign its mediator by key.
        foreach (var pair in mTypeViewIdDic)
        {
            mMediatorDic.Add(pair.Key, null);
        }

        View.Init();
    }

    public override void OnOpen(object param)
    {
        // Expects a Tupple holding the mail list and the id of the mail to show.
        Tupple<MailList, string> tupple = param as Tupple<MailList, string>;
        mMailList = tupple.Item1;
        string mailId = tupple.Item2;
        mMailVO = mMailList.GetMailVoById(mailId);

        UpdateBtnState();

        AddSubView(ReportType.Battle);
        AddSubView(ReportType.Resource);
        AddSubView(ReportType.Transport);
        AddSubView(ReportType.Spy);
        AddSubView(ReportType.Spied);
        AddSubView(ReportType.Reinforce);

        // The subviews, the coordinate model and the map tiles load in parallel, and whichever
        // finishes last triggers the display.
        LoadCoordModel();

        App.MapTileLoader.BeginLoad();
    }

    private void ShowAndHideOther(ReportType reportType)
    {
        // Every mediator must be non-null here. This holds because the method is reached only
        // after HasLoaded succeeds.
        foreach (var pair in mMediatorDic)
        {
            if (pair.Key == reportType)
            {
                pair.Value.Show();
            }
            else
            {
                pair.Value.Hide();
            }
        }
    }
    
    private void CheckDataInfo()
    {
        if (!HasLoaded())
        {
            return;
        }

        if (mMailVO.ReportContent != null)
        {
            OnDataAndLoadFin();
        }
        else
        {
            // Example: opening mail A requests A, and a second check for A while waiting sends
            // nothing. Switching to B and back to A requests A again, so the queue holds A, B, A.
            if (mReqingReportId != mMailVO.id)
            {
                mReqingReportId = mMailVO.id;
                App.ProxyMgr.MailProxy.GetReportContent(mMailVO.id);
                mPendingReportIds.Enqueue(mMailVO.id);
            }
        }
    }

    private void AddButtonListener()
    {
        // btnLast moves to the lower index through NextMail and btnNext to the higher index
        // through PreMail, matching the visibility rules in UpdateBtnState.
        UIEventListener.Get(View.btnLast.gameObject).onClick += NextMail;
        UIEventListener.Get(View.btnNext.gameObject).onClick += PreMail;
        UIEventListener.Get(View.btnRemove.gameObject).onClick += RemoveReport;
    }

    private bool HasLoaded()
    {
        bool loadedFin = true;

        foreach (var pair in mMediatorDic)
        {
            if (pair.Value == null)
            {
                loadedFin = false;
            }
        }

        // Loaded means all six subview mediators exist, the map tile loader has finished and the
        // coordinate model has been instantiated.
        return loadedFin && App.MapTileLoader.HasFinished && mCoordModel != null;
    }

    public override void OnRemove()
    {
        foreach (var pair in mMediatorDic)
        {
            if (pair.Value != null)
            {
                pair.Value.OnRemove();
            }
        }

        App.MapTileLoader.BeginClear();
        // Resets request tracking so that a later open starts with nothing pending.
        mReqingReportId = string.Empty;
        mPendingReportIds.Clear();
        UnloadCoordModel();
        base.OnRemove();
    }

    private void OnMapTileLoaded(object param)
    {
        CheckLoadedFin();
    }

    public void OnMailContentReceived(object param)
    {
        ReportContent reportContent = param as ReportContent;
        // The arriving content is attached to the mail it was requested for.
        string reportId = mPendingReportIds.Count > 0 ? mPendingReportIds.Dequeue() : mMailVO.id;
        // Ids are taken in request order. When nothing is pending, the content goes to the mail
        // currently shown.
        MailVo mailVo = mMailList.GetMailVoById(reportId);
        mailVo.ReportContent = reportContent;

        List<MailVo> markList = new List<MailVo>();
        markList.Add(mailVo);
        // The mail is marked read once its content has arrived.
        App.ProxyMgr.MailProxy.BulkReadMails(markList);

        CheckDataInfo();
    }

    private void UpdateBtnState()
    {
        int index = mMailList.GetMailIndexById(mMailVO.id);
        // Forward is offered while pages remain to load or the mail is not the last loaded one,
        // and back only when it is not the first. Example: with 20 mails loaded, index 19 and page
        // 1 of 3, forward still shows.
        View.btnNext.gameObject.SetActive(mMailList.currentPage < mMailList.totalPage || index < mMailList.GetCount() - 1);
        View.btnLast.gameObject.SetActive(index > 0);
    }

    private void CheckLoadedFin()
    {
        if (!HasLoaded())
        {
            return;
        }
        // Every subview receives the same coordinate model instance.
        mBattleMediator.SetCoordModel(mCoordModel);
        mResourceMediator.SetCoordModel(mCoordModel);
        mReinforceMediator.SetCoordModel(mCoordModel);
        mSpyMediator.SetCoordModel(mCoordModel);
        mSpiedMediator.SetCoordModel(mCoordModel);
        mTransportMediator.SetCoordModel(mCoordModel);

        CheckDataInfo();
    }

    private void OnDataAndLoadFin()
    {
        // The first non-null content field decides the subview, checked in the order battle,
        // gather, transport, spy, spied, reinforce. If none is set, nothing changes.
        if (mMailVO.ReportContent.battleReportContent != null)
        {
            ShowAndHideOther(ReportType.Battle);
            mBattleMediator.SetData(mMailVO);
        }
        else if (mMailVO.ReportContent.gatherReportContent != null)
        {
            ShowAndHideOther(ReportType.Resource);
            mResourceMediator.SetData(mMailVO);
        }
        else if (mMailVO.ReportContent.transportContent != null)
        {
            ShowAndHideOther(ReportType.Transport);
            mTransportMediator.SetData(mMailVO);
        }
        else if (mMailVO.ReportContent.spyContent != null)
        {
            ShowAndHideOther(ReportType.Spy);
            mSpyMediator.SetData(mMailVO);
        }
        else if (mMailVO.ReportContent.spyedContent != null)
        {
            ShowAndHideOther(ReportType.Spied);
            mSpiedMediator.SetData(mMailVO);
        }
        else if (mMailVO.ReportContent.reinforceContent != null)
        {
            ShowAndHideOther(ReportType.Reinforce);
            mReinforceMediator.SetData(mMailVO);
        }
    }

    private void LoadCoordModel()
    {
        App.ResMgr.LoadAsync<GameObject>(this, "CoordTemplate",
            (GameObject obj) =>
            {
                // The instance is parented under this dialog and kept inactive. On a load failure
                // only an error is logged, mCoordModel stays null and HasLoaded stays false.
                mCoordModel = Instantiate(obj) as GameObject;
                Utils.AddChild(gameObject, mCoordModel.gameObject);
                Utils.SetActive(mCoordModel, false);
                CheckLoadedFin();
            },
            (string err) =>
            {
                Debug.LogError("###Load CoordTemplate failed: " + err);
            });
    }

    private void UnloadCoordModel()
    {
        if (mCoordModel != null)
        {
            // Releases the template resource only when an instance was created.
            App.ResMgr.Unload("CoordTemplate", typeof(GameObject));
        }
    }

    private void AddSubView(ReportType reportType)
    {
        App.TaskMgr.Exec(AddSubViewCo(reportType));
    }

    IEnumerator AddSubViewCo(ReportType reportType)
    {
        // Once the subview is added, it is moved to the origin, its mediator is stored by type and
        // hidden until content selects it, and CheckLoadedFin then tests whether this was the last
        // load.
        yield return App.GUIMgr.AddSubviewCoroutine(View, gameObject, mTypeViewIdDic[reportType], mHidePos, (child) =>
            {
                IShowHideMediator med = null;
                child.transform.localPosition = Vector3.zero;
                switch (reportType)
                {
                    case ReportType.Battle:
                        mBattleMediator = child.GetComponent<BattleReportMediator>();
                        // Replay clicks in the battle view play the single chosen battle through
                        // ReplaySingle.
                        mBattleMediator.hdlAttackReplay = this.ReplaySingle;
                        med = mBattleMediator;
						break;
                    case ReportType.Resource:
                        mResourceMediator = child.GetComponent<ResourceReportMediator>();
                        med = mResourceMediator;
						break;
                    case ReportType.Transport:
                        mTransportMediator = child.GetComponent<TransportReportMediator>();
                        med = mTransportMediator;
						break;
                    case ReportType.Spy:
                        mSpyMediator = child.GetComponent<SpyReportMediator>();
                        med = mSpyMediator;
						break;
                    case ReportType.Spied:
                        mSpiedMediator = child.GetComponent<SpiedReportMediator>();
                        med = mSpiedMediator;
						break;
                    case ReportType.Reinforce:
                        mReinforceMediator = child.GetComponent<ReinforceReportMediator>();
                        med = mReinforceMediator;
						break;
                    default:
						break;
                }
                mMediatorDic[reportType] = med;
                med.Hide();
                CheckLoadedFin();
            });
    }

    private int GetMailIndex()
    {
        return mMailList.GetMailIndexById(mMailVO.id);
    }

    private void ShowMail(int mailIdx)
    {
        mMailVO = mMailList.GetMailVoByIndex(mailIdx);
        UpdateBtnState();
        CheckDataInfo();
    }

    private void PreMail(GameObject go)
    {        
        int mailIndex = GetMailIndex();
        // Nothing happens when the current mail is no longer in the list.
        if (mailIndex == -1)
        {
            return;
        }

        // Example: with 20 mails loaded and index 19, index 20 is out of range. If the list is on
        // page 1 of 3, page 2 is fetched and appended, the page counters are updated and mail 20
        // is shown. On the last page nothing happens.
        int nextMailIdx = mailIndex + 1;
        if (nextMailIdx < mMailList.GetCount())
        {
            ShowMail(nextMailIdx);
        }
        else
        {
            if (mMailList.currentPage < mMailList.totalPage)
            {
                MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 
                                                                mMailList.currentPage + 1);
                mMailList.AddData(list);
                mMailList.currentPage++;
                mMailList.totalPage = list.totalPage;

                ShowMail(nextMailIdx);
            }
        }       
    }

    private void NextMail(GameObject go)
    {
        int mailIndex = GetMailIndex();
        if (mailIndex == -1)
        {
            return;
        }

        // At index 0 there is no lower mail, so nothing happens.
        int lastIndex = mailIndex - 1;
        if (lastIndex >= 0)
        {
            ShowMail(lastIndex);
        }
    }

    private void RemoveReport(GameObject go)
    {
        int mailIndex = GetMailIndex();
        // The dialog closes only when the proxy calls back after the deletion.
        App.ProxyMgr.MailProxy.DeleteMail(mMailVO.id, () =>
        {
            View.CloseSelf();
        });
    }

    private void Replay(int battleIndex)
    {
        List<Battle> battleList = new List<Battle>();
        battleList.Add(mMailVO.ReportContent.battleReportContent.battleList[battleIndex]);
		GameUtils.SwitchToPlaybackBattleScene(mMailVO.ReportContent.battleReportContent.battleList);
    }

    private void ReplaySingle(int idx)
    {
        List<Battle> battleList = mMailVO.ReportContent.battleReportContent.battleList;
        // Asserts the index lies within the battle list, then replays a list holding only that
        // battle.
        Utils.Assert(idx >= 0 && idx < battleList.Count, string.Empty);

        List<Battle> list = new List<Battle>();
        list.Add(mMailVO.ReportContent.battleReportContent.battleList[idx]);
        GameUtils.SwitchToPlaybackBattleScene(list);
    }
}
