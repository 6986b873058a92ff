/*
 * Runs the lucky-draw screen, which has three views: a list of DrawItem cards, a detail panel for
 * the chosen card, and a result area that reveals drop items one at a time. The mediator calls
 * Init and then SetData. Clicking a card leads to OpenDraw, which slides the card aside and shows
 * its detail. A draw calls PrepareDrawAni and then ShowDrawResult, which schedules ShowRetAni and
 * HideDrawEffect as delayed tasks. CloseDraw restores the list. The isTweening flag is raised
 * while these animations run, and result item objects are reused through a queue pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using common;
using UnityEngine;
using proto_structs;
using GDSKit;

public class LuckyDrawDialog : GUIDialog
{
    public UIButton btnBack;
    public GameObject drawList;
    /// <summary>
    /// Fetched from drawList in Init; StartShakingIcon disables it before the cards start shaking
    /// one by one.
    /// </summary>
    private Animator drawListAnimator;
    public DrawDetail drawDetail;
    public GameObject npc;
    public GameObject resultDetail;
    public GameObject dropItemTemplate;
    public UIGrid resultGrid1;
    public UIGrid resultGrid2;
    public GameObject againButtons;
    public UIButton btnOne;
    public UIButton btnTen;
    public UILabel lblBtnOne;
    public UILabel lblBtnTen;
    public UILabel oneCostProp;
    public UILabel oneCostGold;
    public UILabel tenCostProp;
    public UILabel tenCostGold;
    public UILabel resultTip;
    public DropShow dropShow;
	public LuckDrawItemShow itemShowTemp;

    [HideInInspector]
    public DrawItem curDraw;
    [HideInInspector]
    public bool isTweening;
    public List<DrawItem> draws = new List<DrawItem>();
	/// <summary>
	/// Inactive result item objects waiting for reuse; ReturnItemShowGo takes from here before
	/// cloning itemShowTemp.
	/// </summary>
	private Queue<GameObject> itemShowTempPool = new Queue<GameObject>();
	/// <summary>
	/// Result item objects currently placed on screen; CollectAllItemShowObj moves all of them back
	/// to the pool at the start of each new result.
	/// </summary>
	private List<GameObject> dropShowItemList = new List<GameObject>();
	/// <summary>
	/// Horizontal gap between result slots in one row, multiplied by the column in GetItemShowPos.
	/// </summary>
	private float itemShowItemWdith = 195;
    
    /// <summary>
    /// Puts the screen into the card list view. itemShowTemp is kept hidden because it is only the
    /// template that result items are cloned from.
    /// </summary>
    public void Init()
    {
        drawDetail.Init();
        drawDetail.gameObject.SetActive(false);
        drawList.SetActive(true);
        resultDetail.SetActive(false);
        againButtons.SetActive(false);
        npc.SetActive(true);
        dropShow.Init();
        dropShow.gameObject.SetActive(false);
        lblBtnTen.text = DI18n.T("button.ten_draw");
        lblBtnOne.text = DI18n.T("button.once_again");
        drawListAnimator = drawList.GetComponent<Animator>();
        StartShaking();
        resultTip.text = string.Empty;
		itemShowTemp.Init(dropItemTemplate);
		itemShowTemp.gameObject.SetActive(false);
    }

    public void SetData(List<LuckyDraw> drawData)
    {
        // Data entry i goes to card i, so draws must have at least drawData.Count cards. The last
        // card is then always set to null after the loop: with three entries and four cards, cards
        // 0 to 2 get data and card 3 gets null.
        for (int i = 0; i < drawData.Count; i++)
        {
            draws[i].SetData(drawData[i]);
        }

        // NOTE: last drawItem is for buy
        draws[draws.Count - 1].SetData(null);
    }

    public void ShowOpenAnimation()
    {
        App.TaskMgr.Exec(OpenAnimation());
    }

    /// <summary>
    /// 打开某个抽卡Item
    /// </summary>
    public void OpenDraw(DrawItem di)
    {
        // Stays true until the tween's onComplete, so another card click or Back during the slide
        // is ignored.
        isTweening = true;
        curDraw = di;
        // Every other card is hidden. The chosen card stays visible but loses its 'other' child
        // until it arrives.
        foreach (DrawItem drawItem in draws)
        {
            if (drawItem != curDraw)
            {
                drawItem.gameObject.SetActive(false);
                continue;
            }
            drawItem.other.SetActive(false);
        }
        App.SoundMgr.Play("se_other_moveright");
        // Slides the chosen card to local x 1030 over 1 s with a BackOut ease. The detail panel
        // appears and the flag clears only on completion.
        Go.to(curDraw.transform, 1f, new GoTweenConfig()
            .localPosition(new Vector3(1030f, 0f), false)
            .setEaseType(GoEaseType.BackOut)
            .onComplete(delegate(AbstractGoTween go) {
                curDraw.other.SetActive(true);
                ShowDrawDetail();
                isTweening = false;
        }));
    }

    /// <summary>
    /// Returns from the detail or result view to the full card list and clears curDraw.
    /// </summary>
    public void CloseDraw()
    {
        curDraw = null;
        drawList.SetActive(true);
        resultDetail.SetActive(false);
        againButtons.SetActive(false);
        npc.SetActive(true);
        dropShow.gameObject.SetActive(false);
        HideDrawDetail();
        foreach (DrawItem drawItem in draws)
        {
            drawItem.gameObject.SetActive(true);
            drawItem.other.SetActive(true);
        }
        // Makes the UIGrid lay the cards out again, since OpenDraw moved the chosen card by
        // tweening its localPosition.
        drawList.GetComponent<UIGrid>().repositionNow = true;
        StartShaking();
        // The free effects are reset 0.1 s later through a DelayTask, not at once.
        App.TaskMgr.Exec(new DelayTask(ResetAllItemsEffect(), 0.1f));
    }

    private IEnumerator ResetAllItemsEffect()
    {
        int itemTotalCount = draws.Count;
        for (int i = 0; i < itemTotalCount; i++)
        {
            DrawItem item = draws[i];
            item.ResetFreeEffect();
        }
        yield break;
    }

    ///<summary>
    ///抽卡时的。在播放动画前的初始化操作
    ///</summary>
    public void PrepareDrawAni()
    {
        // drawList stays active so the chosen card's icon animation can play. isTweening remains
        // true until ShowRetAni ends.
        isTweening = true;
        drawList.SetActive(true);
        curDraw.other.SetActive(false);
        drawDetail.gameObject.SetActive(false);
        npc.SetActive(false);
        dropShow.gameObject.SetActive(false);
        againButtons.SetActive(false);
        resultDetail.SetActive(false);
    }

    public void ShowDrawResult(List<DropItemVO> ret)
    {
        // The icon animation and effect start now. The results begin revealing at 2 s and the icon
        // effect is torn down at 2.5 s, so the first reveal overlaps the effect by half a second.
        curDraw.icon.GetComponent<Animator>().enabled = true;
        curDraw.icon.GetComponent<Animator>().Play("ani_icon", 0, 0);
        curDraw.icon.transform.FindChild("effect_draw").gameObject.SetActive(true);
        curDraw.HideFreeTuijianEffect();
        App.SoundMgr.Play("se_other_luckydraw_pro");
        App.TaskMgr.Exec(new DelayTask(ShowRetAni(ret), 2));
        App.TaskMgr.Exec(new DelayTask(HideDrawEffect(), 2.5f));
    }

    private IEnumerator HideDrawEffect()
    {
        // CloseDraw may have cleared curDraw during the 2.5 s delay.
        if (curDraw == null)
        {
            yield break;
        }
        curDraw.icon.GetComponent<Animator>().enabled = false;
        curDraw.icon.transform.FindChild("effect_draw").gameObject.SetActive(false);
        // Disabling an Animator leaves properties where the clip last set them, so every sprite
        // under the icon is forced back to full opacity.
        foreach (var item in curDraw.icon.GetComponentsInChildren<UISprite>())
        {
            item.alpha = 1;
        }
        // Hides the card list so only the result area remains.
        drawList.SetActive(false); 
        yield break;
    }

    /// <summary>
    /// If there are several results, each one is placed in a slot. GENERAL and FRAGMENT results
    /// first appear in the large dropShow for 1 s and are then placed plainly; other results
    /// animate into their slot with a 0.48 s wait. A single result is shown only in dropShow, with
    /// bgBig hidden, for 1 s. An empty list goes straight to the buttons.
    /// </summary>
    private IEnumerator ShowRetAni(List<DropItemVO> ret)
    {
        if (resultGrid1 == null || resultGrid2 == null || dropShow == null)
        {
            yield break;
        }

        Transform result1Tran = resultGrid1.transform;
        Transform result2Tran = resultGrid2.transform;

        // Returns the previous result's objects to the pool before the new ones are taken.
        CollectAllItemShowObj();

        resultDetail.SetActive(true);
        //show
        if (ret.Count > 1)
        {
            for (int i = 0; i < ret.Count; i++)
            {
                if (i >0 )
                {
                    App.SoundMgr.Play("se_other_luckydraw_up");
                }
                
                if (dropShow == null)
                {
                    yield break;
                }
                dropShow.gameObject.SetActive(false);
                dropShow.bgBig.gameObject.SetActive(true);
                GameObject itemShowObj = ReturnItemShowGo();
                dropShowItemList.Add(itemShowObj);
                LuckDrawItemShow itemShow = itemShowObj.GetComponent<LuckDrawItemShow>();
                itemShow.Init(dropItemTemplate);
                // Indices 0 to 4 fill resultGrid1 and 5 to 9 fill resultGrid2. For example, index
                // 7 lands in resultGrid2 at column 2.
                Transform parentTran = i < 5 ? result1Tran : result2Tran;
                float waitTime = 0.48f;
                if (ret[i].mDropType == DropItemVO.DropType.GENERAL ||
                    ret[i].mDropType == DropItemVO.DropType.FRAGMENT)
                {
                    itemShowObj.SetActive(false);
                    waitTime = 1;
                    dropShow.gameObject.SetActive(true);
                    dropShow.SetData(ret[i]);
                    yield return new WaitForSeconds(waitTime);
                    itemShowObj.SetActive(true);
                    itemShow.ShowNormal(ret[i], parentTran,GetItemShowPos(i));
                }
                else
                {
                    itemShowObj.SetActive(true);
                    itemShow.ShowWithAnim(ret[i], parentTran,GetItemShowPos(i));
                    yield return new WaitForSeconds(waitTime);
                }
            }
            dropShow.gameObject.SetActive(false);
            yield return ShowButtons();
        }
        else if (ret.Count == 1)
        {
            dropShow.gameObject.SetActive(true);
            dropShow.bgBig.gameObject.SetActive(false);
            dropShow.SetData(ret[0]);
            yield return new WaitForSeconds(1f);
            yield return ShowButtons();
        }
        else
        {
            yield return ShowButtons();
        }

        isTweening = false;
    }

    /// <summary>
    /// Column is index modulo 5 times the slot width: index 7 gives 2 × 195 = 390 on x, with y and
    /// z at 0.
    /// </summary>
    private Vector3 GetItemShowPos( int index)
    {
        int diff = index % 5;
        float posX = diff * itemShowItemWdith;
        return new Vector3(posX, 0, 0);
    }

	/// <summary>
	/// Reuses a pooled object when one exists, otherwise clones itemShowTemp. The caller adds it to
	/// dropShowItemList so it returns to the pool later.
	/// </summary>
	private GameObject ReturnItemShowGo()
	{
		GameObject go = null;
		if (itemShowTempPool.Count>0)
		{
			go = itemShowTempPool.Dequeue();
		}
		else
		{
			go = GameObject.Instantiate(itemShowTemp.gameObject);
		}
		return go;
	}
	private void CollectAllItemShowObj()
	{
		int currentShowListCount = dropShowItemList.Count;
		for (int i = 0; i < currentShowListCount; i++)
		{
			GameObject go = dropShowItemList[i];
			go.SetActive(false);
			itemShowTempPool.Enqueue(go);

		}
		dropShowItemList.Clear();
	}

    private IEnumerator ShowAllRet(List<DropItemVO> rets)
    {
        App.SoundMgr.Play("se_other_reward");

        yield break;
    }

    private IEnumerator ShowButtons(int num = 1)
    {
        againButtons.SetActive(true);

        // Free state is decided again because the draw just made may have used the free draw.
        // SetOnceButton runs after SetCost so that the free case can override the cost labels and
        // the enabled state.
        curDraw.vo.DecideIsFree();
        SetCost(curDraw.vo);
        SetOnceButton(curDraw.vo);

        if (curDraw != null && curDraw.vo != null)
        {
            resultTip.text = curDraw.vo.GetDrawDesc();
        }
        else
        {
            resultTip.text = string.Empty;
        }

        yield break;
    }

    /// <summary>
    /// When consume_type is 2, the gold labels are shown and both buttons are enabled, with the
    /// ten-draw price taken from GetRealGoldCost. Otherwise, the held item count is shown against
    /// the need: holding 7 with quantity 1 gives 7/1 and 7/10, which enables the single button but
    /// not the ten button.
    /// </summary>
    private void SetCost(LuckyDraw vo)
    {
        lucky_draw.composed_luckydraw_consume consume = vo.gds.luckydraw_consume;
        if (consume.consume_type == 2)
        {
            oneCostGold.gameObject.SetActive(true);
            oneCostProp.gameObject.SetActive(false);
            tenCostGold.gameObject.SetActive(true);
            tenCostProp.gameObject.SetActive(false);
            oneCostGold.text = consume.consume_quantity.ToString();
            tenCostGold.text = App.ProxyMgr.LuckyDrawProxy.GetRealGoldCost(consume.consume_quantity, 10).ToString();
            btnOne.isEnabled = true;
            btnTen.isEnabled = true;
        }
        else
        {
            oneCostGold.gameObject.SetActive(false);
            oneCostProp.gameObject.SetActive(true);
            tenCostGold.gameObject.SetActive(false);
            tenCostProp.gameObject.SetActive(true);
            int num = App.ProxyMgr.PlayerItemProxy.GetItemCount(consume.consume_name);
            oneCostProp.text = num + "/" + consume.consume_quantity;
            tenCostProp.text = num + "/" + (consume.consume_quantity * 10);
            btnOne.isEnabled = num >= consume.consume_quantity;
            btnTen.isEnabled = num >= consume.consume_quantity * 10;
        }
    }

    private void SetOnceButton(LuckyDraw vo)
    {
        // The name is compared in lower case here. A free non-vip draw hides both single-cost
        // labels and forces the single button on, whatever SetCost decided.
        if (vo.isFree && !(vo.drawName.ToLower().Equals("vipluckydraw")))
        {
            lblBtnOne.text = DI18n.T("button.free_speedup");
            btnOne.normalSprite = "btn_purple";
            oneCostProp.gameObject.SetActive(false);
            oneCostGold.gameObject.SetActive(false);
            btnOne.isEnabled = true;
        }
        else
        {
            lblBtnOne.text = DI18n.T("button.once_draw");
            btnOne.normalSprite = "btn_blue";
        }
    }

    private void ShowDrawDetail()
    {
        drawDetail.gameObject.SetActive(true);
        drawDetail.SetData(curDraw.vo);
    }

    private void HideDrawDetail()
    {
        drawDetail.Clear();
        drawDetail.gameObject.SetActive(false);
    }

    private void StartShaking()
    {
        // NOTE: 1s后开始(第一个卡面较远,提前晃动会存在特效在不可见范围内)
        App.TaskMgr.Exec(new DelayTask(StartShakingIcon(), 1));
    }

    /// <summary>
    /// 模拟被风吹动的卡面
    /// </summary>
    private IEnumerator StartShakingIcon()
    {
        // The cards start shaking 0.3 s apart, in list order. Any card without an icon or a
        // ShakingObj is skipped but still takes its 0.3 s.
        if (drawListAnimator)
        {
            drawListAnimator.enabled = false;
        }
        
        foreach (DrawItem item in draws)
        {
            yield return new WaitForSeconds(0.3f);
            if (item && item.icon)
            {
                ShakingObj shakeobj = item.icon.GetComponent<ShakingObj>();
                if (shakeobj)
                {
                    shakeobj.StartShaking();
                }
            }
        }
        yield break;
    }

    private IEnumerator OpenAnimation()
    {
        yield break;
    }
}
