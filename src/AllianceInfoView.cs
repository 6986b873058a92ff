/*
 * Alliance info panel: it loads the banner and the report row template asynchronously, submits
 * edited announcements through the alliance proxy, and fills a paged, pooled report list. Data and
 * assets may arrive in either order. UpdateBanner and UpdateReports each wait until both their
 * asset and their data are present. OnDestroy unloads only the assets whose load finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Alliance info view.
/// </summary>
public class AllianceInfoView :GUIView
{
	#region UI管理
	public GameObject bannerRoot;
    public UILabel lblName;
    public UILabel lblLevel;
    public UILabel lblMemebers;
    public UILabel lblGold;
    public UILabel lblPower;
    public UILabel lblCaptured;
    public UILabel lblLevelTitle;
    public UILabel lblMembersTitle;
    public UILabel lblGoldTitle;
    public UILabel lblPowerTitle;
    public UILabel lblCapturedTitle;
    public UILabel lblUpgradingTitle;
    public UILabel lblUpgradingTime;
    public UIButton btnUpgrade;
    public UILabel lblAnnouncementOut;
    public UIInput inpAnnouncementOut;
    public UISprite sprAnnouncementOutBackground;
    public UILabel lblAnnouncementInner;
    public UIInput inpAnnouncementInner;
    public UISprite sprAnnouncementInnerBackground;
    public UIButton btnModifyFlag;
	public AllianceBanner objFlag;
    public UILabel lblStatsTitle;
    public UILabel lblAnnounceTitle;
    public UILabel lblReportTitle;
    public ListView listReports;
    GameObject _itemTemplate;
    public GameObject infoViewRoot;
	#endregion
	
    #region
    string mBannerStr;
    /// <summary>
    /// Pool of deactivated report rows reused by the list before any new clone is made.
    /// </summary>
    Queue<AllianceReportItem> mPoll = new Queue<AllianceReportItem>();
	#endregion
	
    #region 生命周期
	/// <summary>
	/// 联盟旗子
	/// </summary>
	public void initBanner(){
        // Once loaded, the banner is parented under bannerRoot and immediately gets any banner
        // string already set by SetBanner.
        App.ResMgr.LoadAsync<GameObject>(this, "AllianceBanner", (GameObject obj) => {
            GameObject newObj = Instantiate(obj) as GameObject;
            objFlag = newObj.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot, objFlag.gameObject, true, true);
            UpdateBanner();
        }, (string err) => {
            Debug.LogError("###Load AllianceBanner failed: " + err);
        });
	}
	
    public void onAnnouncementOutSubmit()
    {
        sprAnnouncementOutBackground.gameObject.SetActive(false);
        inpAnnouncementOut.isSelected = false;
        AllianceManagementStruct asset = new AllianceManagementStruct();
        // Newlines become spaces before the description is sent, so the saved text is a single
        // line.
        asset.desc = inpAnnouncementOut.value.Replace("\n", " ");
        App.ProxyMgr.AllianceProxy.AllianceManagement(proto_structs.AllianceManagementType.MANAGEMENT_CHANGE_DESC, asset);
    }
    
    public void onAnnouncementInSubmit()
    {
        sprAnnouncementInnerBackground.gameObject.SetActive(false);
        inpAnnouncementInner.isSelected = false;
        AllianceManagementStruct asset = new AllianceManagementStruct();
        asset.announcement = inpAnnouncementInner.value.Replace("\n", " ");
        App.ProxyMgr.AllianceProxy.AllianceManagement(proto_structs.AllianceManagementType.MANAGEMENT_CHANGE_ANNOUNCEMENT, asset);
    }

    public void initReportlist()
    {
        // Dragging past the bottom requests the page after nowDiaryPage; the list refreshes when
        // SetReportsData is called with the result.
        listReports.dragEndFromBottom = () =>
        {
            App.ProxyMgr.AllianceProxy.GetAllianceDiaryList((int)App.ProxyMgr.AllianceProxy.nowDiaryPage + 1);
        };


        listReports.getItemHandler = (index) =>
        {
            GameObject item = null;
            if (mPoll.Count > 0) {
                item = mPoll.Dequeue().gameObject;
            }
            else {
                AllianceReportItem _item = (Instantiate(_itemTemplate.gameObject) as GameObject).GetComponent<AllianceReportItem>();
                item = _item.gameObject;
            }
            Utils.SetActive(item, true);
            return item;
        };

        listReports.returnItemHandler = (item, index) =>
        {
            Utils.SetActive(item, false);
            mPoll.Enqueue(item.GetComponent<AllianceReportItem>());
        };

        listReports.getItemCountHandler = () =>
        {
            // Called only after UpdateReports has checked that diaryDataList is set.
            return diaryDataList.Count;
        };

        listReports.getItemHeightHandler = (index) =>
        {
            // Every report row is a fixed 60 units tall.
            return 60f;
        };

        listReports.updateItemDataHandler = (item, index) =>
        {
            AllianceReportItem _item = item.GetComponent<AllianceReportItem>();
            proto_structs.AllianceDiary data = diaryDataList[index];
            // Null entries leave the reused row showing whatever data it had before.
            if (data != null)
            {
                _item.SetData(data);
            }
        };

        App.ResMgr.LoadAsync<GameObject>(this, "AllianceReportItem", (GameObject obj) => {
            _itemTemplate = obj;
            // Covers data that arrived before the template finished loading.
            UpdateReports();
        }, (string err) => {
            Debug.LogError("###Load AllianceReportItem failed: " + err);
        });
    }

    List<proto_structs.AllianceDiary> diaryDataList;

    /// <summary>
    /// Keeps the list reference, not a copy, and reloads if the template is ready.
    /// </summary>
    public void SetReportsData(List<proto_structs.AllianceDiary> reportList)
    {
        diaryDataList = reportList;
        UpdateReports();
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    void UpdateReports()
    {
        // 数据没有准备好
        if (_itemTemplate == null || diaryDataList == null)
        {
            return;
        }
        listReports.ReloadData();
    }

    /// <summary>
    /// Sets the banner.
    /// </summary>
    /// <param name="bannerStr">Banner string.</param>
    public void SetBanner(string bannerStr)
    {
        mBannerStr = bannerStr;
        UpdateBanner();
    }

    /// <summary>
    /// 刷新旗子
    /// </summary>
    void UpdateBanner()
    {
        // Waits until both the banner object and a non-empty string exist; the other side's
        // arrival calls this again.
        if (objFlag == null || string.IsNullOrEmpty(mBannerStr)) {
            return;
        }
        objFlag.SetFlagStr(mBannerStr);
    }

    public void onUpgradeClicked()
    {
        App.GUIMgr.OpenDialog(GUIDialogId.AllianceUpgrade);
    }
    
    void OnDestroy()
    {
        // 释放
        if (objFlag != null) {
            App.ResMgr.Unload("AllianceBanner", typeof(GameObject));
        }

        if (_itemTemplate != null) {
            App.ResMgr.Unload("AllianceReportItem", typeof(GameObject));
        }
    }
    #endregion
}
