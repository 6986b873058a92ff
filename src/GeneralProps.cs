/*
 * Builds a general's stat table: one row per stat with its current value and its gain at the next
 * level, plus a tip that fades in below a row while it is pressed. GeneralProps copies the current
 * and next-level values, then either rebuilds every row from a template or rewrites the existing
 * rows in place, keyed by stat name. Each GeneralPropItem formats its own row, treating -1 as
 * having no next value. It reports presses through pressHandler, so GeneralProps chooses the tip
 * text and position.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralPropItem : MonoBehaviour
{
	public UILabel lblPropName;
	public UILabel lblPropValue;
	public UILabel lblNextPropValue;

    public UISprite propIcon;
    public UISprite sprUp;

	/// <summary>
	/// Kept by the full SetData so the short overload and OnPress can reuse it.
	/// </summary>
	string propName;
	
	public System.Action<Transform, string, bool> pressHandler;

	public void SetData(string propName, int propVal, int nextPropVal, bool isShowUp = false)
	{
		this.propName = propName;
		
        // The stat name builds both keys, for example "attack" gives "common.attack" and sprite
        // "general_attack".
        lblPropName.text = DI18n.T("common." + propName);
        propIcon.spriteName = "general_" + propName;

		
		// No next value or no increase shows "--"; the text is replaced below when there is an
		// increase.
		if (nextPropVal == -1 || propVal >= nextPropVal)
		{
			lblNextPropValue.text = "--";
			lblNextPropValue.color = new Color(1f, 248/255f, 202/255f);
		}

        bool bShowUp = false;
        // Growth rate is shown as a percentage of the formula ratio rounded to four places, for
        // example 0.1 to 0.125 shows "10%" and "+ 2.5%".
        if (propName.Equals("growrate"))
        {
            double preRate = App.GameFormula.GeneralEnhanceNumber2Ratio(propVal);
            double nextRate = App.GameFormula.GeneralEnhanceNumber2Ratio(nextPropVal);
            nextRate = System.Math.Round(nextRate - preRate, 4) * 100d;
            preRate = System.Math.Round(preRate, 4) * 100d;
            
            lblPropValue.text = preRate.ToString() + "%";
            
            if (nextPropVal > propVal)
            {
                lblNextPropValue.text = "+ " + nextRate.ToString() + "%";
                bShowUp = true;
            }
        }
        else
        {

            // Other stats show the raw gain, for example 120 to 150 shows "+ 30".
            if (nextPropVal > propVal)
            {
                bShowUp = true;
            }
            lblPropValue.text = propVal.ToString();
        
            if (bShowUp)
            {
                lblNextPropValue.text = "+ " + (nextPropVal - propVal).ToString() + string.Empty; 
            }
        }
        // The arrow sprite is always hidden; only its color is reused to tint a gain.
        sprUp.gameObject.SetActive(false);
        if (bShowUp)
        {
            lblNextPropValue.color = sprUp.color;
        }
    }
	
	/// <summary>
	/// Light refresh that reuses the stat name from the first SetData.
	/// </summary>
	public void SetData(int propVal, int nextPropVal)
	{
		if (propName != null)
		{
			SetData(propName, propVal, nextPropVal);
			return;
		}
		// Without a stored name the raw next value is shown, not the difference.
		lblPropValue.text = propVal.ToString();
		if (nextPropVal == -1)
		{
			lblNextPropValue.text = "--";
		}
		else
		{
			lblNextPropValue.text = nextPropVal.ToString();
		}
	}

    public void ShowUpNextPropValue()
    {
        lblNextPropValue.color = sprUp.color;
    }
	
	void OnPress(bool isPressed)
	{
		// send tip
		if (pressHandler != null)
		{
			// Runs on NGUI press and release; GeneralProps uses it to show and hide the tip.
			pressHandler(transform, propName, isPressed);
		}
	}
}

public class GeneralProps : MonoBehaviour {
	public GeneralPropItem itemTemplate;
	public GeneralPropItem itemTemplate_dependency;
	public GameObject content;
	public UILabel currentLevelTitle;
	public UILabel nextLevelTitle;
	public UILabel propNameTitle;
	public UIPanel propTipPnl;
	public UILabel propTipLb;
	public UISprite propTipBg;
	public Transform tipTran;
	
	/// <summary>
	/// Row y offsets: the first row sits yBeginOffset below the top, and each later row adds the
	/// template height plus yInterval.
	/// </summary>
	public int yBeginOffset = 15;
	public int yInterval = 10;
	
	Dictionary<string, GeneralPropItem> propItemDict = new Dictionary<string, GeneralPropItem>();
	/// <summary>
	/// Copies of the caller's dictionaries, so later changes on the caller's side do not reach the
	/// rows.
	/// </summary>
	Dictionary<string, int> _finalInfo = new Dictionary<string, int>();
	Dictionary<string, int> _nextInfo = new Dictionary<string, int>();
	List<string> showUpLine = new List<string>();

	/// <summary>
	/// Stat name to tip key, filled once on the first SetData.
	/// </summary>
	Dictionary<string, string> propTipKeyDic = new Dictionary<string, string>();

	void Start()
	{
		currentLevelTitle.text = DI18n.T("dialog.general.stats.currentlevel");
		nextLevelTitle.text = DI18n.T("dialog.general.stats.nextlevel");
		propNameTitle.text = DI18n.T("Stats");
	}
	
	private void OnDestroy()
	{
		_finalInfo.Clear();
		_finalInfo = null;
		
		propItemDict.Clear();
		propItemDict = null;
	}
	
	/// <summary>
	/// recreateAll false requires the same stat keys as the existing rows, as RefreshPropItems
	/// asserts. A null nextLevelInfo makes every next value -1.
	/// </summary>
	public void SetData(Dictionary<string, int> finalInfo, Dictionary<string, int> nextLevelInfo, bool recreateAll = true, List<string> showUpLineProp = null)
	{
		_finalInfo.Clear();
		foreach (var item in finalInfo)
		{
			_finalInfo.Add(item.Key, item.Value);
		}
		
		_nextInfo.Clear();
		if (nextLevelInfo != null)
		{
			foreach (var item in nextLevelInfo)
			{
				_nextInfo.Add(item.Key, item.Value);
			}
		}
		
		showUpLine.Clear();
		if (showUpLineProp != null)
		{
			showUpLine.AddRange(showUpLineProp);
		}
		
		if (recreateAll)
		{
			RecreateUI();
		}
		else
		{
			RefreshPropItems();
		}

		InitPropTip();
	}

	void InitPropTip()
	{
		if (propTipKeyDic == null)
		{
			propTipKeyDic = new Dictionary<string, string>();
		}

		// Fills only while the map is empty, so repeated SetData calls add nothing.
		if (propTipKeyDic.Count <= 0)
		{
			propTipKeyDic.Add("attack", "hints.general.attack");
			propTipKeyDic.Add("defense", "hints.general.defense");
			propTipKeyDic.Add("life", "hints.general.hp");
			propTipKeyDic.Add("leadership", "hints.general.leadership");
			propTipKeyDic.Add("growrate", "hints.general.growrate");
		}
	}
	
	/// <summary>
	/// Growth rate always comes first. With height 40 and interval 10, rows sit at 15, 65, 115.
	/// When it is the only highlighted stat, it alone uses the normal template and the rest jump to
	/// 100, 150 using the dependency template.
	/// </summary>
	void RecreateUI()
	{
		propItemDict.Clear();
		Utils.DestroyAllChildren(content);
		
		int yOffset = yBeginOffset;

		GUIAnchor template_anchor = itemTemplate.GetComponent<GUIAnchor>();

		int nProps = 0;

        bool onlyShowUpGrowRate = showUpLine.Count == 1 && showUpLine[0] == "growrate";
        bool showGrowRateTitle = !onlyShowUpGrowRate && _finalInfo.ContainsKey("growrate");
        if(onlyShowUpGrowRate)
        {
            nProps++;
            AddPropItem("growrate", _finalInfo["growrate"],GetNextInfo("growrate"), yOffset, false);
            yOffset = 100;
        }

        if(showGrowRateTitle)
        {
            nProps++;
            AddPropItem("growrate", _finalInfo["growrate"],GetNextInfo("growrate"), yOffset, onlyShowUpGrowRate);
            yOffset += (int)(template_anchor.Size.y + yInterval);
        }
        foreach (var prop in _finalInfo)
        {
            if(onlyShowUpGrowRate && prop.Key == "growrate")
                continue;
            if(showGrowRateTitle && prop.Key.Equals("growrate"))
                continue;
			
			nProps++;
            AddPropItem(prop.Key, prop.Value, GetNextInfo(prop.Key), yOffset, onlyShowUpGrowRate);
            yOffset += (int)(template_anchor.Size.y + yInterval);
        }
	}
	
	void RefreshPropItems()
	{
		// In-place refresh only works when the row set matches the values exactly.
		Utils.Assert(propItemDict.Count == _finalInfo.Count, string.Empty);
		
		foreach (var prop in _finalInfo)
		{
			Utils.Assert(propItemDict.ContainsKey(prop.Key), string.Empty);
			
			propItemDict[prop.Key].lblPropValue.text = prop.Value.ToString();
			// The short overload re-runs the full SetData with the stored name, which rewrites the
			// value label as well.
			propItemDict[prop.Key].SetData(prop.Value, GetNextInfo(prop.Key));
		}
	}
	
	void AddPropItem(string propName, int propVal, int nextPropVal, int yOffset, bool isDependency)
	{
		GeneralPropItem templateItem = isDependency ? itemTemplate_dependency : itemTemplate;
        GeneralPropItem item = GameObject.Instantiate(templateItem) as GeneralPropItem;
		item.pressHandler = OnPressTip;
        // Rows named in showUpLine are passed the highlight flag.
        item.SetData(propName, propVal, nextPropVal, showUpLine.Contains(propName));
		
		Utils.AddChildAndKeepLocal(content, item.gameObject);
		
		Vector3 itemPos = templateItem.transform.localPosition;
		// Rows keep the template's x and z and step downward by the negated offset.
		item.transform.localPosition = new Vector3(itemPos.x, -yOffset, itemPos.z);
		
		item.gameObject.SetActive(true);
		propItemDict.Add(propName, item);
	}
	
	int GetNextInfo(string key)
	{
		if (_nextInfo.ContainsKey(key))
		{
			return _nextInfo[key];
		}
		
		// -1 means no next value, which rows show as "--".
		return -1;
	}
	
	void OnPressTip(Transform itemTran, string propName, bool isPressed)
	{
		// Presses without a stat name are ignored.
		if (itemTran == null || string.IsNullOrEmpty(propName))
		{
			return;
		}

		if (isPressed)
		{
			// Stopping running fades prevents a pending fade-out from fighting this fade-in.
			Go.killAllTweensWithTarget(propTipPnl);
			
			if (propTipKeyDic.ContainsKey(propName))
			{
				string tip = DI18n.T(propTipKeyDic[propName]);
				SetTipText(tip);
			}

			GUIAnchor anchor = itemTran.gameObject.GetComponent<GUIAnchor>();
			// Example: a row at y -65 with anchor height 40 places the tip at -107; without an
			// anchor 67 is used.
			float height = anchor == null ? 67 : anchor.height + 2;

			float yPos = itemTran.localPosition.y - height;
			tipTran.localPosition = new Vector3(tipTran.localPosition.x, yPos, 0);

			Go.to(propTipPnl, 0.4f, new GoTweenConfig().floatProp("alpha",1));
		}
		else
		{
			Go.killAllTweensWithTarget(propTipPnl);

			Go.to(propTipPnl, 0.4f, new GoTweenConfig().floatProp("alpha",0));
		}
	}

	void SetTipText(string text)
	{
		if (propTipLb != null)
		{
			propTipLb.text = text;

			if (propTipBg != null)
			{
				// The background stays 40 taller than the text so it grows with long tips.
				propTipBg.height = propTipLb.height + 40;
			}
		}
	}
}
