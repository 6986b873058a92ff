/*
 * Keeps lucky-draw records from the server and builds LuckyDraw view data by joining each
 * lucky_draw table row with its record. Socket replies either update the records and post
 * LuckyDrawRecordUpdated, or store the draw result and post LuckyDrawResultArrived. Draw sends the
 * request that leads to those replies. The proxy also answers whether any draw is free, open or
 * affordable, and what a gold draw costs.
 */
using System.Collections.Generic;
using common;
using proto_structs;
using GDSKit;

public class LuckyDrawProxy : Proxy
{
    private const float TEN_STREAK_DISCOUNT = 0.9f;

    /// <summary>
    /// Keyed by draw type. LuckyDrawUpdater copies new fields into the stored instance rather than
    /// replacing it, so LuckyDraw objects already holding that record see the new values.
    /// </summary>
    private Dictionary<string, LuckDrawRecord> record_dict = new Dictionary<string, LuckDrawRecord>();

    public List<Reward> LastResult
    {
        get
        {
            return lastResult;
        }
    }
    List<Reward> lastResult;

    public override void DoInit()
    {
        App.SocketMgr.AddListener(ResponseId.LUCKY_DRAW_RECORDS, OnRpLuckyDrawRecords);
        App.SocketMgr.AddListener(ResponseId.LUCKY_DRAW_POND_LIST, OnRpLuckyDrawPondInfoList);
    }

    public override void DoDestroy()
    {
        App.SocketMgr.RmListener(ResponseId.LUCKY_DRAW_RECORDS, OnRpLuckyDrawRecords);
        App.SocketMgr.RmListener(ResponseId.LUCKY_DRAW_POND_LIST, OnRpLuckyDrawPondInfoList);
    }

    private static lucky_draw.lucky_drawFilter bgi;
    public List<LuckyDraw> GetDrawData()
    {
        // The filter accepts every row, so one LuckyDraw is built per lucky_draw row in the order
        // Find returns them.
        List<lucky_draw> pond = lucky_draw.Find(new lucky_draw.lucky_drawFilter(obj =>
        {
            return true;
        }));

        List<LuckyDraw> draws = new List<LuckyDraw>();
        foreach (lucky_draw type in pond)
        {
            LuckyDraw vo = new LuckyDraw();
            vo.drawName = type.luckydraw_type;
            vo.gds = type;
            vo.record = GetRecord(vo.drawName);
            draws.Add(vo);
        }
        return draws;
    }

    //检查是否可以进入抽卡界面， 有免费的抽卡
    public bool IsCanFreeDraw()
    {
        // Returns true as soon as one non-vip draw is free, comparing the name in lower case.
        // DecideIsFree is called on each draw checked.
        List<LuckyDraw> draws = GetDrawData();
        foreach (LuckyDraw draw in draws)
        {   
            draw.DecideIsFree();
            if (draw.isFree && !(draw.drawName.ToLower().Equals("vipluckydraw")))
            {
                return true;
            }
        }
        return false;
    }

    public bool CanDraw()
    {
        List<LuckyDraw> draws = GetDrawData();
        foreach (LuckyDraw draw in draws)
        {
            if (draw.IsOpen())
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckDrawNeed()
    {
        List<LuckyDraw> draws = GetDrawData();
        bool ret = false;
        foreach (LuckyDraw draw in draws)
        {
            if (CheckNeddCondition(draw))
            {
                ret = true;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Checks whether one single draw is affordable: the player's gold for the GOLD type, otherwise
    /// the held count of the consumed item, against consume_quantity.
    /// </summary>
    private bool CheckNeddCondition(LuckyDraw draw)
    {
        LuckyDraw.ConsumeType costType = (LuckyDraw.ConsumeType)draw.gds.luckydraw_consume.consume_type;
        if (costType == LuckyDraw.ConsumeType.GOLD)
        {
            ulong gold = App.ProxyMgr.PlayerProxy.player.gold;
            if (gold >= (ulong)draw.gds.luckydraw_consume.consume_quantity)
            {
                return true;
            }
        }
        else
        {
            int itemNum = App.ProxyMgr.PlayerItemProxy.GetItemCount(draw.gds.luckydraw_consume.consume_name);
            if (itemNum >= draw.gds.luckydraw_consume.consume_quantity)
            {
                return true;
            }
        }
        return false;
    }

    public LuckDrawRecord GetRecord(string type)
    {
        // An unknown type gets an empty record that is stored at once, so later lookups and server
        // updates reach the same object.
        LuckDrawRecord ret = null;
        if (record_dict.TryGetValue(type, out ret))
        {
            return ret;
        }
        else
        {
            ret = new LuckDrawRecord();
            ret.type = type;
            record_dict.Add(type, ret);
            return ret;
        }
    }

    public void Draw(string type, int times, bool isFree)
    {
        RqDrawLucky rq = RequestVO.Create<RqDrawLucky>();
        rq.type = type;
        rq.times = times;
        rq.free = isFree;
        // The reply is not handled here; it comes back through OnRpLuckyDrawPondInfoList.
        App.SocketMgr.SendProto(RequestId.H_DRAW_LUCKY, rq.rqData.seqNum, rq, true);
    }

    private void OnRpLuckyDrawRecords(System.Object vo)
    {
        RpLuckDrawRecords rp = vo as RpLuckDrawRecords;

        // Dictionary.Add throws if the reply lists the same type twice.
        Dictionary<string, proto_structs.LuckDrawRecord> ret = 
            new Dictionary<string, proto_structs.LuckDrawRecord>();
        foreach (proto_structs.LuckDrawRecord record in rp.recs)
        {
            ret.Add(record.type, record);
        }

        GameUtils.UpdateDictionary(ret, record_dict, LuckyDrawUpdater);
        App.EventMgr.Post(EventId.LuckyDrawRecordUpdated, null);
    }

    private void LuckyDrawUpdater(LuckDrawRecord orig, LuckDrawRecord info)
    {
        Utils.Assert(orig.type == info.type, string.Empty);
        orig.dayDrawTimes = info.dayDrawTimes;
        orig.drawTimes = info.drawTimes;
        orig.lastDrawAt = info.lastDrawAt;
    }

    private void OnRpLuckyDrawPondInfoList(System.Object vo)
    {
        RpLuckyDrawPondInfoList rp = vo as RpLuckyDrawPondInfoList;
        this.lastResult = rp.list;
        App.EventMgr.Post(EventId.LuckyDrawResultArrived, lastResult);
    }

    /// <summary>
    /// The discount applies only from 10 draws up and is rounded up. A single cost of 100 gives 300
    /// for three draws, and 1000 × 0.9 = 900 for ten.
    /// </summary>
    public int GetRealGoldCost(int goldSingle, int times)
    {
        int singleTimeSum = goldSingle * times;
        if (times >= 10)
        {
            singleTimeSum = (int)UnityEngine.Mathf.Ceil(singleTimeSum * TEN_STREAK_DISCOUNT);
        }
        return singleTimeSum;
    }
}
