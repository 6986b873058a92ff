/*
 * Connects the lucky-draw dialog to LuckyDrawProxy and the event system. On register it resizes
 * the dialog, raises the pay menu's layer and wires the click and event listeners; on open it
 * initialises the view and loads draw data. Card clicks open the detail view. The draw buttons
 * check gold and send a request, and LuckyDrawResultArrived turns the returned rewards into
 * DropItemVO entries for the view. A HeartBeat listener is kept only while some draw still has
 * cooldown time left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using GDSKit;
using UnityEngine;

public class LuckyDrawMediator : Mediator<LuckyDrawDialog>
{
    /// <summary>
    /// DrawOne compares against this case-sensitively, whereas the view and the proxy lower-case
    /// the draw name first.
    /// </summary>
    private const string vipdrawType = "vipluckydraw";

    /// <summary>
    /// Decides what Back does: it closes the detail view when true and the whole dialog when false.
    /// </summary>
    private bool mIsInDetailView;
    // 缓存 正在计时的Draw
    private List<DrawItem> mUpdateDraw = new List<DrawItem>(2);
	// 移除正在计时的Draw
	private List<DrawItem> mRemoveDraw = new List<DrawItem>(2);

    /// <summary>
    /// A snapshot of owned generals taken in Draw. Each newly won general is appended while the
    /// rewards are mapped, so a second copy of the same general in one ten-draw is shown as
    /// fragments.
    /// </summary>
    private List<General> generals = new List<General>();

    override public void OnRegister()
    {
        base.OnRegister();

        ResizeSelf(App.GUIMgr.uiContainer.GetComponent<GUIAnchor>().Size);
        // Raised to 3000 here and set back to 0 in OnRemove.
        App.GUIMgr.MainChrome.ChangeMenuLayer(App.GUIMgr.MainChrome.payMenu.gameObject, 3000);
        AddListeners();
    }

    override public void OnRemove()
    {
        App.GUIMgr.MainChrome.ChangeMenuLayer(App.GUIMgr.MainChrome.payMenu.gameObject, 0);
        base.OnRemove();
    }

    override public void OnOpen(System.Object param)
    {
        View.Init();
        // Uses the same path as a server record update to fill the cards and start the cooldown
        // heartbeat.
        OnDrawRecordUpdated(null);
    }

    override public void OnOpened()
    {
        View.ShowOpenAnimation();
    }

    public void ShowNPC()
    {
        View.npc.SetActive(true);
    }

    private void AddListeners()
    {
        AddListener(EventId.LuckyDrawResultArrived, OnDrawed);
        AddListener(EventId.LuckyDrawRecordUpdated, OnDrawRecordUpdated);
        UIEventListener.Get(View.btnBack.gameObject).onClick += CloseSelf;
        UIEventListener.Get(View.drawDetail.btnOne.gameObject).onClick += DrawOne;
        UIEventListener.Get(View.drawDetail.btnTen.gameObject).onClick += DrawTen;

        UIEventListener.Get(View.btnOne.gameObject).onClick += DrawOne;
        UIEventListener.Get(View.btnTen.gameObject).onClick += DrawTen;

        foreach (DrawItem item in View.draws)
        {
            // Every card routes to OpenDraw, which reads the DrawItem component from the clicked
            // object.
            UIEventListener.Get(item.gameObject).onClick += OpenDraw;
        }

        //FTE
        FTEMask.AddTrigger("LuckyDraw_OpenSuperDraw", View.draws[1].gameObject, -1, Vector3.zero, new Vector3(0f, 400f));
        FTEMask.AddTrigger("LuckyDraw_DrawFree", View.drawDetail.btnOne.gameObject, 5);
        FTEMask.AddTrigger("LuckyDraw_Back", View.btnBack.gameObject, 1);
    }

    private void OpenDraw(GameObject go)
    {
        // Ignores the click while a tween runs, on the card already open, on a card with no vo,
        // and on a card that is not open. Otherwise the free state is refreshed before the view
        // shows the detail.
        if (View.isTweening)
        {
            return;
        }

        DrawItem di = go.GetComponent<DrawItem>();
        // Runs for every click that passes the tween check, even when the card is then ignored.
        di.HideFreeTuijianEffect();
        if (View.curDraw == di)
        {
            return;
        }
        if (di.vo != null)
        {
            if (!di.vo.IsOpen())
            {
                return;
            }
            mIsInDetailView = true;
            di.vo.DecideIsFree();
            View.OpenDraw(di);
        }
    }
        
    private void CloseSelf(GameObject go)
    {
        if (View.isTweening)
        {
            return;
        }
        // Back either returns from the detail view to the list or closes the dialog; it does
        // nothing during a tween.
        if (mIsInDetailView)
        {
            mIsInDetailView = false;
            View.CloseDraw();
        }
        else
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }
    }

    private void ResizeSelf(Vector2 newSize)
    {
        // Matches this dialog's anchor to the given size and asks the current dialog template to
        // update its content size.
        GUIAnchor anchor = gameObject.GetComponent<GUIAnchor>();
        if (null != anchor)
        {
            anchor.Size = newSize;
            anchor.ForceUpdateLayouts(false);
        }

        //detects and adjusts if the current dialog supports adjustment
        GUIMgr.GUIDialogItem dialog = App.GUIMgr.GetCurrentDialog();
        if (dialog != null)
        {
            App.GUIMgr.GetCurrentDialog().template.UpdateContentSize();
        }
    }

    ///<summary>
    ///抽卡成功
    ///</summary>
    private IEnumerator ShowDrawResult(List<Reward> rets)
    {
        //show
        List<DropItemVO> vos = new List<DropItemVO>();
        // Maps each Reward by type. A general already owned becomes fragments, with the count
        // taken from the fragment table row named after the general plus "_fragment". A new
        // general shows without a count. Items and fragments carry their reward count. Any other
        // type throws, so the whole batch is not shown.
        for (int i = 0; i < rets.Count; i++)
        {
            DropItemVO vo = null;
            if (rets[i].type == ItemType.ITEM_GENERAL)
            {
                if (HasGeneral(rets[i].name))
                {
                    vo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                    general_fragment_state gfs = App.GDSMgr.Getgeneral_fragment_state(rets[i].name + "_fragment");
                    vo.count = gfs.generl_exchange_fragment;
                    vo.style = DropItemVO.DropStyle.LuckyDraw;
                    vo.isShowName = false;
                    vo.isShowCount = true;
                    vo.mGeneralInfo.isTransmuted = true;
                }
                else
                {
                    General newGeneral = new General();
                    newGeneral.name = rets[i].name;
                    generals.Add(newGeneral);
                    vo = new DropItemVO(DropItemVO.DropType.GENERAL);
                    vo.style = DropItemVO.DropStyle.NoCount;
                    vo.isShowCount = false;
					vo.isShowName = false;
                }
                vo.mGeneralInfo.name = rets[i].name;
                // GeneralFinalInfos must hold an entry for every general name a draw can return,
                // or this indexer fails.
                vo.quality = App.ProxyMgr.GeneralProxy.GeneralFinalInfos[rets[i].name].quality;
            }
            else if (rets[i].type == ItemType.ITEM_NORMAL)
            {
                vo = new DropItemVO(DropItemVO.DropType.ITEM);
                item itemGDS = item.GetInstance(rets[i].name);
                vo.mItemInfo.iconName = itemGDS.item_icon;
                vo.mItemInfo.itemName = rets[i].name;
                vo.quality = itemGDS.item_quality;
                vo.count = (int)rets[i].num;
                vo.style = DropItemVO.DropStyle.LuckyDraw;
                vo.isShowName = false;
            }
            else if (rets[i].type == ItemType.ITEM_GENERAL_FRAGMENTS)
            {
                vo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                vo.style = DropItemVO.DropStyle.LuckyDraw;
                general_fragment_state gfs = App.GDSMgr.Getgeneral_fragment_state(rets[i].name);
                // Fragments take the quality of the general their table row maps to.
                vo.quality = App.ProxyMgr.GeneralProxy.GeneralFinalInfos[gfs.fragment_matching_general].quality;
                vo.mGeneralInfo.name = gfs.fragment_matching_general;
                vo.count = (int)rets[i].num;
                vo.isShowName = false;
                vo.isShowCount = true;
            }
            else
            {
                throw new NotImplementedException();
            }
            vos.Add(vo);
        }
        View.ShowDrawResult(vos);
        yield break;
    }

    bool HasGeneral(string name)
    {
        return generals.Exists(g => g.name == name);
    }

    private void DrawOne(GameObject go)
    {
        if (View.curDraw.vo.IsOpen() == false)
        {
            return;
        }

        // The vip draw is never sent as free; other draws use the free flag decided when the card
        // was opened or refreshed.
        if (View.curDraw.vo.drawName.Equals(vipdrawType))
        {
            Draw(1, false);
        }
        else
        {
            Draw(1, View.curDraw.vo.isFree);
        }
    }

    private void DrawTen(GameObject go)
    {
        Draw(10, false);
    }

    private void Draw(int times, bool isFree)
    {
        // Only paid draws of consume_type 2 are checked. Ten draws at 100 each cost 900 after the
        // discount; if the player has less gold, the shop dialog opens and no request is sent.
        if (!isFree && View.curDraw.vo.gds.luckydraw_consume.consume_type == 2)
        {
            int goldCost = App.ProxyMgr.LuckyDrawProxy.GetRealGoldCost(View.curDraw.vo.gds.luckydraw_consume.consume_quantity, times);
            if ((ulong)goldCost > App.ProxyMgr.PlayerProxy.player.gold)
            {
                ItemOperationRequest req = new ItemOperationRequest();
                req.opType = ItemOperationType.VisitShop;
                App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, req);
                return;
            }
        }

        // The owned-general snapshot is refreshed right before the request so that HasGeneral sees
        // the state from before this draw.
        generals.Clear();
        generals.AddRange(App.ProxyMgr.GeneralProxy.GeneralList.generalList);
        View.PrepareDrawAni();
        App.ProxyMgr.LuckyDrawProxy.Draw(View.curDraw.vo.drawName, times, isFree);
    }

    private void OnDrawed(System.Object param)
    {
        // The proxy posts its stored result list as the event parameter.
        App.TaskMgr.Exec(ShowDrawResult(param as List<Reward>));
    }


    private void OnDrawRecordUpdated(System.Object param)
    {
        // Rebuilds the timing list from scratch. Draw data i goes to card i, and only draws with
        // positive cooldown are timed. The HasListener check keeps the heartbeat from being added
        // twice.
        mUpdateDraw.Clear();
        List<LuckyDraw> datas =  App.ProxyMgr.LuckyDrawProxy.GetDrawData();
        for (int i = 0; i < datas.Count; i++)
        {
            View.draws[i].SetData(datas[i]);
            int seconds = datas[i].GetLeftCDTime();
            if (seconds > 0)
            {
                mUpdateDraw.Add(View.draws[i]);
            }
        }

		if (View.curDraw != null)
		{
			//抽卡完成后，直接隐藏免费抽卡效果
			View.curDraw.HideFreeTuijianEffect();
		}

        if (mUpdateDraw.Count > 0 && !HasListener(EventId.HeartBeat))
        {
            AddListener(EventId.HeartBeat, OnHeartBeat);
        }
    }

    private void OnHeartBeat(System.Object param)
    {
        mRemoveDraw.Clear();
        // Finished draws are collected in mRemoveDraw and removed after the loop, because a List
        // cannot be changed while foreach enumerates it. If the detail view shows a draw whose
        // cooldown just ended, its free state and buttons are refreshed.
        foreach (DrawItem defai in mUpdateDraw)
        {
            int rest = defai.vo.GetLeftCDTime();
            if (rest > 0)
            {
                defai.UpdateCDTime(rest);
            }
            else
            {
                defai.ShowCDDone();
                if (mIsInDetailView && View.curDraw == defai)
                {
                    View.curDraw.vo.DecideIsFree();
                    View.drawDetail.UpdateButtons(View.curDraw.vo);
                }
                mRemoveDraw.Add(defai);
            }
        }
		foreach (DrawItem defai in mRemoveDraw)
        {
            mUpdateDraw.Remove(defai);
        }
        // The heartbeat listener is dropped once no draw is timing; OnDrawRecordUpdated adds it
        // again when needed.
        if (mUpdateDraw.Count == 0)
        {
            RmListener(EventId.HeartBeat);
        }
    }
}
