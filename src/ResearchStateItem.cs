/*
 * Displays one row of the research requirement list with up to two entries. Each entry has a tick
 * or cross, a category icon and a text, coloured by whether that requirement is met. SetData takes
 * a pair built by ResearchInfoDialog, and a null half hides its slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchStateItem : MonoBehaviour {
    
    public GameObject item1;
    public GameObject item2;
    public UISprite sureSp1;
    public UISprite itemIconSp1;
    public UILabel textLb1;
    public UISprite sureSp2;
    public UISprite itemIconSp2;
    public UILabel textLb2;
    private const string food_name = "food";
    private const string wood_name = "wood";
    private const string silver_name = "silver";
    private const string research_name = "research";
    private const string build_name = "building";
    /// <summary>
    /// The two entries shown; data2 is null on the last row of an odd-length list.
    /// </summary>
    item_state data1;
    item_state data2;
    public Color trueColor = Color.green;
    public Color falseColor = Color.red;
    public ResearchStateItem() {
    }     

    public void SetData(Tupple<item_state,item_state> mdata) {
        data1 = mdata.Item1;
        data2 = mdata.Item2;
        RefreshUI();
    }

    void RefreshUI() {
        if (data1 == null) {
            item1.SetActive(false);
           
        } else {
            item1.SetActive(true);
            SetItemUI(1);
        }
        if (data2 == null) {
            item2.SetActive(false);
        } else {
            item2.SetActive(true);
            SetItemUI(2);
        }
    }

    /// <summary>
    /// Fills slot 1 or 2 from its data, with a tick in trueColor when met and a cross in falseColor
    /// otherwise.
    /// </summary>
    void SetItemUI(int itemidx) {
        if (itemidx == 1 && data1 != null) {
            if (data1.state) {
                sureSp1.spriteName = "com_icon_true";
                sureSp1.color =  trueColor;
                textLb1.color = trueColor;
            } else {
                sureSp1.spriteName = "com_icon_false";
                sureSp1.color = falseColor;
                textLb1.color = falseColor;
            }
            itemIconSp1.spriteName = GetIconNmae(data1);
            textLb1.text = GetDesc(data1);    
        }
        if (itemidx == 2 && data2 != null) {
            if (data2.state) {
                sureSp2.spriteName = "com_icon_true";
                sureSp2.color = trueColor;
                textLb2.color = trueColor;
            } else {
                sureSp2.spriteName = "com_icon_false";
                sureSp2.color = falseColor;
                textLb2.color = falseColor;
            }
            itemIconSp2.spriteName = GetIconNmae(data2);
            textLb2.text = GetDesc(data2);
        }
    }

    /// <summary>
    /// Resource names are checked before arg because resource entries have an empty arg; anything
    /// unmatched gets an empty sprite name.
    /// </summary>
    string GetIconNmae(item_state vo) {
        string name = vo.name;
        string iconName = string.Empty;
        if (name.Equals(food_name)) {
            iconName = "icon_food";
        } else  if (name.Equals(wood_name)) {
            iconName = "icon_wood";
        }  else  if (name.Equals(silver_name)) {
            iconName = "icon_silver";
        } else if (vo.arg.Equals(research_name)) {
            iconName = "icon_research";
        } else if (vo.arg.Equals(build_name)) {
            iconName = "icon_build";
        }
        return iconName;
    }
    /// <summary>
    /// Resources show only the amount, while buildings and researches show a localized name and
    /// required level through the shared template; any other entry shows nothing.
    /// </summary>
    string GetDesc(item_state vo) {
        if (vo.name.Equals(food_name) || vo.name.Equals(wood_name) || vo.name.Equals(silver_name)) {
            return vo.lv.ToString();
        }
        if (vo.arg.Equals(build_name)) {
            string nameStr = DI18n.T("building."+vo.name+".name");
            Dictionary<string,object> paramDic = new Dictionary<string,object>();
            paramDic.Add("require_name", nameStr);
            paramDic.Add("require_lv", vo.lv.ToString());
            return DI18n.T("research.require_item", paramDic);
        } 
        if(vo.arg.Equals(research_name)){
            string nameStr = DI18n.T("research."+vo.name+".name");
            Dictionary<string,object> paramDic = new Dictionary<string,object>();
            paramDic.Add("require_name", nameStr);
            paramDic.Add("require_lv", vo.lv.ToString());
            return DI18n.T("research.require_item", paramDic);
        }
        return string.Empty;
    }
    /// <summary>
    /// One requirement: name is the building, topic or resource, lv is the required level or
    /// resource amount, state is true when met, and arg is "building", "research" or empty.
    /// </summary>
    public class item_state {
        public string name;
        public int lv;
        public bool state;
        public string arg = string.Empty;
        public item_state() {
        }
    }
}
