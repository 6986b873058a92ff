/*
 * Drives the instant-finish dialog for a single job. OnOpen takes a job id and an action, looks
 * the job up and fills the view with its title and icon, its time and cost, and a list of speed-up
 * items that fit its type. Heartbeats and job events re-read the job and either refresh the view
 * or close it, while item updates rebuild only the item list. Instant clicks spend gold or a free
 * speed-up, item clicks use or buy one item against this job, and CloseView clears isJobValid so
 * later instant clicks are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using ProtoBuf;

public class InstantFinishMediator : Mediator<InstantFinishDialog>
{
    /// <summary>
    /// Snapshot passed to the dialog's Refresh; rate is the elapsed fraction of the job and ruby
    /// the instant-finish cost.
    /// </summary>
    public class FinishInfo
    {
        public int timeRemain;
        public int ruby;
        public float rate;
        public bool free;
        public JobVO.JobType jobType;
    }

    private string jobId;

    private Action onInstantFinish;

    /// <summary>
    /// Starts true and is cleared only by CloseView; OnBtnInstantClicked checks it before doing
    /// anything.
    /// </summary>
    bool isJobValid = true;

    private string prefabName;

    /// <summary>
    /// Heartbeat and all three job events lead to UpdateSelf; item changes only rebuild the item
    /// list.
    /// </summary>
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.HeartBeat, OnHeartbeat);
        AddListener(EventId.PlayerItemsUpdated, this.OnPlayerItemsUpdated);

        AddListener(EventId.OneJobUpdated, OnJobChanged);
        AddListener(EventId.OneJobAdded, OnJobChanged);
        AddListener(EventId.OneJobRemoving, OnJobChanged);
    }

    public override void OnOpen(object param)
    {
        Tupple<string, Action> t = param as Tupple<string, Action>;
        jobId = t.Item1;
        onInstantFinish = t.Item2;

        JobVO vo = App.ProxyMgr.JobProxy.GetJobByJobID(jobId);

        // An unknown job leaves the view unfilled and without handlers; a later heartbeat or job
        // event reaches UpdateSelf, which closes it while the job is still missing.
        if (null == vo)
        {
            return;
        }

        View.hdlBtnInstantClicked = OnBtnInstantClicked;
        View.SetData(vo.JobID, GetJobInfo(vo), GetFinishInfo(vo));

        View.itemListView.hdlBtnBuyAndUseClicked = OnBtnBuyAndUseClicked;
        View.itemListView.hdlBtnUseClicked = OnBtnUseClicked;

        updateItem(vo);

    }

    private void OnHeartbeat(object param)
    {
        UpdateSelf();
    }

    private void OnJobChanged(object param)
    {
        UpdateSelf();
    }



    /// <summary>
    /// Chooses the item type for the job and gives the view the sorted list for its remaining
    /// seconds.
    /// </summary>
    private void updateItem(JobVO _jobVo)
    {
        proto_structs.PlayerItemType type = getUseItemType(_jobVo.Type);
        List<ItemVO> list = getItemList(type, _jobVo.TimeRemain);
        View.itemListView.SetData(list);
    }

    private void OnPlayerItemsUpdated(object param)
    {
        updateItemList();
    }

    /// <summary>
    /// Re-reads the job by id and does nothing if it is gone, leaving the closing to UpdateSelf.
    /// </summary>
    private void updateItemList()
    {
        JobVO vo = App.ProxyMgr.JobProxy.GetJobByJobID(jobId);
        if (null == vo)
        {
            return;
        }

        updateItem(vo);
    }

    /// <summary>
    /// After a used item the list is rebuilt for new owned counts and time, the view is refreshed
    /// or closed, and a toaster names the item.
    /// </summary>
    private void onUseSuccess(ItemVO _item)
    {
        updateItemList();
        this.UpdateSelf();

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("item_name", _item.name);
        App.GUIMgr.ShowTextToaster(DI18n.T("toaster.item_speedup.used", dict));
    }

    /// <summary>
    /// Building, training, kingdom-quest and satellite-city jobs take general speed-ups, march jobs
    /// as judged by JobProxy.IsMarchJob take march speed-ups, and any other type falls back to the
    /// general type set at the start.
    /// </summary>
    private proto_structs.PlayerItemType getUseItemType(JobVO.JobType _jobType)
    {
        proto_structs.PlayerItemType type = proto_structs.PlayerItemType.ITEM_TYPE_SPEEDUP;
        switch (_jobType)
        {
            case JobVO.JobType.Building:
            case JobVO.JobType.Training:
            case JobVO.JobType.KingdomQuest:
            case JobVO.JobType.SatelliteCityBuilding:
                type = proto_structs.PlayerItemType.ITEM_TYPE_SPEEDUP;
                break;
            default:
                if(JobProxy.IsMarchJob(_jobType))
                {
                    type =  proto_structs.PlayerItemType.ITEM_TYPE_MARCH_SPEEDUP ;
                }
                break;
        }

        return type;
    }

    /// <summary>
    /// Gathers every shop entry whose item matches the type, then owned items of that type the shop
    /// lacks, keyed by item name. canFinishItemCount counts items whose parameter_1 is above the
    /// remaining seconds times 1000; an equal value does not count.
    /// </summary>
    private List<ItemVO> getItemList(proto_structs.PlayerItemType _useItemType, int _remainSec)
    {
        Dictionary<string, ItemVO> itemDic = new Dictionary<string, ItemVO>();
        int canFinishItemCount = 0;

        //shop 요소 중에, speed_up type만.
        GDSKit.shop.Find(delegate(GDSKit.shop obj) {
            GDSKit.item it = GDSKit.item.GetInstance(obj.item_name);
            if (it.item_type == (int)_useItemType)
            {
                ItemVO itemInfo = new ItemVO();
                itemInfo.item = it;
                itemInfo.shop = obj;
                itemInfo.ownCnt = App.ProxyMgr.PlayerItemProxy.GetItemCount(obj.item_name);
                // Dictionary.Add throws if two shop rows share an item name.
                itemDic.Add(obj.item_name, itemInfo);
                if (it.parameter_1 > _remainSec * 1000)
                {
                    canFinishItemCount++;
                }
            }
            return false; // 검색을 끝까지.
        });

        // Owned items already taken from the shop are skipped, so their count comes from
        // GetItemCount above; entries added here have no shop row.
        foreach( KeyValuePair<string,int> dicInfo in App.ProxyMgr.PlayerItemProxy.itemsDict )
        {
            GDSKit.item it = GDSKit.item.GetInstance(dicInfo.Key);
            if (it.item_type != (int)_useItemType) continue;
            if (itemDic.ContainsKey(it.item_name)) continue;
            ItemVO itemInfo = new ItemVO();
            itemInfo.item = it;
            itemInfo.ownCnt = dicInfo.Value;
            itemDic.Add(dicInfo.Key, itemInfo);
            if (it.parameter_1 > _remainSec * 1000)
            {
                canFinishItemCount++;
            }
        }
        

        List<ItemVO> candiateList = new List<ItemVO>(itemDic.Values);
        // Ascending by parameter_1, so the items that can finish the job are the last
        // canFinishItemCount entries.
        candiateList.Sort(delegate(ItemVO x, ItemVO y)
        {
            return x.item.parameter_1.CompareTo(y.item.parameter_1);
        });

        //1개 이상일경우에만 넣자. 완료 가능한 것 중 가장 작은 것을 떼서 맨앞에 가게 만들자.
        if (canFinishItemCount > 0)
        {
            // Index of the smallest item that can finish. With 60 seconds left the limit is 60000;
            // values 10000, 60000, 300000 and 900000 give a count of 2, frontIdx 4 - 2 = 2, and
            // the order becomes 300000, 10000, 60000, 900000.
            int frontIdx = (candiateList.Count - canFinishItemCount);
            ItemVO shape = candiateList[(frontIdx)];
            candiateList.RemoveAt(frontIdx);
            candiateList.Insert(0, shape);
        }

        return candiateList;
    }

    #region JobInfo area

    /// <summary>
    /// Builds the title, description, icon loader and icon name that the dialog's SetData uses,
    /// chosen by job type; a type matched by no branch throws NotImplementedException, which
    /// propagates out of OnOpen.
    /// </summary>
    private Tupple<string, string, InstantFinishDialog.JobSprLoader, string> GetJobInfo(JobVO vo)
    {
        //receive shared info
        Tupple<string,string,InstantFinishDialog.JobSprLoader,string> jobInfo = new Tupple<string, string, InstantFinishDialog.JobSprLoader, string>();

        if (JobProxy.IsBuildingJob(vo.Type))
        {
            // Building jobs read name and level from the city building in the job's slot.
            uint slotId = vo.GetSlotId();
            proto_structs.Building building = App.ProxyMgr.CityProxy.GetBuilding(slotId);

            Utils.AssertNotNull(building);

            jobInfo.Item1 = DI18n.T("building." + building.name + ".name");
            jobInfo.Item2 = DI18n.T("common.level") + " " + building.level;
            jobInfo.Item3 = LoadBuildingSprCo;
            jobInfo.Item4 = "building_icon_" + building.name.ToLower();
        }
        else
        {
            if (vo.Type == JobVO.JobType.Training)
            {
                JobVO.TrainingJobArgs args = vo.TrainingArgs; 

                Utils.AssertNotNull(args);
                jobInfo.Item1 = DI18n.T("troop." + args.type + "_" + args.level + ".name");
                // Training titles add the troop quantity in parentheses after the troop name.
                jobInfo.Item1 += ("(" + args.quantity + ")");

                jobInfo.Item2 = string.Empty; 
                jobInfo.Item3 = LoadTroopSprCo;
                jobInfo.Item4 = args.type + "_" + args.level ;
            }
            else if (vo.Type == JobVO.JobType.KingdomQuest)
            {
                proto_structs.DailyKingdomQuest quest = App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestInfoByJobID(vo.JobID);
                if (null != quest)
                {
                    jobInfo.Item1 = DI18n.T("daily_quest." + quest.questId + ".name");
                    jobInfo.Item2 = string.Empty; 
                    jobInfo.Item3 = LoadKingdomSprCo;
                    jobInfo.Item4 = "DailyKingdomQuestIcon";
                }
            }
            else if (vo.Type == JobVO.JobType.March || vo.Type == JobVO.JobType.Retreat)
            {
                // March and retreat jobs look up their march by MarchId, while transport, mining
                // and reinforce jobs below look it up by the job id.
                String marchId = vo.MarchId;
                MarchVO marchVO = App.ProxyMgr.MarchProxy.GetMarchByMarchId(marchId);

                jobInfo.Item1 = marchVO.GetOrientationDesc() + " " + marchVO.GetDestinationName();
                jobInfo.Item2 = string.Empty; 
                jobInfo.Item3 = LoadTroopSprCo;
                jobInfo.Item4 = "cavalry_1";    // 임시 아이콘
            }
            else if ( vo.Type == JobVO.JobType.Transport )
            {
                String jobId = vo.JobID;
                MarchVO marchVO = App.ProxyMgr.MarchProxy.GetMarchByMarchId(jobId);

                jobInfo.Item1 = marchVO.GetOrientationDesc() + marchVO.MarchInfo.pvpTargetInfo.rpPlayerInfo.playerName + DI18n.T("common.player_castle");
                jobInfo.Item2 = string.Empty;
                jobInfo.Item3 = LoadKingdomSprCo;
                jobInfo.Item4 = "quest_icon_transport";    // 임시 아이콘
            }
            else if ( vo.Type == JobVO.JobType.Mining )
            {
                String jobId = vo.JobID;
                MarchVO marchVO = App.ProxyMgr.MarchProxy.GetMarchByMarchId(jobId);

                jobInfo.Item1 = marchVO.GetOrientationDesc() + " " + marchVO.GetDestinationName();
                jobInfo.Item2 = string.Empty;
                jobInfo.Item3 = LoadKingdomSprCo;
                jobInfo.Item4 = "quest_icon_transport";    // 임시 아이콘
            }
            else if (vo.Type == JobVO.JobType.Reinforce)
            {
                String jobId = vo.JobID;
                MarchVO marchVO = App.ProxyMgr.MarchProxy.GetMarchByMarchId(jobId);
                jobInfo.Item1 = marchVO.GetOrientationDesc() + " " + marchVO.GetDestinationName();
                jobInfo.Item2 = string.Empty;
                jobInfo.Item3 = LoadTroopSprCo;
                jobInfo.Item4 = "cavalry_1"; 
            }
            else if(vo.Type == JobVO.JobType.Research)
            {
                String jobId = vo.JobID;
                string researchId = vo.GetResearchName();
                jobInfo.Item1 = DI18n.T("research." + researchId + ".name");

                // The level shown is the current research level from ResearchProxy.
                int researchLvl = App.ProxyMgr.ResearchProxy.GetResearchLevel(researchId);
                jobInfo.Item2 = DI18n.T("common.level") + " " +  researchLvl.ToString();
                jobInfo.Item3 = loadResearchSpCo;
                jobInfo.Item4 = researchId; 
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        return jobInfo;
    }

    /// <summary>
    /// Each texture loader shows the texture and hides the sprite, then sets the texture and its
    /// anchor size: 200 by 200 here, 256 by 256 for kingdom icons, 200 by 294 for troops. All
    /// loaders end with yield break, so each finishes in its first step.
    /// </summary>
    private IEnumerator LoadBuildingSprCo(UISprite researchIcon, LoadTexture texIcon, string prefabName)
    {
        researchIcon.gameObject.SetActive(false);
        texIcon.gameObject.SetActive(true);

        string resPath = prefabName;
        texIcon.spriteName = resPath;
        texIcon.GetComponent<GUIAnchor>().Width = 200;
        texIcon.GetComponent<GUIAnchor>().Height = 200;

        yield break;
    }

    private IEnumerator LoadKingdomSprCo(UISprite researchIcon, LoadTexture texIcon, string textureName)
    {
        texIcon.gameObject.SetActive(true);
        researchIcon.gameObject.SetActive(false);

        texIcon.spriteName = textureName;
        texIcon.GetComponent<GUIAnchor>().Width = 256;
        texIcon.GetComponent<GUIAnchor>().Height = 256;

        yield break;
        
    }

        private IEnumerator LoadTroopSprCo(UISprite researchIcon,LoadTexture texIcon, string textureName)
    {
        texIcon.gameObject.SetActive(true);
        researchIcon.gameObject.SetActive(false);

        texIcon.spriteName = textureName;
        texIcon.GetComponent<GUIAnchor>().Width = 200;
        texIcon.GetComponent<GUIAnchor>().Height = 294;

        yield break;
    }
        
        /// <summary>
        /// Research icons use the sprite instead, hiding the texture and leaving its size alone.
        /// </summary>
        private IEnumerator loadResearchSpCo(UISprite researchIcon,LoadTexture texIcon, string textureName)
        {
            texIcon.gameObject.SetActive(false);
            researchIcon.gameObject.SetActive(true);
            researchIcon.spriteName = textureName; 
            yield break;
            
        }

        #endregion

        /// <summary>
        /// rate is the elapsed fraction: a 600-second job with 150 left gives 1 - 0.25 = 0.75. A
        /// zero Duration makes the float division infinite or NaN rather than throwing.
        /// </summary>
        private FinishInfo GetFinishInfo(JobVO vo)
        {
            return new FinishInfo
            {
                timeRemain = vo.TimeRemain,
                ruby = App.ProxyMgr.JobProxy.GetInstantFinishRuby(vo.JobID),
                rate = 1.0f - vo.TimeRemain / (float) vo.Duration,
                free = vo.FreeSpeedup,
                jobType = vo.Type
            };
        }

    /// <summary>
    /// Closes when the job is gone, finished or of a type not listed.
    /// </summary>
    private void UpdateSelf()
    {
        JobVO vo = App.ProxyMgr.JobProxy.GetJobByJobID(jobId);

        if (null == vo)
        {
            CloseView();
            return;
        }

        switch (vo.Type)
        {
            case JobVO.JobType.Building:
            case JobVO.JobType.Retreat:
            case JobVO.JobType.Training:
            case JobVO.JobType.March:
            case JobVO.JobType.Reinforce:
            case JobVO.JobType.Research:
            case JobVO.JobType.Transport:
            case JobVO.JobType.Mining:
            case JobVO.JobType.KingdomQuest:
            case JobVO.JobType.SatelliteCityBuilding:
            // Only time, cost, progress and buttons are refreshed here; title, icon and item list
            // stay as OnOpen or the last item update set them.
            if (!vo.HasFinish)
            {
                View.Refresh(GetFinishInfo(vo));
            }
            else
            {
                CloseView();
            }
                break;
            default:
                CloseView();
                break;
        }
    }

    private void CloseView()
    {
        // Cleared before closing, so instant clicks handled after this point are ignored even
        // while the view is still on screen.
        isJobValid = false;

        if( null != View )
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }
    }

    /// <summary>
    /// Re-reads the job rather than relying on the dialog; a vanished job shows an expired popup.
    /// </summary>
    private void OnBtnInstantClicked(string jobId)
    {
        if (!isJobValid)
        {
            return;
        }

        JobVO vo = App.ProxyMgr.JobProxy.GetJobByJobID(jobId);
        if (null == vo)
        {
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.job-expired"));
            return;
        }

        // Free speed-ups are requested with no callbacks; the dialog then relies on UpdateSelf to
        // close once the job finishes or disappears.
        if (vo.FreeSpeedup)
        {
            App.ProxyMgr.JobProxy.RequestInstantJob(vo.JobID, null, null);
            return;
        }

        // Cost is cast to ulong to compare against the player's gold; too little gold opens the
        // item-operation dialog in shop mode and keeps this one open.
        ulong instantFinishCost = (ulong)App.ProxyMgr.JobProxy.GetInstantFinishRuby(vo.JobID);

        if (App.ProxyMgr.PlayerProxy.player.gold < instantFinishCost)
        {
            ItemOperationRequest req = new ItemOperationRequest();
            req.opType = ItemOperationType.VisitShop;
            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, req);
            return;
        }
            
        // Only a paid instant finish closes the dialog directly, when the request succeeds.
        SocketMgr.SuccessCallback hdlSuc = delegate{ CloseView(); };
        App.ProxyMgr.JobProxy.RequestInstantJob(vo.JobID, hdlSuc, null);
    }

    /// <summary>
    /// Buys and uses one item against this job: the job id is serialized with protobuf-net into
    /// SpeedUpItemArgs and sent as bytes. Success refreshes only while View still exists; failure
    /// does nothing.
    /// </summary>
    private void OnBtnBuyAndUseClicked(ItemVO itemVO)
    {
        proto_structs.SpeedUpItemArgs param = new proto_structs.SpeedUpItemArgs() ;
        SocketMgr.SuccessCallback sucCB = delegate {
            if(null != View)
                onUseSuccess(itemVO);
        };
        SocketMgr.FailCallbak failCB = delegate { };

        param.jobId = this.jobId;
        using (MemoryStream stream = new MemoryStream())
        {

            Serializer.Serialize<proto_structs.SpeedUpItemArgs>(stream, param);
            App.ProxyMgr.PlayerItemProxy.BuyAndUseItem(itemVO.item.item_name , 1, stream.ToArray(), sucCB, failCB);
        }
    }

        /// <summary>
        /// Same request as OnBtnBuyAndUseClicked, but spends one owned item instead of buying it.
        /// </summary>
        private void OnBtnUseClicked(ItemVO itemVO)
        {
            proto_structs.SpeedUpItemArgs param = new proto_structs.SpeedUpItemArgs();
            SocketMgr.SuccessCallback sucCB = delegate
            {
                if (null != View)
                    onUseSuccess(itemVO);
            };
            SocketMgr.FailCallbak failCB = delegate { };

            param.jobId = this.jobId;
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize<proto_structs.SpeedUpItemArgs>(stream, param);
                App.ProxyMgr.PlayerItemProxy.UseItem(itemVO.item.item_name, 1, stream.ToArray(), sucCB, failCB);
            }
        }
}
