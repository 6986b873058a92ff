/*
 * Drives the alliance donation panel: four rows (silver, food, wood, item), each with a slider and
 * a text input kept in step, plus a ranking list with a pinned row for the player. InitStatic must
 * run first, since it wires every list, slider and input callback. The owner then supplies
 * resources through SetResourceData, points through SetDonateData and rankings through
 * SetRankData. Row limits and the estimated gain are derived from those cached values. Donating,
 * opening the store and switching ranking tabs are forwarded to the public handler delegates,
 * which the view never sets itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AllianceContributionView : GUIView
{
    public UILabel lblTextRank;
    public UILabel lblTextPlayerName;
    public UILabel lblTextPoint;

    public UILabel lblDailyRank1;
    public UILabel lblTotalRank1;

    public UILabel lblDailyRank2;
    public UILabel lblTotalRank2;

    public UILabel lblDonate;

    public UILabel lblJumpToStore;

    public LoadTexture texItem;

    public ListView lsvRankList;
    public GameObject myRankItem;
    public UIToggle tglDailyRank;
    public UIToggle tglTotalRank;

    public UISlider[] sliderArray;
    public UIInput[] iptArray;
    public UILabel[] lblInputSuffixArray;

    public UIButton btnDonate;
    public UIButton btnJumpToStore;

    public UILabel lblTotalDonatePrefix;
    public UILabel lblTotalDonate;          // 个人联盟总贡献度
    public UILabel lblTotalDonate2;
    public UILabel lblCurDonate;            // 当前加贡献度
    public UILabel lblDailyDonatePrefix;
    public UILabel lblDailyDonate;          // 当日贡献度
    public UILabel lblDailyLimitPrefix;
    public UILabel lblDailyLimit;           // 当日上限

    /// <summary>
    /// Receives the non-empty donation list built by GetDonateArgument, either directly or after
    /// the double-confirm dialog.
    /// </summary>
    public Action<List<AllianceProxy.DonateWhat>> donateHandler;
    public Action jumpToStoreHandler;

    /// <summary>
    /// Called with the ranking type chosen in OnToggleChanged.
    /// </summary>
    public Action<proto_structs.DonateListType> switchToggleHandler;

    /* VO */
    private AllianceContributionMediator.ResourceVO resourceVO;
    private AllianceContributionMediator.RankVO rankVO;

    /// <summary>
    /// Read by RefreshEstimateNumber for today's points; treated as zero until SetDonateData runs.
    /// </summary>
    private proto_structs.RpAlliancePlayerDonatePoints donateData;  // 加缓存让变动时能自动更新entry上的显示
    private long dailyLimit;

    /// <summary>
    /// Pool of deactivated ranking rows; the list takes rows from here before cloning myRankItem
    /// and returns them here when they scroll out.
    /// </summary>
    private Queue<GameObject> rankItems = new Queue<GameObject>();

    /// <summary>
    /// One-time setup of labels and callbacks; the list, slider and input closures read rankVO,
    /// resourceVO and donateData at call time, so later data calls need no re-wiring.
    /// </summary>
    public void InitStatic()
    {
        string itemName = ContributionHardcoded.ItemGDS().contribute_content.contribute_name;
        texItem.spriteName = GDSKit.item.GetInstance(itemName).item_icon;
        // Tapping the donation item's icon opens the item info dialog for that same item name.
        UIEventListener.Get(texItem.gameObject).onClick = (go) => {
            ItemInfoMediator.ItemInfoVM vo = new ItemInfoMediator.ItemInfoVM();
            vo.type = DropItemVO.DropType.ITEM;
            vo.name = itemName;
            App.GUIMgr.OpenDialog(GUIDialogId.ItemInfo, vo);
        };
        lblTextRank.text = DI18n.T("dialog.contribute.rank_place");
        lblTextPlayerName.text = DI18n.T("dialog.contribute.rank_playername");
        lblTextPoint.text = DI18n.T("dialog.contribute.rank_num");

        // 联盟榜
        lblDailyRank1.text = DI18n.T("dialog.contribute.rank_today");
        lblDailyRank2.text = DI18n.T("dialog.contribute.rank_today");
        lblTotalRank1.text = DI18n.T("dialog.contribute.rank_history");
        lblTotalRank2.text = DI18n.T("dialog.contribute.rank_history");

        lblTotalDonatePrefix.text = DI18n.T("dialog.contribute.total");
        lblDailyDonatePrefix.text = DI18n.T("dialog.contribute.gain_today");
        lblDailyLimitPrefix.text = DI18n.T("dialog.contribute.max_today");

        lblDonate.text = DI18n.T("button.contribute");

        lblJumpToStore.text = DI18n.T("button.alliance_shop");

        // The list shows nothing until SetRankData supplies a non-null rankVO.
        lsvRankList.getItemCountHandler = () => rankVO == null ? 0 : rankVO.scoreInfos.Count;
        // Every row has the height of the template's GUIAnchor, so all rows are the same size.
        lsvRankList.getItemHeightHandler = (int idx) => myRankItem.GetComponent<GUIAnchor>().Height;
        lsvRankList.getItemHandler = (int idx) => {
            GameObject item = rankItems.Count == 0 ? GameObject.Instantiate(myRankItem) as GameObject : rankItems.Dequeue();
            item.SetActive(true);
            return item;
        };
        lsvRankList.returnItemHandler = (go, idx) => {
            go.SetActive(false);
            rankItems.Enqueue(go);
        };
        lsvRankList.updateItemDataHandler = (go, idx) => {
            AllianceDonateListItem item = go.GetComponent<AllianceDonateListItem>();
            proto_structs.AllianceDonateScore score = rankVO.scoreInfos[idx];
            // Rank is the zero-based list index plus one; a row is highlighted when its player id
            // matches the local player's.
            item.SetData(idx + 1, score.playerName, score.donateScore, score.playerId == App.ProxyMgr.PlayerProxy.playerId);
        };

        // Slider indices 0 to 3 match the resource order that GetMaxInput and GetDonateArgument
        // use.
        SetupPgbHooks(0);
        SetupPgbHooks(1);
        SetupPgbHooks(2);
        SetupPgbHooks(3);

        SetupInputField(iptArray[0], 0);
        SetupInputField(iptArray[1], 1);
        SetupInputField(iptArray[2], 2);
        SetupInputField(iptArray[3], 3);


        btnDonate.isEnabled = true;
        btnJumpToStore.isEnabled = true;

        // Suffix i reads the config of its row's resource (0 silver, 1 food, 2 wood, 3 item);
        // any further row reads config entry i + 1.
        for (int i = 0; i < lblInputSuffixArray.Length; i++) {
            int num = i == 0 ? ContributionHardcoded.SilverGDS().contribute_content.contribute_quantity
                    : i == 1 ? ContributionHardcoded.FoodGDS().contribute_content.contribute_quantity
                    : i == 2 ? ContributionHardcoded.WoodGDS().contribute_content.contribute_quantity
                    : i == 3 ? ContributionHardcoded.ItemGDS().contribute_content.contribute_quantity
                    : GDSKit.alliance_contribute.GetInstance(i + 1).contribute_content.contribute_quantity;
            // The suffix shows how much raw resource one unit of input stands for.
            string str = ContributionHardcoded.PoorNamedSuffix(num);
            lblInputSuffixArray[i].text = str;
        }
    }

    /// <summary>
    /// Links a slider to its input, in units from 0 to GetMaxInput(idx).
    /// </summary>
    void SetupPgbHooks(int idx)
    {
        // 进度条拖动时改变Label的数值，并刷新增加值预览
        int t = idx;
        sliderArray[t].onChange.Add(new EventDelegate(() =>
        {
            // Converts the slider fraction to whole units; with a max of 50, a value of 0.5 writes
            // "25".
            iptArray[t].value = Progress(t, sliderArray[t].value).ToString();
            RefreshEstimateNumber();
        }));
        // 拖动结束后，从输入框获取当前值，反加到pgb上
        sliderArray[t].onDragFinished += () => sliderArray[t].value = BackProgress(t);
    }

    /// <summary>
    /// On submit, sanitizes the typed amount, then moves the slider and the estimate to match it.
    /// </summary>
    void SetupInputField(UIInput ipt, int idx)
    {
        int t = idx;
        ipt.defaultText = 0.ToString();
        ipt.onSubmit.Add(new EventDelegate(() =>
        {
            // 越界时重新覆盖input
            long val = 0;
            // Clamps to [0, GetMaxInput]; text that does not parse as long becomes 0.
            if (long.TryParse(ipt.value, out val)) {
                ulong maxi = GetMaxInput(idx);
                if (val < 0) {
                    ipt.value = (0).ToString();
                } else if ((ulong)val > maxi) {
                    ipt.value = maxi.ToString();
                }
            } else {
                ipt.value = (0).ToString();
            }
            // Runs after clamping, so the slider always reflects the stored text.
            sliderArray[t].value = BackProgress(t);
            RefreshEstimateNumber();
        }));
    }

    /// 关窗时调用
    public void Reset()
    {
        myRankItem.SetActive(false);
        lblTotalDonate.text = "-";
        lblTotalDonate2.text = "-";
        lblDailyDonate.text = "-";
        lblDailyLimit.text = "-";

        resourceVO = null;
        rankVO = null;

        ResetInput();
    }

    public void ResetInput()
    {
        foreach (UISlider slider in sliderArray) {
            slider.value = 0.0f;
        }
        foreach (UIInput ipt in iptArray) {
            ipt.value = (0).ToString();
        }
        lblCurDonate.text = (0).ToString();
    }

    /// <summary>
    /// Only caches the value; input limits read it lazily through GetMaxInput.
    /// </summary>
    public void SetResourceData(AllianceContributionMediator.ResourceVO vo)
    {
        resourceVO = vo;
    }

    /// <summary>
    /// The daily limit label comes from the alliance proxy, not from the data received here.
    /// </summary>
    public void SetDonateData(proto_structs.RpAlliancePlayerDonatePoints data)
    {
        donateData = data;  // 缓存

        lblTotalDonate.text = data.donatePoints.ToString();
        lblTotalDonate2.text = data.donatePoints.ToString();
        lblDailyDonate.text = data.dailyContributePoints.ToString();
        lblDailyLimit.text = App.ProxyMgr.AllianceProxy.DailyDonateLimit().ToString();
    }

    long GetDonationDailyLimit()
    {
        Utils.Assert(App.ProxyMgr.AllianceProxy.HasAlliance(), string.Empty);
        return 1000000;
    }

    /// <summary>
    /// A null VO or a rank of 0 or less hides the pinned own-rank row; otherwise that row gets the
    /// player's name and score and the self colour.
    /// </summary>
    public void SetRankData(AllianceContributionMediator.RankVO vo)
    {
        rankVO = vo;
        if (rankVO == null || rankVO.myRank <= 0) {
            Utils.SetActive(myRankItem, false);
        } else {
            Utils.SetActive(myRankItem, true);
            GameObject go = myRankItem;
            go.GetComponent<AllianceDonateListItem>().SetData(vo.myRank, App.ProxyMgr.PlayerProxy.player.name, vo.myScore, true);
        }
        // Rebuilds the rows from the new scoreInfos and scrolls the list back to its start.
        lsvRankList.ReloadData();
        lsvRankList.ResetPosition();
    }

    /// <summary>
    /// Since the step is 1/max, this equals round(value × max). When max is 0, dividing by
    /// float.MaxValue gives 0.
    /// </summary>
    int Progress(int idx, float value)
    {
        float stepValue = GetStepValue(idx);
        return Mathf.RoundToInt(value / stepValue);
    }

    /// <summary>
    /// Turns the input text into a slider fraction; text that fails int parsing puts the slider at
    /// 0. With a max of 40 and an input of 10, the result is 0.25.
    /// </summary>
    float BackProgress(int idx)
    {
        string value = iptArray[idx].value;
        int sval = 0;
        if (int.TryParse(value, out sval)) {
            float stepValue = GetStepValue(idx);
            // When max is 0 the step is float.MaxValue, so any positive input clamps to 1 and 0
            // stays at 0.
            return Mathf.Clamp01(sval * stepValue);
        }
        return 0f;
    }

    /// 直接刷新增加量Label
    void RefreshEstimateNumber()
    {
        ulong estimateValue = App.ProxyMgr.AllianceProxy.EstimateDonateGain(GetDonateArgument(), (ulong)(donateData == null ? 0 : donateData.dailyContributePoints));
        if (estimateValue > 0) {
            Utils.SetActive(lblCurDonate.gameObject, true);
            Utils.SetActive(lblTotalDonate2.gameObject, true);
            Utils.SetActive(lblTotalDonate.gameObject, false);
        } else {
            Utils.SetActive(lblCurDonate.gameObject, false);
            Utils.SetActive(lblTotalDonate2.gameObject, false);
            Utils.SetActive(lblTotalDonate.gameObject, true);
        }
        // The text is set even when the gain is 0 and the label is hidden.
        lblCurDonate.text = "+" + estimateValue;
    }

    /// <summary>
    /// Largest whole number of units the row can donate: the owned amount, capped for the three
    /// resources, integer-divided by the configured quantity per unit. Owning 12,500 silver at
    /// 1,000 per unit allows 12. Returns 0 before resource data arrives and throws for any index
    /// above 3.
    /// </summary>
    ulong GetMaxInput(int idx)
    {
        if (resourceVO == null) {
            return 0;
        }
        ulong myamount = 0;
        int num = 0;

        switch (idx) {
            case 0: // 银币
                myamount = Math.Min(ContributionHardcoded.MaxDonateResourceNumber(), resourceVO.curSilver);
                num = ContributionHardcoded.SilverGDS().contribute_content.contribute_quantity;
                break;
            case 1: // 食物
                myamount = Math.Min(ContributionHardcoded.MaxDonateResourceNumber(), resourceVO.curFood);
                num = ContributionHardcoded.FoodGDS().contribute_content.contribute_quantity;
                break;
            case 2: // 木材
                myamount = Math.Min(ContributionHardcoded.MaxDonateResourceNumber(), resourceVO.curWood);
                num = ContributionHardcoded.WoodGDS().contribute_content.contribute_quantity;
                break;
            case 3: // 道具
                // The item count has no MaxDonateResourceNumber cap.
                myamount = (ulong)resourceVO.curWhateverItemNumber;
                num = ContributionHardcoded.ItemGDS().contribute_content.contribute_quantity;
                break;
            default:
                throw new NotSupportedException();
        }

        return myamount / (ulong)num;
    }

    /// 每一格的步长，为maxinput的倒数
    float GetStepValue(int idx)
    {
        ulong maxi = GetMaxInput(idx);
        return maxi == 0UL ? float.MaxValue : 1.0f / maxi;
    }

    /// <summary>
    /// Builds one entry per row with a positive input, in the order silver, food, wood, item. Each
    /// entry's amount is units times the configured quantity per unit, and each row passes its own
    /// first constructor argument (3, 1, 2, 4). Unparsable text leaves the count at 0, which skips
    /// the row.
    /// </summary>
    private List<AllianceProxy.DonateWhat> GetDonateArgument()
    {
        List<AllianceProxy.DonateWhat> list = new List<AllianceProxy.DonateWhat>();

        // 银币
        ulong num1; ulong.TryParse(iptArray[0].value, out num1);
        if (num1 > 0) {
            list.Add(new AllianceProxy.DonateWhat(3, num1 * (ulong)ContributionHardcoded.SilverGDS().contribute_content.contribute_quantity));
        }

        // 粮食
        ulong num2; ulong.TryParse(iptArray[1].value, out num2);
        if (num2 > 0) {
            list.Add(new AllianceProxy.DonateWhat(1, num2 * (ulong)ContributionHardcoded.FoodGDS().contribute_content.contribute_quantity));
        }

        // 木材
        ulong num3; ulong.TryParse(iptArray[2].value, out num3);
        if (num3 > 0) {
            list.Add(new AllianceProxy.DonateWhat(2, num3 * (ulong)ContributionHardcoded.WoodGDS().contribute_content.contribute_quantity));
        }

        // 道具
        ulong num4; ulong.TryParse(iptArray[3].value, out num4);
        if (num4 > 0) {
            list.Add(new AllianceProxy.DonateWhat(4, num4 * (ulong)ContributionHardcoded.ItemGDS().contribute_content.contribute_quantity));
        }

        return list;
    }

    /// <summary>
    /// Does nothing when every input is zero or no handler is set. The confirm dialog's callback
    /// closes over the same list, so the donation is what was typed at click time.
    /// </summary>
    public void OnDonateClicked()
    {
        List<AllianceProxy.DonateWhat> what = GetDonateArgument();

        if (what.Count > 0 && donateHandler != null) {
            if (NeedDoubleConfirm(what)) {
                App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm
                                    , new Tupple<string, Action>(DI18n.T("popup.contribute.attention"), () => donateHandler(what)));
            } else {
                donateHandler(what);
            }
        }
    }
    /// <summary>
    /// True when any single silver, food or wood entry exceeds half the owned amount, using integer
    /// halves: owning 101 food, donating 60 passes the 50 threshold. Item entries never trigger it;
    /// any other type throws.
    /// </summary>
    private bool NeedDoubleConfirm(List<AllianceProxy.DonateWhat> what)
    {
        foreach (AllianceProxy.DonateWhat ins in what) {
            switch ((proto_structs.ItemType)ins.gds.contribute_content.contribute_type) {
                case proto_structs.ItemType.ITEM_FOOD:
                    if (ins.howmany > resourceVO.curFood / 2) {
                        return true;
                    }
                    break;
                case proto_structs.ItemType.ITEM_WOOD:
                    if (ins.howmany > resourceVO.curWood / 2) {
                        return true;
                    }
                    break;
                case proto_structs.ItemType.ITEM_SILVER:
                    if (ins.howmany > resourceVO.curSilver / 2) {
                        return true;
                    }
                    break;
                case proto_structs.ItemType.ITEM_NORMAL:
                    // 什么也不做
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        return false;
    }

    public void OnAllianceStoreClicked()
    {
        if (jumpToStoreHandler != null) {
            jumpToStoreHandler();
        }
    }

    /// tgl的状态由event trigger直接上报
    public void OnToggleChanged()
    {
        if (switchToggleHandler == null) {
            return;
        }

        if (tglDailyRank.value) {
            // 当日排行
            switchToggleHandler(proto_structs.DonateListType.DONATE_TODAY);
        } else if (tglTotalRank.value) {
            // 历史排行
            switchToggleHandler(proto_structs.DonateListType.DONATE_HISTORY);
        }
    }
}
