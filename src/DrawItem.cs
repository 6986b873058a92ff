/*
 * Shows one lucky-draw entry: its name and description, a free-draw tip with the free count, or a
 * cooldown tip with a timer, plus a highlight effect when a free draw is ready. SetData picks the
 * state. A null draw shows coming-soon text, a closed draw shows its VIP condition, and the open
 * VIP draw shows the effect with no tips. Other draws branch on their daily free quota and the
 * cooldown left. UpdateCDTime refreshes only the timer text, ShowCDDone switches tips when a
 * cooldown ends, and ResetFreeEffect redoes just the effect visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawItem : MonoBehaviour
{
	
	private const string vip_draw_name = "vipluckydraw";
	
	public GameObject icon;
	public GameObject other;
	public UILabel drawName;
	public UILabel drawDesc;
	
	public GameObject freeTips;
	public UILabel freeTip;
	public UILabel freeTimes;
	
	public GameObject cdTips;
	public UILabel cdTip;
	public UILabel cdTime;
	
	/// <summary>
	/// The draw is kept so the timer, cooldown-end and effect calls can check its state again
	/// later.
	/// </summary>
	public LuckyDraw vo;
	
	public GameObject tujianEffect;
	
	/// <summary>
	/// Icon sprites are collected on the first VIP display and reused after that.
	/// </summary>
	private UISprite[] iconSp;
	
	public void SetData(LuckyDraw vo)
	{
		this.vo = vo;
		if (vo == null)
		{
			Set2CommingSoon();
			HideFreeTuijianEffect();
		}
		else
		{
			if (!vo.IsOpen())
			{
				HideFreeTuijianEffect();
				cdTips.SetActive(false);
				freeTips.SetActive(false);
				Dictionary<string, object> args = new Dictionary<string, object>();
				// need_condition is passed as the vip_level argument of the translated condition
				// text.
				args.Add("vip_level", vo.gds.need_condition);
				drawName.text = DI18n.T("dialog.vip.luckydraw.condition", args);
				drawDesc.text = string.Empty;
			}
			else
			{
				drawName.text = vo.GetDrawName();
				drawDesc.text = vo.GetDrawDesc();
				
				// This is an exact, case-sensitive match on the VIP draw name.
				if (this.vo.drawName.Equals(vip_draw_name))
				{
					cdTips.SetActive(false);
					freeTips.SetActive(false);
					ShowFreeTuijianEffect();
					// The icon sprites are set back to white when the VIP draw is open.
					if (iconSp == null)
					{
					iconSp = icon.transform.GetComponentsInChildren<UISprite>(); 					}
					if (iconSp != null)
					{
						for (int i = 0; i < iconSp.Length; i++)
						{
							iconSp[i].color = Color.white;
						}
					}
				}
				else
				{
					// A positive free_time_day means the draw has a daily free quota;
					// freeTimeToday is compared with zero to decide whether any free draw is left.
					if (vo.gds.free_time_day > 0)
					{
						int freeTimeToday = vo.GetFreeTimeToday();
						if (freeTimeToday > 0)
						{
							// While a free draw is left, a running cooldown shows the timer;
							// otherwise the free tip shows.
							int leftTime = vo.GetLeftCDTime();
							if (leftTime > 0)
							{
								cdTips.SetActive(true);
								freeTips.SetActive(false);
								cdTip.text = DI18n.T("dialog.free.luckydraw.need.time");
								cdTime.gameObject.SetActive(true);
								cdTime.text = TimeFormatter.FormatH2M2S2Trim(leftTime);
								HideFreeTuijianEffect();
							}
							else
							{
								cdTips.SetActive(false);
								freeTips.SetActive(true);
								freeTip.text = DI18n.T("button.free_speedup");
								// The count reads freeTimeToday over the daily quota, for example
								// "2/3".
								freeTimes.text = freeTimeToday + "/" + vo.gds.free_time_day;
								ShowFreeTuijianEffect();
							}
						}
						else
						{
							// When the quota is used up, the empty message shows and the timer
							// label is hidden.
							cdTips.SetActive(true);
							freeTips.SetActive(false);
							cdTip.text = DI18n.T("dialog.free.luckydraw.empty");
							// This hides the timer label; the cooldown state above shows it
							// again.
							cdTime.gameObject.SetActive(false);
							HideFreeTuijianEffect();
						}
					}
					else
					{
						// Without a daily quota, only the cooldown decides between the timer and
						// the free tip.
						int leftTime = vo.GetLeftCDTime();
						if (leftTime > 0)
						{
							cdTips.SetActive(true);
							freeTips.SetActive(false);
							cdTip.text = DI18n.T("dialog.free.luckydraw.need.time");
							cdTime.text = TimeFormatter.FormatH2M2S2Trim(leftTime);
							HideFreeTuijianEffect();
						}
						else
						{
							cdTips.SetActive(false);
							freeTips.SetActive(true);
							freeTip.text = DI18n.T("button.free_speedup");
							freeTimes.gameObject.SetActive(false);
							
							ShowFreeTuijianEffect();
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Only the timer text changes here; which tip is visible stays as SetData left it, and null or
	/// closed draws are ignored.
	/// </summary>
	public void UpdateCDTime(int leftTime)
	{
		if (vo == null || !vo.IsOpen())
		{
			return;
		}
		
		cdTime.text = TimeFormatter.FormatH2M2S2Trim(leftTime);
	}
	
	/// <summary>
	/// Called when a cooldown ends. The VIP draw only hides the effect, and other draws show the
	/// free tip or the empty message depending on the free count left.
	/// </summary>
	public void ShowCDDone()
	{
		if (vo != null && vo.drawName.Equals(vip_draw_name))
		{
			HideFreeTuijianEffect();
		}
		else
		{
			if (vo.gds.free_time_day > 0)
			{
				int freeTimeToday = vo.GetFreeTimeToday();
				if (freeTimeToday > 0)
				{
					cdTips.SetActive(false);
					freeTips.SetActive(true);
					freeTip.text = DI18n.T("button.free_speedup");
					freeTimes.text = freeTimeToday + "/" + vo.gds.free_time_day;
					
					ShowFreeTuijianEffect();
				}
				else
				{
					cdTips.SetActive(true);
					freeTips.SetActive(false);
					cdTip.text = DI18n.T("dialog.free.luckydraw.empty");
					this.cdTime.gameObject.SetActive(false);
					HideFreeTuijianEffect();
				}
			}
			else
			{
				// In the no-quota case the free tip shows without a count, and the effect is left
				// as it was.
				cdTips.SetActive(false);
				freeTips.SetActive(true);
				freeTip.text = DI18n.T("button.free_speedup");
				freeTimes.gameObject.SetActive(false);
			}
		}
	}
	
	private void Set2CommingSoon()
	{
		drawDesc.text = DI18n.T("dialog.luckydraw.name.expect");
	}
	
	public void ShowFreeTuijianEffect()
	{
		
		this.tujianEffect.SetActive(true);
	}
	
	public void HideFreeTuijianEffect()
	{
		this.tujianEffect.SetActive(false);
	}
	
	/// <summary>
	/// This repeats SetData's effect rules without touching any label; for the VIP draw only IsOpen
	/// decides.
	/// </summary>
	public void ResetFreeEffect()
	{
		if (vo == null)
		{
			HideFreeTuijianEffect();
			return;
		}
		
		if (vo != null && vo.drawName.Equals(vip_draw_name))
		{
			if (vo.IsOpen())
			{
				ShowFreeTuijianEffect();
			}
			else
			{
				HideFreeTuijianEffect();
			}
		}
		else
		{
			if (vo.gds.free_time_day > 0)
			{
				int freeTimeToday = vo.GetFreeTimeToday();
				if (freeTimeToday > 0)
				{
					int leftTime = vo.GetLeftCDTime();
					if (leftTime > 0)
					{
						HideFreeTuijianEffect();
					}
					else
					{
						ShowFreeTuijianEffect();
					}
				}
				else
				{
					HideFreeTuijianEffect();
				}
			}
			else
			{
				int leftTime = vo.GetLeftCDTime();
				if (leftTime > 0)
				{
					HideFreeTuijianEffect();
				}
				else
				{
					ShowFreeTuijianEffect();
				}
			}
		}
	}
}
