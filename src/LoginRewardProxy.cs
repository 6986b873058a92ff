/// <summary>
/// Caches the daily quest list that arrives through the socket listener, sorts it by quest id and
/// posts LoginRewardReceived on each update. It also sends claim requests. Until the first reply,
/// all queries see an empty list.
/// </summary>
public class LoginRewardProxy : Proxy
{
    private proto_structs.RpDailyQuests mDailyQuests;

    public override void DoInit() {
        RegisterNetworkHandlers();
    }

    public override void DoDestroy() {
        UnRegisterNetworkHandlers();
    }

    public void RegisterNetworkHandlers() {
        App.SocketMgr.AddListener(common.ResponseId.DAILY_QUESTS, OnRpQuests);
    }

    public void UnRegisterNetworkHandlers() {
        App.SocketMgr.RmListener(common.ResponseId.DAILY_QUESTS, OnRpQuests);
    }
    public System.Collections.Generic.List<proto_structs.DailyQuest> GetRewardList() {
        if (null != mDailyQuests)
        {
            return mDailyQuests.quests;
        }
        // A new empty list is returned each time, so callers never get null.
        return new System.Collections.Generic.List<proto_structs.DailyQuest>();
    }

    /// <summary>
    /// True as soon as any quest is completed but not yet claimed.
    /// </summary>
    public bool CanClaimedReward()
    {
        System.Collections.Generic.List<proto_structs.DailyQuest> dList = GetRewardList();
        for (int i = 0; i < dList.Count; i++)
        {
            if (dList[i].status == proto_structs.DailyQuestStatus.STATUS_COMPLTED)
            {
                return true;
            }
        }
        return false;

    }

    public proto_structs.DailyQuest GetRewardById(uint questId)
    {
        // Find gives null when no quest has that id.
        return GetRewardList().Find(obj => { return obj.questId == questId; });
    }

    public void ClaimReward(uint id, SocketMgr.SuccessCallback successCallback = null, SocketMgr.FailCallbak failCallback = null) {
        proto_structs.RqClaimDailyQuest rqProto = RequestVO.Create<proto_structs.RqClaimDailyQuest>();
        rqProto.questId = id;
        // The sound plays and the callback runs only on success; failCallback is passed through as
        // given.
        App.SocketMgr.SendProto(common.RequestId.H_CLAIM_DAILY_QUEST, rqProto.rqData.seqNum, rqProto, true, ()=>{
            App.SoundMgr.Play("se_other_reward", null);
            if (null != successCallback)
            {
                successCallback();
            }
        }, failCallback);

    }

    void OnRpQuests(object vo) {
        mDailyQuests = vo as proto_structs.RpDailyQuests;
        // The reply's own list is sorted in place, in ascending quest id whatever order it arrived
        // in.
        mDailyQuests.quests.Sort((proto_structs.DailyQuest x, proto_structs.DailyQuest y) => { return x.questId.CompareTo(y.questId); });
        App.EventMgr.Post(EventId.LoginRewardReceived);
    }
}
