using UnityEngine;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using DAppSdk;
using GDSKit;
#if UNITY_IPHONE
using GameAnalyticsSDK;
#endif

public class TroopTrainingView : GUIView, IEventMenuView
{
    #region Fields

    public GameObject gridTroops;
    public GameObject troopCategories;
    public GameObject trainingSubpage;
    public GameObject statsSubpage;
    public GameObject swapButtons;
    public UIToggle tglTrain;
    public UIToggle tglStats;

    public LoadTexture texPropBg;
    public TroopPropertySprite sprProp;

    public int statItemHeight = 112;
    public float troopCategoryInterval = 30;
    public float textInterval = 10;
    private Dictionary<TroopProxy.TroopType, CategoryItem> _categoryItems = new Dictionary<TroopProxy.TroopType, CategoryItem>();
    private List<GameObject> textFieldGameObject = new List<GameObject>();
    public GameObject goTextPropList;
    public GameObject textPropItemTemp;

    public Color yesColor;
    public Color noColor;

    #region Training Page
    [DHotfixNeedReference]
    public UIButton btnTrain;

    [DHotfixNeedReference]
    public UIButton btnInstant;

    [DHotfixNeedReference]
    public UILabel lblTrainingCount;

    [DHotfixNeedReference]
    public UISlider sldTrainingCount;

    [DHotfixNeedReference]
    public UILabel lblOwnedCount;

    [DHotfixNeedReference]
    public UILabel lblCost;

    [DHotfixNeedReference]
    public UILabel lblRuby;

    [DHotfixNeedReference]
    public UILabel lblTime;

    [DHotfixNeedReference]
    public UILabel lblTroopName;

    [DHotfixNeedReference]
    public UILabel lblBtnTrain;

    [DHotfixNeedReference]
    public UILabel lblBtnInstant;

    [DHotfixNeedReference]
    public UISprite sprMark;

    [DHotfixNeedReference]
    public UIButton btnAdd;

    [DHotfixNeedReference]
    public UIButton btnSubstract;

    #region Tranining and Job

    [DHotfixNeedReference]
    public GameObject trainingInfo;

    public GameObject jobInfo;

    [DHotfixNeedReference]
    public GameObject reqInfo;

    [DHotfixNeedReference]
    public TroopTrainingRequirementItem reqItem0;

    [DHotfixNeedReference]
    public TroopTrainingRequirementItem reqItem1;

    #endregion


    [DHotfixNeedReference]
    public GameObject btnInstantFinish;
    public UILabel lblInstantFinish;

    public Color lblOwnedColor;
    public Color lblOwnedValueColor;

    public UIProgressBar pbJob;

    public UILabel lblTimeRemain;

    private bool _valueChangedInCode = false;

    #endregion

    #region Stats Page

    public UILabel lblTotal;
    public UILabel lblInTeam;
    public UILabel lblInTeamCol;
    public UILabel lblOwnCol;
    public ListView troopList;

    public UILabel lblTotalTroopCount;
    public UILabel lblInTeamTroopCount;
    public GameObject troopOverviewItemTemp;
    public GameObject troopCatItemTemp;

    public Color ownColor;
    public Color ownLimitColor;


    #endregion

    public GameObject troopUnitTemplate;
    private bool _troopFull;
    private List<troop_stats> _troopStats;
    private Dictionary<int, RequirementProxy.CheckResult> _checkResults;
    private Dictionary<int, ulong> _levelDict;

    #region Actions
    
    public Action onToggleChangedHandler;

    public Action<string> onCategorySelectHandler;

    public OnLevelSelectHandler onLevelSelectHandler;

    public TrainingHandler trainingHdl;

    public TrainingHandler instantTrainingHdl;

    public Action onSpeedUpHandler;

    #endregion

    #region Functions

    private int _maxCount;
    private int _trainingCount;
    private int _defaultCount;
    private ulong _ownedRuby;
    public troop_stats curTroopStat;

    // Use this for initialization
    void Start()
    {
        InitString();
        InitTroopStatsListView();
    }

