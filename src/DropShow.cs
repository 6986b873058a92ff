/*
 * Shows one reward from a draw: an item icon or a general's spine, with the name and the particle
 * colours set from the reward's quality. Init must run before SetData, because it places one
 * DropItem copy under itemRoot and one under dropItemAnchor, which SetData reaches through
 * GetChild(0). SetData branches on drop type. Items and plain fragments show the icon, and
 * transmuted fragments show the spine plus an exchange line. Generals show the spine, the quality
 * sprite and, for qualities 4 and 5, a special title. The spine's resource name is tracked so it
 * can be unloaded on the next spine load or on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropShow : MonoBehaviour
{
	public GameObject dropItemTemplate;
	public GameObject spineRoot;
	public GameObject itemRoot;
	public GameObject effect;
	public UILabel dropName;
	public UISprite dropQuality;
	public GameObject exchangeInfoArea;
	public GameObject dropItemAnchor;
	public UILabel exchangeDesc;
	public UILabel specialTitle1;
	public UILabel specialTitle2;
	public UISprite bgBig;
	/// <summary>
	/// The editor colour of exchangeDesc, captured before the label is whitened, is used as the
	/// colour prefix for the first part of the exchange text.
	/// </summary>
	private Color labelColor;
	
	private string mLoadingSpineName = string.Empty;
	
	public void Init()
	{
		this.specialTitle1.text = DI18n.T("common.legend");
		this.specialTitle2.text = DI18n.T("common.myth");
		Utils.AddChildAndReset(this.itemRoot, (GameObject)Object.Instantiate(this.dropItemTemplate), true, true);
		Utils.AddChildAndReset(this.dropItemAnchor, (GameObject)Object.Instantiate(this.dropItemTemplate), true, true);
		this.labelColor = this.exchangeDesc.color;
		this.exchangeDesc.color = Color.white;
	}
	
	public void SetData(DropItemVO vo)
	{
		
		this.dropName.color = Utils.getQualityColor(vo.quality);
		foreach (ParticleSystem ps in this.effect.GetComponentsInChildren<ParticleSystem>())
		{
			// Every particle system under effect gets the quality colour.
			ps.startColor = Utils.getQualityColor(vo.quality);
		}
		
		
		if (vo.mDropType == DropItemVO.DropType.ITEM)
		{
			this.spineRoot.SetActive(false);
			this.itemRoot.SetActive(true);
			// The copy hides the name and count so the large icon shows only the picture, and the
			// incoming vo is left unchanged.
			DropItemVO vo_item = new DropItemVO(DropItemVO.DropType.ITEM);
			vo_item.mItemInfo = vo.mItemInfo;
			vo_item.quality = vo.quality;
			vo_item.count = vo.count;
			vo_item.style = vo.style;
			vo_item.isShowName = false;
			vo_item.isShowCount = false;
			this.itemRoot.transform.GetChild(0).GetComponent<DropItem>().SetData(vo_item);
			this.dropName.text = DI18n.T("item." + vo.mItemInfo.itemName + ".name");
			this.dropQuality.gameObject.SetActive(false);
			this.exchangeInfoArea.SetActive(false);
			this.specialTitle1.gameObject.SetActive(false);
			this.specialTitle2.gameObject.SetActive(false);
		}
		else if (vo.mDropType == DropItemVO.DropType.FRAGMENT)
		{
			// A transmuted fragment shows the general's spine together with the automatic piece
			// exchange line.
			if (vo.mGeneralInfo.isTransmuted)
			{
				this.spineRoot.SetActive(true);
				this.itemRoot.SetActive(false);
				Utils.DestroyAllChildren(this.spineRoot);
				string spineName = "Spine_" + vo.mGeneralInfo.name.ToLower();
				
				UnLoadPrefab();
				Utils.AddPrefab(this, spineName, this.spineRoot, Vector3.zero, delegate(GameObject obj) {
					if (obj != null)
					{
						mLoadingSpineName = spineName;
					}
				}, true);
				
				this.dropName.text = DI18n.T("general." + vo.mGeneralInfo.name.ToLower() + ".name");
				this.dropQuality.gameObject.SetActive(true);
				this.dropQuality.spriteName = "general_quality" + vo.quality;
				this.exchangeInfoArea.SetActive(true);
				// The anchor copy receives the incoming vo itself, with its own name and count
				// flags.
				this.dropItemAnchor.transform.GetChild(0).GetComponent<DropItem>().SetData(vo);
				Dictionary<string, object> args = new Dictionary<string, object>();
				args.Add("general_name", DI18n.T("general." + vo.mGeneralInfo.name.ToLower() + ".name"));
				// Colour codes switch between the label colour for the sentence, the quality
				// colour for the piece name, and white for the count, ending for example in "
				// x30".
				this.exchangeDesc.text = Utils.ToHtmlColor(labelColor) + DI18n.T("dialog.general.pieces.auto.exchange") + " " + Utils.ToHtmlColor(Utils.getQualityColor(vo.quality)) + DI18n.T("general.piece.name", args) + Utils.ToHtmlColor(Color.white) + " x" + vo.count;
				this.specialTitle1.gameObject.SetActive(false);
				this.specialTitle2.gameObject.SetActive(false);
			}
			else
			{
				this.spineRoot.SetActive(false);
				this.itemRoot.SetActive(true);
				this.itemRoot.transform.GetChild(0).GetComponent<DropItem>().SetData(vo);
				this.dropName.text = DropItemVO.GetFragmentText(vo.mGeneralInfo.name);
				this.dropQuality.gameObject.SetActive(false);
				this.exchangeInfoArea.SetActive(false);
				this.specialTitle1.gameObject.SetActive(false);
				this.specialTitle2.gameObject.SetActive(false);
			}
		}
		else if (vo.mDropType == DropItemVO.DropType.GENERAL)
		{
			this.spineRoot.SetActive(true);
			this.itemRoot.SetActive(false);
			Utils.DestroyAllChildren(this.spineRoot);
			string spineName = "Spine_" + vo.mGeneralInfo.name.ToLower();
			
			UnLoadPrefab();
			Utils.AddPrefab(this, spineName, this.spineRoot, Vector3.zero, delegate(GameObject obj) {
				if (obj != null)
				{
					mLoadingSpineName = spineName;
				}
			}, true);
			
			this.dropName.text = DI18n.T("general." + vo.mGeneralInfo.name.ToLower() + ".name");
			this.dropQuality.gameObject.SetActive(true);
			this.dropQuality.spriteName = "general_quality" + vo.quality;
			this.exchangeInfoArea.SetActive(false);
			// Quality 4 shows specialTitle1 and quality 5 shows specialTitle2; any other quality
			// shows neither title.
			this.specialTitle1.gameObject.SetActive(vo.quality == 4);
			this.specialTitle2.gameObject.SetActive(vo.quality == 5);
		}
	}
	
	/// <summary>
	/// This does nothing when no name is recorded, and it clears the name after unloading so the
	/// same resource is not unloaded twice.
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
