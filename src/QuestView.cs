/*
 * Shows a list of quests of one type beside a detail panel for the selected quest, with one toggle
 * button for each quest type that has quests. Rows come from a pool and reach the ListView through
 * the callbacks set in InitListView, and UpdateItemData binds each row to an entry of quests. The
 * mediator owns the control flow: it assigns changeQuestTypeHandler, openQuestDetailHandler and
 * afterAttachHdl, sets curQuest and curType, and then calls Init, SetData and OpenQuestDetail.
 * curType must be set before Init, because InitSwapButtons uses it to pick the toggle that starts
 * checked, and openQuestDetailHandler must be set before the first row is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestView : GUIView, IEventMenuView
{
     
	public UIAtlas menuAtlas;

    public GameObject itemTemplate;
    /// <summary>
    /// Height that GetItemHeight returns for every row, so all rows in the list have the same
    /// height.
    /// </summary>
    public int questItemHeight = 115;

    public GameObject dropItemTemplate;

    public ListView questList;

    //quest detail
    public UILabel qName;
    public UILabel progress;
    public UILabel desc;
    public LoadTexture icon;
    public LoadTexture iconForTraining;
    public UISprite iconForResearch;
    public UIButton btnGuide;
    public UIButton btnClaim;
    public UIGrid drops;
	public Color doneColor;

    //Toggle Buttons
    public GameObject toggleTemplate;
    public GameObject swapButtons;

    public UILabel lblClaim;
    public UILabel lblGuide;
    public UILabel lblReward;

    /// <summary>
    /// Data source for the list; GetItemCount and UpdateItemData both index into it, and SetData
    /// replaces its whole contents.
    /// </summary>
    public List<Quest> quests = new List<Quest>();

    /// <summary>
    /// Hidden row objects given back by the list, which GetItem reuses before it instantiates a new
    /// template.
    /// </summary>
    private Queue<GameObject> mPool = new Queue<GameObject>();
    /// <summary>
    /// QuestItem components of the rows currently handed out; GetItem adds to it and ReturnItem
    /// removes from it.
    /// </summary>
    private List<QuestItem> mActiveItems = new List<QuestItem>();

    /// <summary>
    /// Maps each type toggle to its QuestType name string, which OnToggleValueChanged passes on to
    /// changeQuestTypeHandler.
    /// </summary>
    private Dictionary<UIToggle, object> _toggleParams = new Dictionary<UIToggle, object>();

    public Action<object> changeQuestTypeHandler;
    /// <summary>
    /// Subscribed only when a row is first instantiated in GetItem, so it must be assigned before
    /// the list builds rows; pooled rows keep their subscription.
    /// </summary>
    public UIEventListener.VoidDelegate openQuestDetailHandler;

    /// <summary>
    /// Selected quest; when it is null, OpenQuestDetail does nothing, and UpdateItemData compares
    /// its questId to mark the matching row as selected.
    /// </summary>
    public Quest curQuest;
    public Quest.QuestType curType;

    public Action<EventMenuFooter.FooterInfo> setFooterHdl;
    public Action afterAttachHdl;

    public void Init()
    {
        // The toggle step reads curType, so the caller sets curType before calling Init.
        InitStrings();
        InitSwapButtons();
        InitListView();
    }

    public void SetData(List<Quest> list)
    {
        // The items are copied into this view's own list, so later changes to the caller's list
        // don't alter the rows; ReloadData then makes the list ask for its count and rows again.
        quests.Clear();
        quests.AddRange(list);
        questList.ReloadData();
    }

    public void OpenQuestDetail()
    {
        
        if (curQuest == null) return;

        qName.text = QuestHelper.GetQuestName(curQuest.questGDS);

        if (curQuest.isCompleted)
        {
            progress.text = curQuest.progress;
			progress.color = this.doneColor;
        }
        else
        {
            // Progress is expected to look like "done/total". Only a value with exactly two parts
            // is rewritten: each part is wrapped in an NGUI color tag, and the slash stays with
            // the second part, so "3/5" becomes tag0 + "3[-]" + tag1 + "/5[-]".
            string[] ss = curQuest.progress.Split ('/');
            if (ss.Length == 2)
            {
                string[] colors = new string[]{
					"[c4b596]",
					"[f0c067]"
				};
                string[] ss1 = new string[]{
					colors[0] + ss [0] + "[-]",
					colors[1] + "/" + ss [1] + "[-]"
				};
                progress.text = ss1 [0] + ss1 [1];
            }
            progress.color = Color.white;
        }

        desc.text = QuestHelper.GetQuestDescription(curQuest.questGDS);

        btnClaim.gameObject.SetActive(curQuest.isCompleted);
        // The guide button shows only for unfinished quests whose config has is_guide equal to 1,
        // and the claim button only for completed quests, so the two never show together.
        btnGuide.gameObject.SetActive(!curQuest.isCompleted && curQuest.questGDS.is_guide == 1);

        // The icon widgets change only when the config gives an icon name.
        if (!string.IsNullOrEmpty(curQuest.questGDS.quest_icon))
        {
            // quest_type picks which of the three icon widgets is active, and exactly one is
            // active afterwards.
            string homeKeyType = curQuest.questGDS.quest_type;
            if (homeKeyType == "train")
            {
                Utils.SetActive(icon.gameObject, false);
                Utils.SetActive(iconForTraining.gameObject, true);
                Utils.SetActive(iconForResearch.gameObject, false);
                iconForTraining.spriteName = curQuest.questGDS.quest_icon;
            }
            else if (homeKeyType == "research")
            {
                Utils.SetActive(icon.gameObject, false);
                Utils.SetActive(iconForTraining.gameObject, false);
                Utils.SetActive(iconForResearch.gameObject, true);
                iconForResearch.spriteName = curQuest.questGDS.quest_icon;
            }
            else
            {
                Utils.SetActive(icon.gameObject, true);
                Utils.SetActive(iconForTraining.gameObject, false);
                Utils.SetActive(iconForResearch.gameObject, false);
                // Build quests use building sprites and all other types use quest sprites, each
                // with the icon name in lower case; for example, type "build" with icon "Farm"
                // gives "building_icon_farm".
                switch (curQuest.questGDS.quest_type)
                {
                    case "build":
                    case "build_count":
                        icon.spriteName = "building_icon_" + curQuest.questGDS.quest_icon.ToLower();
                        break;
                    default:
                        icon.spriteName = "quest_icon_" + curQuest.questGDS.quest_icon.ToLower();
                        break;
                }
            }
        }

        List<DropItemVO> rewards = new List<DropItemVO>();
        // An exp reward entry is made only for a positive amount, and it is appended after the
        // drop entries, so it shows last in the grid.
        if (curQuest.questGDS.quest_reward_exp > 0)
        {
            DropItemVO item = RewardParse.GetPlayerExp((uint)curQuest.questGDS.quest_reward_exp, DropItemVO.DropStyle.CountBesidesIconNoScale);
            rewards.Add(item);
        }
        List<DropItemVO> rewards1 = new List<DropItemVO>();
        foreach (GDSKit.quest.composed_drop_content dropInfo in curQuest.questGDS.drop_content)
        {
            // Each config drop is turned into a Reward so that RewardParse builds its display item
            // in the same way as other rewards.
            proto_structs.Reward rd = new proto_structs.Reward();
            rd.type = (proto_structs.ItemType)dropInfo.drop_type;
            rd.name = dropInfo.drop_name;
            rd.num = (uint)dropInfo.drop_quantity;
            rewards1.Add(RewardParse.GetDropItemInfo(rd, DropItemVO.DropStyle.CountBesidesIconNoScale));
        }
        rewards1.AddRange(rewards);

        // Matches the grid's child count to the reward count. For example, 5 children and 3
        // rewards destroys indices 4 and 3, while 2 children and 3 rewards adds one new child from
        // the template.
        List<Transform> list = drops.GetChildList();
        for (int i = list.Count - 1; i >= rewards1.Count; --i)
        {
            // DestroyImmediate removes the child at once, so the Reposition below doesn't still
            // lay it out this frame.
            GameObject.DestroyImmediate(list[i].gameObject);
            list.RemoveAt(i);
        }
        for (int i = list.Count; i < rewards1.Count; ++i)
        {
            GameObject go = NGUITools.AddChild(drops.gameObject, dropItemTemplate);
            list.Add(go.transform);
        }

        for (int i = 0; i < rewards1.Count; ++i)
        {
            // Each grid child must carry a DropItem component, as the template does.
            DropItem item = list[i].GetComponent<DropItem>();
            item.SetData(rewards1[i]);
        }

        drops.Reposition();
    }

    private void InitListView()
    {
        questList.getItemHandler = GetItem;
        questList.returnItemHandler = ReturnItem;
        questList.getItemCountHandler = GetItemCount;
        questList.getItemHeightHandler = GetItemHeight;
        questList.updateItemDataHandler = UpdateItemData;
    }

    private void InitStrings()
    {
        lblClaim.text = DI18n.T("button.claim");
        lblGuide.text = DI18n.T("button.guide");

        lblReward.text = DI18n.T("common.rewards");
    }

    /// <summary>
    /// For each QuestType name that the quest proxy reports quests for, instantiates a toggle, sets
    /// the icon and label on both its checked and unchecked faces, and places it to the right of
    /// the previous one. For example, widths 100 and 120 give x positions 0 and 100.
    /// </summary>
    private void InitSwapButtons()
    {
        float width = 0f;
        Dictionary<UIToggle, object> dict = new Dictionary<UIToggle, object>();
        string[] questremaintypes = Enum.GetNames(typeof(Quest.QuestType)); 
        foreach (var type in questremaintypes)
        {
            if(!App.ProxyMgr.QuestProxy.PeekQuestByTypeString(type)) continue ;
            
			GameObject go = Instantiate(toggleTemplate) as GameObject ;
			GameObject checkedGo = Utils.FindChild(go, "sprChecked");
            Utils.FindChild(checkedGo, "sprFunctionCheck").GetComponent<UISprite>().spriteName = "quest_icon_" + type.ToLower();
            Utils.FindChild(checkedGo, "lblDesc").GetComponent<UILabel>().text = DI18n.T("common." + type.ToLower());
			GameObject uncheckedGo = Utils.FindChild(go, "sprButtonBg");
            Utils.FindChild(uncheckedGo, "sprFunctionUncheck").GetComponent<UISprite>().spriteName = "quest_icon_" + type.ToLower();
            Utils.FindChild(uncheckedGo, "lblDesc").GetComponent<UILabel>().text = DI18n.T("common." + type.ToLower());

            GameObject upgradeHintGo = Utils.FindChild(go, "UpgradeHintFlag");
			
			if (upgradeHintGo)
			{
                UpgradeHintFlag flagScript = upgradeHintGo.GetComponent<UpgradeHintFlag>();
				if (flagScript)
				{
                    Quest.QuestType questType = (Quest.QuestType)Enum.Parse(typeof(Quest.QuestType), type);
                    flagScript.hdlActive = () => {
                        // The lambda captures this loop's parsed type, so each hint flag shows
                        // only while that type has completed quests.
                        return UpgradeHintFunc.GetCompletedQuestsCountByType(questType) > 0;
					};
				}
			}

            go.SetActive(true);

			UIToggle bt = go.GetComponent<UIToggle>();
			// The toggle starts checked only when its type name equals curType.
			bt.value = type == curType.ToString();
            dict.Add(bt, type);
			
			GUIAnchor anchor = go.GetComponent<GUIAnchor>();
            Utils.AddChildAndReset(swapButtons, go, true, true);

            // Each toggle keeps its own y and gets the running total width as its x.
            anchor.Position = new Vector2(width, anchor.Position.y);
            width += anchor.Width;
        }
        // The toggles made in this pass become the set that OnToggleValueChanged scans.
        _toggleParams = dict;
    }

    public void OnToggleValueChanged()
	{
        // Calls the handler once for each toggle whose value is true, passing that toggle's type
        // name.
        foreach (var key in _toggleParams.Keys)
		{
            if (key.value)
            {
                changeQuestTypeHandler(_toggleParams[key]);
            }
		}
	}

    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> hdl)
    {
        setFooterHdl = hdl;
    }

    public void AfterAttach()
    {
        if (afterAttachHdl != null)
        {
            afterAttachHdl();
        }
    }

    public bool HasFooter()
    {
        // Tells IEventMenuView callers that this view has no footer.
        return false;
    }

    #region QuestList
    
    GameObject GetItem(int index)
    {
        GameObject item = null;
        if (mPool.Count > 0)
            item = mPool.Dequeue();
        else
        {
            // Only a new instance gets the click subscription; pooled objects already have it from
            // when they were created.
            item = Instantiate(itemTemplate) as GameObject;
            UIEventListener.Get(item).onClick += openQuestDetailHandler;
        }
        item.SetActive(true);

        mActiveItems.Add(item.GetComponent<QuestItem>());
        return item;
    }

    void ReturnItem(GameObject item, int index)
    {
        item.SetActive(false);
        mPool.Enqueue(item);

        QuestItem questItem = item.GetComponent<QuestItem>();
        mActiveItems.Remove(questItem);
    }

    int GetItemCount()
    {
        // With no list, the count is 0 and no rows are requested.
        if (quests != null)
            return quests.Count;
        return 0;
    }

    float GetItemHeight(int index)
    {
        return questItemHeight;
    }

    void UpdateItemData(GameObject item, int index)
    {
        QuestItem questItem = item.GetComponent<QuestItem>();
        questItem.SetData(quests[index]);
        // Marks the row as selected when it holds the same quest id as curQuest.
        if (curQuest != null && questItem.vo.questId == curQuest.questId)
        {
            questItem.Change2Selected();
        }
    }
    #endregion
}
