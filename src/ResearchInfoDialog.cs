/*
 * Shows one research topic's level, requirements, cost, time and effect, and sets the research and
 * speed-up buttons to match the player's progress and any running research job. SetData and
 * Refresh each run the same pipeline. GetListData turns the next-level row into paired requirement
 * rows and the canResearch and canInstanceResearch flags, and GetJobVo finds the matching job.
 * InitLabelText then fills the texts, and SetBtn sets button sprites, enablement and group
 * visibility. The list view is wired once in InitList with recycled row objects and handlers that
 * read listData, so a later Refresh only reloads it, and SetData must run first because Refresh
 * reuses researchName and maxLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;
using GDSKit;
using System.Collections;


public class ResearchInfoDialog : GUIDialog {
    /// <summary>
    /// None means no job for this topic, and MyselfUpgrading turns the main button into a speed-up
    /// and the second into a cancel; labels and buttons treat OtherUpgrading the same as None.
    /// </summary>
    public enum ResearchJobState { None ,MyselfUpgrading,OtherUpgrading};
    public GameObject infoItemTemp;
    public GameObject speedUpBtn;
    public GameObject researchBtn;
    public UILabel titleLb;
    public UILabel tipLb;
    public UILabel needLb;
    public UILabel speedUpLb;
    public UILabel researchBtnLb;
    public ListView myList;
    public UISprite costItemIcon;
    public UILabel costNumLb;
    public UILabel costTimeLb;
    public GameObject costGroup;
    public GameObject needTimeGroup;
    public UILabel centerTip;
    public GameObject listContent;
    public Color titleLvColor = Color.yellow;
    public Color tipColor = Color.blue;
    public Color btnColor = Color.green;
    public Color bottomTextColor = Color.white;
    public Color tipNormalColor = Color.yellow;
    public Color titleNormalColor = Color.white;
    public Color needLbColor = Color.yellow;
    /// <summary>
    /// Inactive row objects returned by the list view, reused before any new copy of infoItemTemp
    /// is instantiated.
    /// </summary>
    Queue<GameObject> objPool = new Queue<GameObject>();
    /// <summary>
    /// Row components currently handed out to the list; entries are added on get or update and
    /// removed as rows are returned.
    /// </summary>
    List<ResearchStateItem> itemList = new List<ResearchStateItem>();
    /// <summary>
    /// Each entry is one list row holding two requirement entries; Item2 is null on the last row
    /// when the entry count is odd.
    /// </summary>
    List<Tupple<ResearchStateItem.item_state, ResearchStateItem.item_state>> listData = new List<Tupple<ResearchStateItem.item_state, ResearchStateItem.item_state>>();
    /// <summary>
    /// Config row for the next level; null when there is none, which together with level ==
    /// maxLevel marks the topic as maxed.
    /// </summary>
    research research_data;
    bool canResearch;
    bool canInstanceResearch;
    ResearchJobState state = ResearchJobState.None;
  
    /// <summary>
    /// Next level to research, clamped to maxLevel, so the owned level is level - 1 except when the
    /// topic is maxed.
    /// </summary>
    int level;
    int maxLevel;
    string researchName = string.Empty;
    JobVO researchJob;

    public void InitList() {
        // Reuses a pooled row when one exists; only a fresh instance is added to itemList here,
        // and a pooled one is added back in the update handler.
        myList.getItemHandler = (int index) => {
            GameObject retItem = null;
            if (objPool.Count > 0) {
                retItem = objPool.Dequeue();
            } else {
                retItem = UnityEngine.Object.Instantiate<GameObject>(infoItemTemp);
                ResearchStateItem researchStateItem = retItem.GetComponent<ResearchStateItem>();
                itemList.Add(researchStateItem);
            }
            retItem.SetActive(true);
            return retItem;
        };
        // Every row has a fixed height of 80.
        myList.getItemHeightHandler = (int index) => {
            return 80f;
        };
        myList.getItemCountHandler = () => {
            return listData.Count;
        };
        // Deactivates the row and pools it, so scrolling recycles objects instead of creating new
        // ones.
        myList.returnItemHandler = (GameObject item, int index) => {
            ResearchStateItem researchStateItem = item.GetComponent<ResearchStateItem>();
            if (itemList.Contains(researchStateItem)) {
                itemList.Remove(researchStateItem);
            }
            item.SetActive(false);
            objPool.Enqueue(item);
        };
        // Binds a requirement pair to the row, re-registering a pooled row in itemList if it was
        // removed on return.
        myList.updateItemDataHandler = (GameObject item, int index) => {
            ResearchStateItem researchStateItem = item.GetComponent<ResearchStateItem>();
            if (!itemList.Contains(researchStateItem)) {
                itemList.Add(researchStateItem);
            }
            researchStateItem.SetData(listData[index]);
        };
        // Resets the scroll position, then builds the rows from listData through the handlers
        // above.
        myList.ResetPosition();
        myList.ReloadData();
    }

    public void InitLabelText() {
        string researchTitleText = DI18n.T("research."+researchName+".name");
        // Owned level is level - 1, floored at 0, except a maxed topic shows maxLevel. With
        // maxLevel 10: owned 9 gives level 10 with a next row, so 9/10; owned 10 clamps level to
        // 10 with no row, so 10/10.
        int curLv = level - 1 < 0 ? 0 : level - 1;
        if (level == maxLevel && research_data == null) {
            curLv = maxLevel;
        }
        string strCombined;
        // A maxed topic shows both numbers in titleLvColor; otherwise current and max use two
        // fixed hex colours in NGUI markup.
        if (curLv == maxLevel) {
            strCombined = researchTitleText + " " + GetColoredStr(titleLvColor,curLv.ToString() + "/" + maxLevel.ToString());
        } else {
            string strCurLevel = "[c4b596]"+ curLv.ToString()+"[-]";
            string strMaxLevel = "[f0c067]" +"/"+ maxLevel.ToString() + "[-]";
            strCombined = researchTitleText + " " +strCurLevel+ strMaxLevel;
        }
        // Wraps the whole title, inner colour tags included, in titleNormalColor.
        strCombined = GetColoredStr(titleNormalColor, strCombined);
        titleLb.text = strCombined;

        needLb.color = needLbColor;
        needLb.text = DI18n.T("common.require");

        costTimeLb.color = bottomTextColor;
        if (research_data == null) {
            costTimeLb.text = string.Empty;
        } else {
            // The research-speed buff divides the base time: need_time 3600 with buff 0.2 gives
            // 3600 / 1.2 = 3000 seconds, and the int cast drops any fraction.
            double timeBuff = App.ProxyMgr.BuffDataProxy.GetBuff("research");
            costTimeLb.text = GetTimeStr((int)(research_data.need_time / (1 + timeBuff)));                
        }

        // A zero cost leaves the label empty instead of showing 0.
        int instantNum = CountNeedSpeedUpGold();
        costNumLb.color = bottomTextColor;
        if (instantNum <= 0) {
            costNumLb.text = string.Empty;
        } else {
            costNumLb.text = instantNum.ToString();
        }
        // Only label texts are set here; SetBtn runs afterwards and may hide needTimeGroup again,
        // so its visibility rules win.
        switch (state) {
            case ResearchJobState.None:
                researchBtnLb.text = DI18n.T("button.research");
                speedUpLb.text = DI18n.T("button.instant_finish");

                needTimeGroup.SetActive(true);
                break;
            case ResearchJobState.MyselfUpgrading:
                // A free speed-up on the running job changes the main button text, and SetBtn
                // switches its sprite to purple.
                if (researchJob != null && researchJob.FreeSpeedup) {
                     researchBtnLb.text = DI18n.T("button.free-speedup");
                } else {
                    researchBtnLb.text = DI18n.T("button.speedup");                   
                }
                speedUpLb.text = DI18n.T("button.cancel");

                break;
            case ResearchJobState.OtherUpgrading:             
                researchBtnLb.text = DI18n.T("button.research");
                speedUpLb.text = DI18n.T("button.instant_finish");
                needTimeGroup.SetActive(true);
                break;
        }

        // A maxed topic shows its description in centerTip and hides tipLb.
        if (!canResearch && level == maxLevel && research_data == null) {//满级并且不能升级
            tipLb.gameObject.SetActive(false);
            centerTip.gameObject.SetActive(true);
            centerTip.text = GetDescStr(researchName, level, maxLevel);
        } else {
            tipLb.gameObject.SetActive(true);
            centerTip.gameObject.SetActive(false);
            tipLb.text = GetDescStr(researchName, level, maxLevel);
        }    
    }
    /// <summary>
    /// Resets every button and group to a default first, so each Refresh starts from the same
    /// layout whatever the previous state was; by default the speed-up button and cost group show
    /// only in debug builds.
    /// </summary>
    void SetBtn() {
        UIButton researchUIBtn = researchBtn.GetComponent<UIButton>();
        UIButton speedupUIBtn = speedUpBtn.GetComponent<UIButton>();
        researchUIBtn.disabledSprite = "btn_grey";
        speedupUIBtn.disabledSprite = "btn_grey";
        speedUpBtn.SetActive(AppEnv.IsDebug);
        costGroup.SetActive(AppEnv.IsDebug);
        researchBtn.SetActive(true);
        needTimeGroup.SetActive(true);
        listContent.SetActive(true);       

        if (!canResearch) {//不能升级
            // Maxed topic: both buttons and the cost, time and requirement groups are all hidden.
            if (level == maxLevel && research_data == null) {
                //满级
                speedUpBtn.SetActive(false);
                researchBtn.SetActive(false);
                costGroup.SetActive(false);
                needTimeGroup.SetActive(false);
                listContent.SetActive(false);
            }else{
                switch (state) {
                    // Requirements are unmet, so research is disabled, but instant finish stays
                    // available while canInstanceResearch holds, that is, when only resources are
                    // short.
                    case ResearchJobState.None:
                        researchUIBtn.isEnabled = false;
                        if (canInstanceResearch) {
                            speedupUIBtn.isEnabled = true;
                            speedupUIBtn.normalSprite = "btn_green";
                        } else {
                            UIButton speedUpUIBtn = speedUpBtn.GetComponent<UIButton>();
                            speedUpUIBtn.isEnabled = false;
                        }
                        break;
                    // While this topic's own job runs, the main button is the speed-up (purple
                    // when free), so it stays enabled even with unmet requirements; cost and time
                    // are hidden.
                    case ResearchJobState.MyselfUpgrading:
                        speedupUIBtn.isEnabled = false;
                        if (researchJob != null && researchJob.FreeSpeedup) {
                            researchUIBtn.normalSprite = "btn_purple";
                        } else {
                            researchUIBtn.normalSprite = "btn_green";                     
                        }
                        researchUIBtn.isEnabled = true;
                        needTimeGroup.SetActive(false);
                        costGroup.SetActive(false);
                        break;
                    case ResearchJobState.OtherUpgrading:
                        if (!canInstanceResearch) {
                            speedupUIBtn.isEnabled = false;
                        } else {
                            speedupUIBtn.normalSprite = "btn_green";
                            speedupUIBtn.isEnabled = true;
                        }
                        researchUIBtn.isEnabled = false;
                        break;
                }
            }
            
        } else {//能升级
            // All requirements met: both buttons are enabled, except that this topic's own running
            // job gets the same speed-up layout as above; the cost group still shows only in
            // debug.
            switch (state) {
                case ResearchJobState.None:
                    speedupUIBtn.normalSprite = "btn_green";
                    researchUIBtn.normalSprite = "btn_blue";
                    speedupUIBtn.isEnabled = true;
                    researchUIBtn.isEnabled = true;
                    needTimeGroup.SetActive(true);
                    costGroup.SetActive(AppEnv.IsDebug);
                    break;
                case ResearchJobState.MyselfUpgrading:
                    speedupUIBtn.isEnabled = false;
                    if (researchJob != null && researchJob.FreeSpeedup) {
                        researchUIBtn.normalSprite = "btn_purple";
                    } else {
                        researchUIBtn.normalSprite = "btn_green";
                    }
                    researchUIBtn.isEnabled = true;
                    needTimeGroup.SetActive(false);
                    costGroup.SetActive(false);
                    break;
                case ResearchJobState.OtherUpgrading:
                    speedupUIBtn.isEnabled = true;
                    speedupUIBtn.normalSprite = "btn_green";
                    researchUIBtn.normalSprite = "btn_blue";
                    researchUIBtn.isEnabled = true;
                    needTimeGroup.SetActive(true);
                    costGroup.SetActive(AppEnv.IsDebug);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the next level's requirement entries and derives canResearch (everything met) and
    /// canInstanceResearch (buildings and researches met). Resource shortfalls clear only
    /// canResearch; their amounts are passed to the instant-finish price in CountNeedSpeedUpGold
    /// instead. A null research_data leaves the list empty and both flags false.
    /// </summary>
    void GetListData() {
        listData.Clear();
        bool can = true;
        if (research_data == null) {
            canResearch = false;
            canInstanceResearch = false;
            return;
        }
        // Local list of requirement entries, separate from the itemList field that holds row
        // components.
        List<ResearchStateItem.item_state> itemList = new List<ResearchStateItem.item_state>();
        canInstanceResearch = true;
        // A building entry is met when the city has that building at or above the required level;
        // a missing building counts as unmet.
        if (research_data.need_building != null && research_data.need_building.Length > 0) {
            for (int i = 0; i < research_data.need_building.Length; i++) {
                research.composed_need_building need_building = research_data.need_building[i];
                ResearchStateItem.item_state mdata = new ResearchStateItem.item_state();
                mdata.name = need_building.name;
                mdata.lv = need_building.lv;
                mdata.arg = "building";

                Building building = App.ProxyMgr.CityProxy.GetBuilding(need_building.name);
                if (building != null && building.level >= need_building.lv) {
                    mdata.state = true;
                } else {
                    mdata.state = false;
                    can = false;
                    canInstanceResearch = false;
                }
                itemList.Add(mdata);
            }
        }
        // A research entry compares the player's level in the prerequisite topic with the required
        // level.
        if (research_data.need_research != null && research_data.need_research.Length > 0) {
            for (int i = 0; i < research_data.need_research.Length; i++) {
                research.composed_need_research need_building = research_data.need_research[i];
                ResearchStateItem.item_state mdata = new ResearchStateItem.item_state();
                mdata.name = need_building.name;
                mdata.lv = need_building.lv;
                mdata.arg = "research";
                if (App.ProxyMgr.ResearchProxy.GetResearchLevel(need_building.name) >= need_building.lv) {
                    mdata.state = true;
                } else {
                    mdata.state = false;
                    can = false;
                    canInstanceResearch = false;
                }
                itemList.Add(mdata);
            }
        }

        // Resource entries store the needed amount in lv and leave arg empty; ResearchStateItem
        // recognises them by name.
        if (research_data.need_wood > 0) {
            ResearchStateItem.item_state mdata = new ResearchStateItem.item_state();
            ulong own = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.WOOD);
            if ( own < (ulong)research_data.need_wood) {
                mdata.state = false;
                can = false;
            } else {
                mdata.state = true;
            }
            mdata.name = "wood";
            mdata.lv = research_data.need_wood;
            itemList.Add(mdata);
        }
        if (research_data.need_silver > 0) {
            ResearchStateItem.item_state mdata = new ResearchStateItem.item_state();
            ulong own = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.SILVER);
            if (own < (ulong)research_data.need_silver) {
                mdata.state = false;
                can = false;
            } else {
                mdata.state = true;
            }
            mdata.name = "silver";
            mdata.lv = research_data.need_silver;
            itemList.Add(mdata);
        }
        if (research_data.need_food > 0) {
            ResearchStateItem.item_state mdata = new ResearchStateItem.item_state();
            ulong own = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.FOOD);
            if (own < (ulong)research_data.need_food) {
                mdata.state = false;
                can = false;
            } else {
                mdata.state = true;
            }
            mdata.name = "food";
            mdata.lv = research_data.need_food;
            itemList.Add(mdata);
        }


        // Steps by two to pack entries into rows: five entries give (0,1), (2,3) and (4,null),
        // which is three rows.
        for (int i = 0; i < itemList.Count; i++, i++) {        
            ResearchStateItem.item_state item1 = null;
            ResearchStateItem.item_state item2 = null;
            item1 = itemList[i];
            if (i + 1 < itemList.Count) {     
                item2 = itemList[i + 1];
            }
            Tupple<ResearchStateItem.item_state, ResearchStateItem.item_state> tuple = new Tupple<ResearchStateItem.item_state, ResearchStateItem.item_state>(item1, item2);
            listData.Add(tuple);       
        }

        if (research_data == null) {
            can = false;
        }       
        canResearch = can;
    }

    /// <summary>
    /// level is the next level, clamped: curLevel 4 of 5 gives 5, and curLevel 5 of 5 also gives 5.
    /// GetListData must fill listData and the flags before InitList and SetBtn read them, and
    /// GetJobVo must set researchJob before InitLabelText uses it.
    /// </summary>
    public void SetData(ResearchGraphVO vo,ResearchJobState st = ResearchJobState.None) {
        researchName = vo.name;
        research_data = vo.nextLevelGDS;
        maxLevel = vo.maxLevel;
        level = vo.curLevel + 1 > vo.maxLevel? maxLevel: vo.curLevel + 1;
        state = st;
        researchBtnLb.color =  btnColor;
        speedUpLb.color = btnColor;
        GetListData();
        InitList();
        GetJobVo();
        InitLabelText();
        SetBtn();
    }
    /// <summary>
    /// Reads the owned level from ResearchProxy rather than a graph entry; rsdata is the new
    /// next-level row, null when the topic is maxed.
    /// </summary>
    public void Refresh(research rsdata = null,ResearchJobState st = ResearchJobState.None) {
        state = st;
        research_data = rsdata;
        level =(int) App.ProxyMgr.ResearchProxy.GetResearchLevel(researchName) + 1;
        if (level > maxLevel) {
            level = maxLevel;
        } 
        GetListData();
        // The InitList handlers stay in place, so only the rows are rebuilt.
        myList.ReloadData();
        myList.ResetPosition();
        GetJobVo();
        InitLabelText();
        SetBtn();
    }

    string ConverColorToStr(Color c) {
        // NGUIMath.ColorToInt packs RGBA into an int. Shifting right by 8 drops alpha, and the
        // mask clears the sign bits that the shift copies in when red is 128 or more. Color.yellow
        // packs to ffff00ff and becomes ffff00.
        int retColorInt = 0xffffff & (NGUIMath.ColorToInt(c) >> 8);
        string retColorStr =  NGUIMath.DecimalToHex24(retColorInt);
        return retColorStr;
    }
    /// <summary>
    /// NGUI colour markup; empty or null text yields an empty string with no tags.
    /// </summary>
    string GetColoredStr(Color c,string text) {
        if (string.IsNullOrEmpty(text)) {
            return string.Empty;
        }
        string colorStr = ConverColorToStr(c);
        string retStr = "[" + colorStr + "]" + text+"[-]";
        return retStr;
    }
    string GetTimeStr(int seconds) {
        return TimeFormatter.FormatH2M2S2Trim(seconds);
    }

    /// <summary>
    /// Gold price of instant finish; 0 when there is no next level, so InitLabelText leaves the
    /// cost label blank.
    /// </summary>
    public int CountNeedSpeedUpGold() {
        if (research_data == null) {
            return 0;
        }
        int needRuby = App.ProxyMgr.CityProxy.GetInstantBuildRubyByProductRate(research_data.need_time,App.ProxyMgr.BuffDataProxy.GetBuff("research"), research_data.need_food, research_data.need_wood, research_data.need_silver);
        return needRuby;
    }

    /// <summary>
    /// Takes the first research job whose topic matches researchName; stays null when none matches.
    /// </summary>
    void GetJobVo() {
        researchJob = null;
        var itor = App.ProxyMgr.JobProxy.Jobs.GetEnumerator();
        while (itor.MoveNext()) {
            if (itor.Current.Value.Type == JobVO.JobType.Research) {
               string jobreserachName = itor.Current.Value.GetResearchName();
               if (jobreserachName.Equals(researchName)) {
                   researchJob = itor.Current.Value;
                   break;
               }
            }
        }
    }

    /// <summary>
    /// Reads the rows for level - 1 (when level &gt; 1) and level. Effect values are rounded to
    /// three decimals and shown as percent, e.g. 0.1234 becomes 12.3. Buff type 1 reads the march
    /// team table by string id, types 2 and 3 read buff_table, and any other type leaves both
    /// values 0.
    /// </summary>
    private string GetDescStr(string researchName, int level, int maxLevel) {
        research lastResearchGDS = null;
        if (level > 1) {
            lastResearchGDS = research.GetInstance(researchName, level - 1);
        }
        research researchGDS = research.GetInstance(researchName, level);
        float lastBuffValue = 0f;
        float nextBuffValue = 0f;
        // Maxed when nothing can be researched and no next-level row exists; level is then the
        // owned level, so its row holds the current effect.
        bool isMaxLevel =  !canResearch && research_data == null;
        int buff_type = researchGDS.buff_type;
        
        switch (buff_type) {
            case 1:
                if (lastResearchGDS == null) {
                    lastBuffValue = 0;
                } else {
                    march_team_buff lastBuffTable = march_team_buff.GetInstance(lastResearchGDS.buff_id.ToString());
                    lastBuffValue = (float)(Math.Round((double)lastBuffTable.march_team_buff_value, 3) * 100);
                }                
                march_team_buff nextBuffTable = march_team_buff.GetInstance(researchGDS.buff_id.ToString());                
                nextBuffValue = (float)(Math.Round((double)nextBuffTable.march_team_buff_value, 3) * 100);
                break;
            case 2:
            case 3:
                if (lastResearchGDS == null) {
                    lastBuffValue = 0;
                } else {
                    buff_table lastBuffTable = buff_table.GetInstance(lastResearchGDS.buff_id);
                    lastBuffValue = (float)(Math.Round((double)lastBuffTable.buff_value, 3) * 100);
                }
                buff_table nextBuffRow = buff_table.GetInstance(researchGDS.buff_id);
                nextBuffValue = (float)(Math.Round((double)nextBuffRow.buff_value, 3) * 100);
                break;
        }

        Dictionary<string, object> values = new Dictionary<string, object>();
        string retStr = string.Empty;
        // At max, the level row's effect is shown as current and a max-level note is appended.
        if (isMaxLevel) {//满级
            values.Add("this_level_effect_num", GetColoredStr(tipColor,nextBuffValue.ToString() + "%"));
            retStr = DI18n.T("research." + researchName + ".desc", values);
            retStr = retStr + " " + DI18n.T("research.maxlevel");        
        } else {
            // Otherwise level is the next level, so the previous row's value (0 at level 1) is
            // shown as current; the next-level line is appended only for a non-zero buff type.
            values.Add("this_level_effect_num",GetColoredStr(tipColor, lastBuffValue.ToString()+"%"));
            retStr = DI18n.T("research." + researchName + ".desc", values);
            string tempStr = string.Empty;
            values.Clear();
            if (buff_type == 0) {
                values.Add("next_level_effect_num", string.Empty);
            } else {
                values.Add("next_level_effect_num", GetColoredStr(tipColor, nextBuffValue.ToString() + "%"));
            }            
            tempStr = "\n"+ DI18n.T("research.next_level", values);
            if (buff_type != 0) {
                retStr = retStr + tempStr;
            }
        }
        retStr = GetColoredStr(tipNormalColor,retStr);
        return retStr;
    }

   
}
