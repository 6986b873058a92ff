/*
 * Answers questions about one lucky draw from its table row gds and the player's record: cooldown
 * left, free draws left today, the VIP gate, and the localized name and progress text. isFree only
 * changes when DecideIsFree is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class LuckyDraw{
	public string drawName;
	public GDSKit.lucky_draw gds;
	public LuckDrawRecord record;
	private bool mIsFree = false;
	
	public enum ConsumeType
	{
		PROP = 1,
		GOLD = 2,
	}
	
	public bool isFree
	{
		get{
			return mIsFree;
		}
	}

	public void DecideIsFree()
	{
		int cdTime = GetLeftCDTime();
		int freeTimes = GetFreeTimeToday();
		if(cdTime > 0)
		{
			mIsFree = false;
		}
		else
		{
			// A positive daily limit with none left blocks the free draw. For example, a limit of
			// 3 with 3 used today leaves 0, so the draw is not free.
			if(gds.free_time_day > 0 && freeTimes==0)
			{
				mIsFree = false;
			}
			else
			{
				mIsFree = true;
			}
		}
	}
	
	public string GetDrawName()
	{
		return DI18n.T("dialog."+drawName + ".luckydraw.name");
	}
	
	public string GetDrawDesc()
	{
		if(gds.draw_time == 0)
		{
			return string.Empty;
		}
		// Gives the draws left until the next milestone. With draw_time 10 and 23 draws, this is
		// 10 - 3 = 7; at an exact multiple it is the full 10.
		int gachaCount=gds.draw_time-(record.drawTimes % gds.draw_time);
		
		Dictionary<string,object> values=new Dictionary<string, object>();
		values.Add("gacha_count",gachaCount);

		if(drawName.Equals("vipluckydraw"))
		{
			return DI18n.T("dialog.vipluckydraw.luckydraw.nextdraw.obtaingeneral", values);
		}
		return DI18n.T("dialog."+drawName + ".luckydraw.nextdraw.obtaingeneral", values);

	}

	public bool IsCD()
	{
		return GetLeftCDTime() > 0;
	}

	public int GetFreeTimeToday()
	{
		return Mathf.Max(0, gds.free_time_day - record.dayDrawTimes);
	}

	public int GetLeftCDTime()
	{
		double lastRefreshSec=App.ProxyMgr.ApplicationProxy.DurationSince((ulong)record.lastDrawAt);
		return Mathf.Max(0, (int)(gds.free_countdown / 1000f - lastRefreshSec));
	}

	public bool IsOpen()
	{
		return App.ProxyMgr.VIPProxy.VIPLevel() >= gds.need_condition;
	}

}
