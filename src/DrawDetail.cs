/*
 * Fills a lucky-draw detail panel: a sideways-scrolling list of featured generals, the name, spine
 * model and stats of the centred general, and the one-draw and ten-draw buttons with their costs.
 * Init must run once before SetData, because it creates the DragContent child that SetData later
 * finds by name and sizes to the list. SetData builds one item per general_show entry and hooks
 * the scaling and centring callbacks. Clear destroys the items, unloads the spine and unhooks the
 * centre callback so the panel can be filled again. The loaded spine's resource name is kept so
 * the next centre change, Clear or destroy can unload it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrawDetail : MonoBehaviour
{
	public UISprite banner;
	public GeneralProps generalProps;
	public UIButton btnOne;
	public UIButton btnTen;
	public UIGrid generalList;
	public ScrollView generalScroll;
	public GameObject generalShowItemTemplate;
	public UILabel generalName;
	public GameObject spineRoot;
	public UILabel lblBtnOne;
	public UILabel lblBtnTen;
	public UILabel oneCostProp;
	public UILabel oneCostGold;
	public UILabel tenCostProp;
	public UILabel tenCostGold;
	public UILabel lblBannerTitle;
	public UILabel lblProp;
	public Color normalBannerColor = default(Color);
	public Color superBannerColor = default(Color);
	
	/// <summary>
	/// Resource name of the spine loaded under spineRoot, or empty when there is nothing to unload;
	/// it is set only once the asynchronous load returns a non-null object.
	/// </summary>
	private string mLoadingSpineName = string.Empty;
	
	public void Init()
	{
		this.lblProp.text = DI18n.T("dialog.general.max.state");
		this.lblBannerTitle.text = DI18n.T("dialog.luckydraw.chance.get.general");
		this.lblBtnTen.text = DI18n.T("button.ten_draw");
		
		// 添加拖动层
		GameObject dragContent = new GameObject("DragContent");
		// The drag layer sits inside the scroll view so a drag anywhere in the clip area scrolls
		// the list, including the gaps between items.
		Utils.AddChildAndReset(this.generalScroll.gameObject, dragContent, true, true);
		dragContent.AddComponent<UIDragScrollView>();
	}
	
	public void SetData(LuckyDraw vo)
	{
		// Only the exact name "normalluckydraw" gets the normal colour; every other draw gets the
		// super colour.
		this.banner.color = vo.drawName == "normalluckydraw" ? this.normalBannerColor : this.superBannerColor;
		foreach (GDSKit.lucky_draw.composed_general_show cgs in vo.gds.general_show)
		{
			string generalName = cgs.show_general_name;
			GameObject gs = (GameObject)UnityEngine.Object.Instantiate(this.generalShowItemTemplate);
			this.generalList.AddChild(gs.transform);
			
			Transform t = gs.transform;
			t.localScale = Vector3.one;
			// Only z is reset, so the item lies in the panel's plane while the grid still controls
			// x and y.
			t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 0.0f);
			
			GeneralShowItem gsi = gs.GetComponent<GeneralShowItem>();
			Dictionary<string, GeneralProxy.GeneralFinalInfo> finalInfo = App.ProxyMgr.GeneralProxy.GeneralFinalInfos;
			GeneralProxy.GeneralFinalInfo f = finalInfo.ContainsKey(generalName) ? finalInfo[generalName] : null;
			gsi.SetData(generalName, f.quality);
			
			// The scroll item reports a factor for its distance from the centre, which
			// ChangingItemUpdateHandler turns into a scale.
			gs.GetComponent<UIScorllChangingItem>().updateHandler = ChangingItemUpdateHandler;
		}
		
		// onCenter is hooked before Recenter, so the callback is in place when the item nearest
		// the centre is chosen and the name, spine and props fill straight away.
		this.generalList.GetComponent<UICenterOnChild>().onCenter = GeneralOnCenter;
		this.generalList.GetComponent<UICenterOnChild>().Recenter();

		// 设置拖动层位置及大小
		Vector4 clipRegion = this.generalScroll.GetComponent<UIPanel>().baseClipRegion;
		
		// The strip is as wide as all cells together. For example, five generals with cellWidth
		// 200 give 1000, and with a clip width of 600 the layer starts at x = -500 + 300 = -200.
		float genContainerWidth = vo.gds.general_show.Length * this.generalList.cellWidth;
		Transform dragContent = this.generalScroll.transform.FindChild("DragContent");
		dragContent.transform.localPosition = (new Vector3(-genContainerWidth / 2.0f + clipRegion.z / 2.0f, 0, 0));
		
		BoxCollider boxCollider = dragContent.gameObject.GetOrAddComponent<BoxCollider>();
		Vector2 dragContentSize = new Vector2(genContainerWidth, clipRegion.w);
		// A centre of (width/2, -height/2) makes the box run right and down from the layer's
		// origin, matching the TopLeft pivot set on the widget below.
		Vector2 contentCenter = new Vector2(genContainerWidth / 2.0f, -dragContentSize.y / 2.0f);
		boxCollider.center = contentCenter;
		boxCollider.size = dragContentSize;
		
		UIWidget widget = dragContent.gameObject.GetOrAddComponent<UIWidget>();
		widget.rawPivot = UIWidget.Pivot.TopLeft;
		widget.width = (int)dragContentSize.x;
		widget.height = (int)dragContentSize.y;
		
		// Cost is set before the button because SetOnceButton can hide the cost labels SetCost
		// just showed and force the single button on for a free draw.
		this.SetCost(vo);
		this.SetOnceButton(vo);
	}
	
	public void Clear()
	{
		Utils.DestroyAllChildren(this.generalList.gameObject);
		this.UnLoadPrefab();
		this.generalList.GetComponent<UICenterOnChild>().onCenter = null;
	}
	
	public void UpdateButtons(LuckyDraw vo)
	{
		this.SetCost(vo);
		this.SetOnceButton(vo);
	}
	
	/// <summary>
	/// Every draw except the vip one, compared in lower case, can be free; a free draw hides both
	/// single-cost labels and enables the button whatever the item count.
	/// </summary>
	private void SetOnceButton(LuckyDraw vo)
	{
		if (vo.isFree && !vo.drawName.ToLower().Equals("vipluckydraw"))
		{
			lblBtnOne.text = DI18n.T("button.free_speedup");
			btnOne.normalSprite = "btn_purple";
			oneCostProp.gameObject.SetActive(false);
			oneCostGold.gameObject.SetActive(false);
			btnOne.isEnabled = true;
		}
		else
		{
			// In the paid state the cost labels and the enabled flag stay as SetCost left them.
			lblBtnOne.text = DI18n.T("button.once_draw");
			btnOne.normalSprite = "btn_blue";
		}
	}
	
	private void SetCost(LuckyDraw vo)
	{
		GDSKit.lucky_draw.composed_luckydraw_consume c = vo.gds.luckydraw_consume;
		// Type 2 shows the gold labels and enables both buttons; the ten-draw price comes from
		// GetRealGoldCost rather than ten times the single price.
		if (c.consume_type == 2)
		{
			oneCostGold.gameObject.SetActive(true);
			oneCostProp.gameObject.SetActive(false);
			tenCostGold.gameObject.SetActive(true);
			tenCostProp.gameObject.SetActive(false);
			oneCostGold.text = c.consume_quantity.ToString();
			tenCostGold.text = App.ProxyMgr.LuckyDrawProxy.GetRealGoldCost(c.consume_quantity, 10).ToString();
			btnOne.isEnabled = true;
			btnTen.isEnabled = true;
		}
		else
		{
			oneCostGold.gameObject.SetActive(false);
			oneCostProp.gameObject.SetActive(true);
			tenCostGold.gameObject.SetActive(false);
			tenCostProp.gameObject.SetActive(true);
			
			// Other types show the count held against the need. For example, 7 held with a
			// quantity of 1 shows "7/1" and "7/10", which enables the single draw and disables the
			// ten draw.
			int count = App.ProxyMgr.PlayerItemProxy.GetItemCount(c.consume_name);
			oneCostProp.text = count + "/" + c.consume_quantity;
			tenCostProp.text = count + "/" + (c.consume_quantity * 10).ToString();
			
			btnOne.isEnabled = count >= c.consume_quantity;
			btnTen.isEnabled = count >= c.consume_quantity * 10;
		}
	}
	
	/// <summary>
	/// A factor of 0 keeps full size, 1 shrinks the item to 0.75, and 0.5 gives 0.875.
	/// </summary>
	private void ChangingItemUpdateHandler(Transform trans, float factor)
	{
		Vector3 scale;
		scale = new Vector3();
		scale.x = Mathf.Lerp(1.0f, 0.75f, factor);
		scale.y = Mathf.Lerp(1.0f, 0.75f, factor);
		scale.z = Mathf.Lerp(1.0f, 0.75f, factor);
		
		trans.localScale = scale;
	}
	
	private void GeneralOnCenter(GameObject centeredObject)
	{
		GeneralShowItem gsi = centeredObject.GetComponent<GeneralShowItem>();
		Dictionary<string, GeneralProxy.GeneralFinalInfo> finalInfo = App.ProxyMgr.GeneralProxy.GeneralFinalInfos;
		GeneralProxy.GeneralFinalInfo g = finalInfo.ContainsKey(gsi.generalName) ? finalInfo[gsi.generalName] : null;
		// The name key is built from the lowercased general name, and its colour follows the
		// general's quality.
		this.generalName.text = DI18n.T("general." + gsi.generalName.ToLower() + ".name");
		this.generalName.color = Utils.getQualityColor(g.quality);
		
		// The old spine objects are destroyed and their resource released before the new load, so
		// spineRoot holds one spine at a time.
		Utils.DestroyAllChildren(this.spineRoot);
		
		UnLoadPrefab();
		string spineName = "Spine_" + g.avatar;
		// The name is recorded only when the load returns an object, so UnLoadPrefab releases only
		// what actually loaded.
		Utils.AddPrefab(this, spineName, this.spineRoot, Vector3.zero, delegate(GameObject obj) {
			if (obj != null)
			{
				mLoadingSpineName = spineName;
			}
		}, true);
		
		int maxGeneralLevel = App.ProxyMgr.GeneralProxy.MaxGeneralLevel;
		// Stats are built at the maximum general level, matching the max-state label set in Init.
		Dictionary<string, int> compatibleInfos = g.CreateCompatibleInfoDict(
			null,
			maxGeneralLevel,
			50,
			5,
			false);
		
		this.generalProps.SetData(compatibleInfos, null, true);
	}
	
	/// <summary>
	/// This returns early when no name is recorded, and it clears the name after unloading, so a
	/// second call does nothing.
	/// </summary>
	private void UnLoadPrefab()
	{
		if (string.IsNullOrEmpty(this.mLoadingSpineName))
		{
			return;
		}
		
		App.ResMgr.Unload(this.mLoadingSpineName, typeof(GameObject));
		this.mLoadingSpineName = string.Empty;
	}
	
	private void OnDestroy()
	{
		this.UnLoadPrefab();
	}
}