    private void InitString()
    {
        lblBtnTrain.text = DI18n.T("button.training");
        lblBtnInstant.text = DI18n.T("button.instant_train");
        
        if (tglTrain)
        {
            string text = DI18n.T("button.train");
            UILabel[] lbls = tglTrain.gameObject.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel lbl in lbls)
                lbl.text = text;
        }
        if (tglStats)
        {
            string text = DI18n.T("button.own_troops");
            UILabel[] lbls = tglStats.gameObject.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel lbl in lbls)
                lbl.text = text;
        }

        lblTotal.text = DI18n.T("dialog.troop_stats.total");
        lblInTeam.text = DI18n.T("dialog.troop_stats.in_legion");
        lblInTeamCol.text = DI18n.T("dialog.troop_stats.in_legion");
        lblOwnCol.text = DI18n.T("dialog.troop_own");
        lblInstantFinish.text = DI18n.T("button.speedup");
    }

    public void OnToggleChanged()
    {
        if (onToggleChangedHandler != null)
            onToggleChangedHandler();
    }

    #region Pp Handling

    [DHotfixMethodMapping("")]
    public void OnRemove()
    {
        DestroyAllTroopUnits();
    }

    public void InitTroopCategoryLayout()
    {
        float posY = 0;
        _categoryItems.Clear();
        List<building_relatetroop> relations = building_relatetroop.Find(r => true);
        foreach (building_relatetroop relation in relations)
        {
            string trName = relation.troop_name;
            List<troop_stats> res = troop_stats.Find(t => t.troop_name == relation.troop_name);
            if (res.Count == 0)
                continue;

            troop_stats ts = res[0];

            GameObject go = Instantiate(troopCatItemTemp) as GameObject;
            GUIAnchor ga = go.GetComponent<GUIAnchor>();
            CategoryItem it = go.GetComponent<CategoryItem>();

            it.catSelHandler = OnCategorySelected;

            TroopProxy.TroopType type = TroopProxy.TroopNameToType(ts.troop_name);

            _categoryItems.Add(type, it);

            it.SetData(GetBuildingMenuIco(ts), GetBuildingMenuDesc(ts), type);
            ga.Position = new Vector2(0, posY);
            posY -= ga.Height + troopCategoryInterval;
            Utils.AddChildAndReset(troopCategories, go);

            go.transform.localPosition = new Vector3(0, -4000, 0);
            go.SetActive(true);
        }
    }

    public void SetTroopInfoData(bool troopFull, List<troop_stats> troopStats, Dictionary<int, RequirementProxy.CheckResult> checkresults, Dictionary<int, ulong> lvlDic = null)
    {
        _troopStats = troopStats;
        _troopFull = troopFull;
        _checkResults = checkresults;
        _levelDict = lvlDic;

        DestroyAllTroopUnits();

        GameObject selObj = null;

        foreach (troop_stats stat in troopStats)
        {
            GameObject go = Instantiate(troopUnitTemplate) as GameObject;
            if (selObj == null)
                selObj = go;

            UIScorllChangingItem sci = go.GetComponent<UIScorllChangingItem>();
            sci.updateHandler = ChangingItemUpdateHandler;

            TroopUnit tu = go.GetComponent<TroopUnit>();
            tu.Init();
            tu.SetData(stat.troop_name, stat.troop_level, lvlDic[stat.troop_level]);

            RequirementProxy.CheckResult checkRes = checkresults[stat.troop_level];
            if (!checkRes.isOkExceptResource)
            {
                tu.SetLocked();
            }
            else 
            {
                selObj = go;
            }
            Utils.AddChildAndReset(gridTroops, go);

            UIPanel parentPanel = go.GetComponentInParent<UIPanel>();
            Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer render in renders)
            {
                if (render.gameObject.name.Equals("ef_lingqu_putong"))
                {
                    render.sortingOrder = parentPanel.sortingOrder + 1;
                }
                else
                {
                    render.sortingOrder = parentPanel.sortingOrder - 1;
                }
            }           
        }

        gridTroops.GetComponent<UIGrid>().Reposition();
        gridTroops.GetComponent<UICenterOnChild>().onCenter = LevelSelectHandler;
        gridTroops.GetComponent<UICenterOnChild>().CenterOn(selObj.transform);
    }

    [DHotfixMethodMapping("")]
    private void DestroyAllTroopUnits()
    {
        Utils.DestroyAllChildren(gridTroops);
    }

    public void OnUpdateCategoryButton(TroopProxy.TroopType selType)
    {
        CategoryItem selItem = null;
        foreach (KeyValuePair<TroopProxy.TroopType, CategoryItem> item in _categoryItems)
        {
            if (selType.Equals(item.Value.para))
            {
                selItem = item.Value;
            }
            else
            {
                item.Value.Check(false);
            }
        }
        selItem.Check(true);
    }

    public void OnCategorySelected(object param)
    {
        TroopProxy.TroopType type = (TroopProxy.TroopType)param;
        OnUpdateCategoryButton(type);
        onCategorySelectHandler(type.ToString().ToLower());
    }

    private void ChangingItemUpdateHandler(Transform trans, float factor)
    {
        Vector3 s;
        s = new Vector3();
        s.x = Mathf.Lerp(1f, 0.75f, factor);
        s.y = Mathf.Lerp(1f, 0.75f, factor);
        s.z = Mathf.Lerp(1f, 0.75f, factor);
        trans.localScale = s;

        TroopUnit tu = trans.GetComponent<TroopUnit>();

        if (factor < 0.2f && !tu.isLocked)
        {
            tu.ShowBigEffect(true);
            tu.ShowNoralEffect(false);
        }
        else
        {
            tu.ShowBigEffect(false);
            tu.ShowNoralEffect(false);
        }
    }



    public void InitTextField()
    {
        List<troop_stats> allTroop = troop_stats.Find(obj => { return true; });
        troop_stats aTroop = allTroop[0];
        Type t = aTroop.GetType();
        FieldInfo[] infos = t.GetFields();
        List<FieldInfo> fieldInfosGraph = new List<FieldInfo>();
        List<FieldInfo> fieldInfos = new List<FieldInfo>();
        foreach (FieldInfo info in infos)
        {
            if (info.Name.StartsWith("txt_"))
            {
                fieldInfos.Add(info);
            }
            else if (info.Name.StartsWith("graph_"))
            {
                fieldInfosGraph.Add(info);
            }
        }
        float posY = 0;
        Utils.DestroyAllChildren(goTextPropList);
        foreach (FieldInfo info in fieldInfos)
        {
            GameObject item = Instantiate(textPropItemTemp) as GameObject;
            textFieldGameObject.Add(item);
            TroopTextPropertyItem ttp = item.GetComponent<TroopTextPropertyItem>();
            GUIAnchor ga = ttp.GetComponent<GUIAnchor>();
            ga.Position = new Vector2(ga.Position.x, posY);
            Utils.AddChildAndReset(goTextPropList, item);
            item.SetActive(true);
            goTextPropList.GetComponent<GUIAnchor>().ForceUpdateLayouts(true);
            posY -= (int)ga.Height + textInterval;
        }

    }
    public void UpdateTextAndGraphFields()
    {
        if (textFieldGameObject.Count == 0)
        {
            return;
        }
        Type t = curTroopStat.GetType();
        FieldInfo[] infos = t.GetFields();
        List<FieldInfo> fieldInfosGraph = new List<FieldInfo>();
        List<FieldInfo> fieldInfos = new List<FieldInfo>();
        foreach (FieldInfo info in infos)
        {
            if (info.Name.StartsWith("txt_"))
            {
                fieldInfos.Add(info);
            }
            else if (info.Name.StartsWith("graph_"))
            {
                fieldInfosGraph.Add(info);
            }
        }
        float[] fs = new float[6];
        int pos = 0;
        foreach (FieldInfo info in fieldInfosGraph)
        {
            fs[pos] = ((int)info.GetValue(curTroopStat)) / 10000f;

            pos++;
            if (pos >= 6)
            {
                break;
            }
        }
        sprProp.SetProperties(fs);

        Dictionary<string, int> dic = new Dictionary<string, int>();

        foreach (FieldInfo info in fieldInfos)
        {
            dic.Add(info.Name, (int)(info.GetValue(curTroopStat)));
        }

        float posY = 0;
        int i = 0;
        foreach (var item in dic)
        {
            GameObject item1 = textFieldGameObject[i];
            TroopTextPropertyItem item2 = item1.GetComponent<TroopTextPropertyItem>();
            string pName = item.Key.Substring("txt_".Length);
            string pNameKey = "common." + pName;
            if (pName.ToLower() == "attackspeed")
            {
                if (item.Value % 1000 == 0)
                {
                    item2.SetData(DI18n.T(pNameKey), string.Format("{0:F0}", item.Value / 1000f));
                }
                else if (item.Value % 100 == 0)
                {
                    item2.SetData(DI18n.T(pNameKey), string.Format("{0:F1}", item.Value / 1000f));
                }
                else if (item.Value % 10 == 0)
                {
                    item2.SetData(DI18n.T(pNameKey), string.Format("{0:F2}", item.Value / 1000f));
                }
                else
                {
                    item2.SetData(DI18n.T(pNameKey), string.Format("{0:F3}", item.Value / 1000f));
                }
            }
            else
            {
                item2.SetData(DI18n.T(pNameKey), item.Value.ToString());
            }
            i++;
        }
    }


    public JobVO IsCurTroopTraining()
    {
        JobVO jobv = null;
        foreach (KeyValuePair<string, JobVO> pair in App.ProxyMgr.JobProxy.Jobs)
        {
            JobVO j = pair.Value;
            if (curTroopStat != null && j.Type == JobVO.JobType.Training &&
                j.TrainingArgs.type == curTroopStat.troop_name && j.TrainingArgs.level == curTroopStat.troop_level)
            {
                jobv = j;
                break;
            }
        }
        return jobv;
    }

    public void UpdateLabelButton()
    {
        ulong count = App.ProxyMgr.TroopProxy.GetOwnedTroopCount(TroopProxy.TroopNameToType(curTroopStat.troop_name), curTroopStat.troop_level);
        lblTroopName.text = DI18n.T("troop." + curTroopStat.troop_name + "_" + curTroopStat.troop_level + ".name");
        lblOwnedCount.text = Utils.ToHtmlColor(lblOwnedColor) +
                                DI18n.T("dialog.troop_own") + " " +
                                Utils.ToHtmlColor(lblOwnedValueColor) + count.ToString();   
    }

    public void UpdateTrainingAndJobInfo()
    {
        RequirementProxy.CheckResult ck = App.ProxyMgr.RequirementProxy.CheckTrainingReq(
            curTroopStat.troop_name, curTroopStat.troop_level, 1);
        bool isOk = ck.isOkExceptResource;
        JobVO j = IsCurTroopTraining();

        
        if (isOk)
        {
            if (j != null)
            {
                // TRAINING IN PROGRESS!
                reqInfo.SetActive(false);
                trainingInfo.SetActive(false);
                jobInfo.SetActive(true);

                string type = j.TrainingArgs.type;
                int lv = j.TrainingArgs.level;
                
                
                ulong left = j.EndTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime;
                StartJob(type, lv);
                UpdateJob(type, lv, App.ProxyMgr.JobProxy.GetInstantFinishRuby(j.JobID), (long)left, j.Duration);
            }
            //check cp
            else if (App.ProxyMgr.TroopProxy.GetMaxCanTrainingTroopIgnoreFood(curTroopStat) == 0)
            {
                reqInfo.SetActive(true);
                trainingInfo.SetActive(false);
                jobInfo.SetActive(false);

                reqItem0.gameObject.SetActive(true);
                reqItem0.SetData(DI18n.T("dialog.train.capacity_limit_hint"), false);

                reqItem1.gameObject.SetActive(false);
                reqItem1.SetData(string.Empty,false);
            }
            else
            {
                // IDLE STAGE
                reqInfo.SetActive(false);
                trainingInfo.SetActive(true);
                jobInfo.SetActive(false);
            }
        }
        else
        {
            reqInfo.SetActive(true);
            trainingInfo.SetActive(false);
            jobInfo.SetActive(false);

            TroopTrainingRequirementItem i = reqItem0;
            RequirementProxy.CheckResult.DependencyStatus check = ck.GetDependency(RequirementProxy.Dependency.DepType.BUILDING);
            RequirementProxy.CheckResult.DependencyStatus checkResearch = ck.GetDependency(RequirementProxy.Dependency.DepType.RESEARCH);
            if (check != null)
            {
                i.gameObject.SetActive(true);
                i.SetData(GetBuildingDepDesc(check), check.isOk);
                i = reqItem1;
            }

            if (checkResearch != null)
            {
                i.gameObject.SetActive(true);
                i.SetData(GetResearchDepDesc(checkResearch), checkResearch.isOk);
            }

            lblOwnedCount.text = Utils.ToHtmlColor(lblOwnedColor) +
                                DI18n.T("common.locked");                  
    
        }
        
    }

    private string GetBuildingDepDesc(RequirementProxy.CheckResult.DependencyStatus dep)
    {
        return DI18n.T("building." + dep.dependency.name + ".name") + " Lv." + dep.dependency.value;
    }

    private string GetResearchDepDesc(RequirementProxy.CheckResult.DependencyStatus dep)
    {
        Dictionary<string, object> para = new Dictionary<string, object>();
        para.Add("research_name", DI18n.T("research." + dep.dependency.name  + ".name"));
        para.Add("research.lv", dep.dependency.value.ToString());
        return DI18n.T("common.require_research", para);
    }

    public void UdpdateScrollBarInfo(bool userClickTrigger)
    {
        Dictionary<int, ulong> detaiedStt = App.ProxyMgr.TroopProxy.LevelDic(TroopProxy.TroopNameToType(curTroopStat.troop_name));
        ulong curCount = detaiedStt[curTroopStat.troop_level];
        int foodCanHold = App.ProxyMgr.TroopProxy.GetMaxCanTrainingTroopIgnoreFood(curTroopStat);
        int maxCount = (int)Mathf.Min(App.ProxyMgr.TroopProxy.GetAvailableTroopTrainingCount(curTroopStat), foodCanHold);
        _maxCount = foodCanHold;
        _defaultCount = maxCount;
        if (userClickTrigger)
        {
            _trainingCount = maxCount > 0 ? maxCount : 1;
        }

        _ownedRuby = App.ProxyMgr.PlayerProxy.player.gold;

        //now we set the bar on the default position
        RefreshTrainingCount();
    }

    public void UpdateCategory()
    {
        foreach (KeyValuePair<TroopProxy.TroopType, CategoryItem> entry in _categoryItems)
        {
            entry.Value.sprTraining.gameObject.SetActive(false);
        }
        foreach (KeyValuePair<string, JobVO> pair in App.ProxyMgr.JobProxy.Jobs)
        {
            JobVO j = pair.Value;
            if (j.Type == JobVO.JobType.Training)
            {
                TroopProxy.TroopType t = (TroopProxy.TroopType)Enum.Parse(typeof(TroopProxy.TroopType), j.TrainingArgs.type, true);
                _categoryItems[t].sprTraining.gameObject.SetActive(true);
            }
        }

    }

    public void UpdateSelectAll(bool userClickTrigger = true)
    {
        UpdateTextAndGraphFields();
        UpdateTrainingAndJobInfo();
        UpdateLabelButton();
        UdpdateScrollBarInfo(userClickTrigger);
        UpdateCategory();
    }
     
    public delegate void OnLevelSelectHandler(string troopName, int level);

    private void LevelSelectHandler(GameObject centeredObject)
    {
        TroopUnit tu = centeredObject.GetComponent<TroopUnit>();
        List<troop_stats> stats = troop_stats.Find(ts => 
            ts.troop_name == tu.troopName && 
            ts.troop_level == tu.lv
            );
        curTroopStat = stats[0];
        Utils.Assert(curTroopStat != null);
        UpdateSelectAll(true);        
    }

    #region Training Page

    public void OnSliderValueChanged()
    {
        if (!_valueChangedInCode)
        {
            SetTrainingCount();
        }
    }

    public delegate void TrainingHandler(troop_stats troopStat, int count);

    private void SetTrainingCount()
    {
        _trainingCount = (int)(1 + (_maxCount - 1) * sldTrainingCount.value);
        RefreshUIDependOnTrainingCount(_trainingCount <= _defaultCount);
    }

    private void RefreshUIDependOnTrainingCount(bool isOK = true)
    {
        lblTrainingCount.text = _trainingCount.ToString();
        int ruby = 0;
        if (curTroopStat != null)
        {
            sprMark.spriteName = "com_icon_" + ((isOK) ? "true" : "false");
            sprMark.color = isOK ? yesColor : noColor;
            lblCost.text = (curTroopStat.need_food * _trainingCount).ToString();
            int rTime = curTroopStat.need_time * _trainingCount;
            double buff = App.ProxyMgr.BuffDataProxy.GetBuff("train_troop");
            lblTime.text = TimeFormatter.FormatH2M2S2Trim(Mathf.Max((int)(Math.Ceiling(rTime / (1d + buff) / 1000d)), 1));
            ruby = App.ProxyMgr.TroopProxy.GetInstantTrainRuby(curTroopStat, (ulong)_trainingCount);
            lblRuby.text = ruby.ToString();
        }
        btnTrain.isEnabled = _trainingCount <= _defaultCount;
    }

    [DHotfixMethodMapping("")]
    public void OnTrainClick()
    {
        _trainingCount = Convert.ToInt32(lblTrainingCount.text);
        if (trainingHdl != null)
        {
            trainingHdl(curTroopStat, _trainingCount);
        }
    }

    [DHotfixMethodMapping("")]
    public void OnInstantTrainClick()
    {
        int ruby = App.ProxyMgr.TroopProxy.GetInstantTrainRuby(curTroopStat, (ulong)_trainingCount);

        if (!App.ProxyMgr.PlayerProxy.IsEnoughGold(ruby)) {        
            return;
        }
        
        _trainingCount = Convert.ToInt32(lblTrainingCount.text);
        if (instantTrainingHdl != null)
        {
            instantTrainingHdl(curTroopStat, _trainingCount);
        }
    }

    [DHotfixMethodMapping("")]
    public void OnSubstractClick()
    {
        if (_trainingCount > 1)
        {
            _trainingCount--;
            RefreshTrainingCount();
        }
    }

    [DHotfixMethodMapping("")]
    public void OnAddClick()
    {
        if (_trainingCount < _maxCount)
        {
            _trainingCount++;
            RefreshTrainingCount();
        }
    }

    private void RefreshTrainingCount()
    {
        _valueChangedInCode = true;
        sldTrainingCount.value = _trainingCount / (float)_maxCount;
        _valueChangedInCode = false;
        RefreshUIDependOnTrainingCount(_trainingCount <= _defaultCount);
    }

    public void EnableTrainButton(bool val)
    {
        btnTrain.isEnabled = val;
        btnInstant.isEnabled = val;
    }

    private void EnableJobInfo(bool val)
    {
        jobInfo.SetActive(val);
        trainingInfo.SetActive(!val);
    }

    public void StartJob(string troopName, int level)
    {
        TroopProxy.TroopType t = (TroopProxy.TroopType)Enum.Parse(typeof(TroopProxy.TroopType), troopName, true);
        _categoryItems[t].sprTraining.gameObject.SetActive(true);
        if (curTroopStat != null && curTroopStat.troop_name == troopName && curTroopStat.troop_level == level)
        {
            EnableJobInfo(true);
        }
    }

    public void UpdateJob(string troopName, int level, int gold, long leftTime, long dur)
    {
        if (curTroopStat != null && curTroopStat.troop_name == troopName && curTroopStat.troop_level == level)
        {
            if (leftTime < 0)
            {
                pbJob.value = 0;
                lblTimeRemain.text = "--";
            }
            else
            {
                pbJob.value = 1 - (float)(dur - leftTime) / (float)dur;
                lblTimeRemain.text = TimeFormatter.FormatH2M2S2Trim((int)leftTime);
            }
        }
    }

    public void RmvJob(string troopName, int level)
    {
        TroopProxy.TroopType t = (TroopProxy.TroopType)Enum.Parse(typeof(TroopProxy.TroopType), troopName, true);
        _categoryItems[t].sprTraining.gameObject.SetActive(false);
        if (curTroopStat != null && curTroopStat.troop_name == troopName && curTroopStat.troop_level == level)
        {
            EnableJobInfo(false);
        }
    }

    [DHotfixMethodMapping("")]
    public void OnSpeedUpClick()
    {
        onSpeedUpHandler();
    }
    
    #endregion

    #region Stats Page

    public void SetStatsData(List<TroopVO> list, int ownCount, int limit, int inTeamTroop)
    {
        _troops.Clear();
        _troops.AddRange(list);
        troopList.ReloadData();
        
        lblTotalTroopCount.text = Utils.ToHtmlColor(ownColor) + UILabel.FormateNumberText(ownCount.ToString(), UILabel.NumShowType.Full) + Utils.ToHtmlColor(ownLimitColor) + " / " + UILabel.FormateNumberText(limit.ToString(), UILabel.NumShowType.Full);
        lblInTeamTroopCount.text = UILabel.FormateNumberText(inTeamTroop.ToString(), UILabel.NumShowType.Full);
    }

    private Queue<GameObject> _pool = new Queue<GameObject>();
    private List<TroopVO> _troops = new List<TroopVO>();

    private void InitTroopStatsListView()
    {
        troopList.getItemHandler = GetTroopItem;
        troopList.returnItemHandler = ReturnTroopItem;
        troopList.getItemCountHandler = GetTroopItemCount;
        troopList.getItemHeightHandler = GetTroopItemHeight;
        troopList.updateItemDataHandler = UpdateTroopItemData;
    }

    private GameObject GetTroopItem(int index)
    {
        GameObject item = null;

        if (_pool.Count > 0)
        {
            item = _pool.Dequeue();
        }
        else
        {
            item = Instantiate(troopOverviewItemTemp) as GameObject;
        }

        item.SetActive(true);

        return item;
    }

    private void ReturnTroopItem(GameObject item, int index)
    {
        item.SetActive(false);
        _pool.Enqueue(item);
        TroopOverviewItem info = item.GetComponent<TroopOverviewItem>();
    }

    private int GetTroopItemCount()
    {
        if (_troops != null)
        {
            return _troops.Count;
        }
        else
        {
            return 0;
        }
    }

    private float GetTroopItemHeight(int index)
    {
        return statItemHeight;
    }

    private void UpdateTroopItemData(GameObject item, int index)
    {
        TroopOverviewItem info = item.GetComponent<TroopOverviewItem>();
        info.SetData(_troops[index]);
    }

    #endregion

    #region IEventMenuView

    private string GetBuildingMenuIco(troop_stats troop)
    {
        return "icon_" + troop.troop_name;
    }

    private string GetBuildingMenuDesc(troop_stats troop)
    {
        return DI18n.T("common." + troop.troop_name);
    }

    [DHotfixMethodMapping("")]
    public List<EventMenuClick.EventMenuItemInfo> GetMenuInfos()
    {
        List<EventMenuClick.EventMenuItemInfo> list = new List<EventMenuClick.EventMenuItemInfo>();
        return list;
    }

    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> hdl)
    {
    }

    public Action afterAttachHdl;

    public void AfterAttach()
    {
        if (afterAttachHdl != null)
            afterAttachHdl();
    }

    public bool HasFooter()
    {
        return true;
    }
    #endregion

    public override IEnumerator BeforeRemove()
    {
        yield return base.BeforeRemove();
        yield return App.UIAnimMgr.InterruptAllOfKind(UIAnimTask.UIAnimType.TroopTrainingContent);
    }
    #endregion
    #endregion
    #endregion
}
