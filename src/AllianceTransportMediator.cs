/*
 * Drives the alliance transport dialog, where the player chooses amounts of three resources to
 * send to another player's city. OnRegister wires the three sliders, the transport button and the
 * transport-time event. OnOpen reads the target from the RpPlayerInfo parameter, asks CityProxy
 * for the travel time, which arrives later through AllianceTransportTimeEnd, and draws the current
 * amounts. The amounts live in View.mResource. A slider change goes through changeLoadCount, which
 * keeps the total within the market's transport limit, and then through updateLoadCountInfo, which
 * caps each amount and redraws labels and sliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceTransportMediator : Mediator<AllianceTransportDialog>
{
    public AllianceTransportMediator() : base() {

    }

    private proto_structs.RpPlayerInfo mPlayerInfo;
	
	public override void OnRegister ()
	{
		base.OnRegister ();
		
		// Slider index i stands for CityProxy.ResType value i + 1, the same mapping
		// changeLoadCount and updateLoadCountInfo use.
		EventDelegate.Add(View.sldResource[0].onChange, onSilverChange);
		EventDelegate.Add(View.sldResource[1].onChange, onFoodChange);
		EventDelegate.Add(View.sldResource[2].onChange, onWoodChange);
		UIEventListener.Get(View.btnTransport.gameObject).onClick = onClickTransport;
        AddListener(EventId.AllianceTransportTimeEnd, onTransportTimeCalcEnd);
	}
	
	public override void OnOpen (object param)
	{
		base.OnOpen (param);
		
		View.Init();
		
		// The next line dereferences mPlayerInfo, so the dialog must be opened with an
		// RpPlayerInfo.
		mPlayerInfo = param as proto_structs.RpPlayerInfo;
		
		var keyValues = new Dictionary<string, object>();
		keyValues.Add("target_playername", string.Format("{0}({1}, {2})", mPlayerInfo.playerName, mPlayerInfo.cityX, mPlayerInfo.cityY));
		View.playerDesc.text = DI18n.T("alliance.transport.select_tip", keyValues);

        // The result does not come back here but through the AllianceTransportTimeEnd event,
        // handled by onTransportTimeCalcEnd.
        App.ProxyMgr.CityProxy.getTransportTime(new Coord((int)mPlayerInfo.cityX, (int)mPlayerInfo.cityY));

        if (!string.IsNullOrEmpty(mPlayerInfo.playerIcon))
		{
			View.playerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, mPlayerInfo.playerIcon);
		}
		
		updateLoadCountInfo();
	}
	
	private void updateLoadCountInfo()
	{
		// tax_rate is in ten-thousandths: a rate of 500 turns a load of 1000 into 950 after tax.
		var tax = App.ProxyMgr.CityProxy.getMarketGDSInfo(0).tax_rate;
		var maxLoadCount = (long)App.ProxyMgr.CityProxy.getMarketGDSInfo(0).max_resource_transportation;
		long totalLoadCount = 0;
		for (var i = 0; i < 3; ++i)
		{
			// Each resource is capped at the lower of what the city holds and the market's
			// per-transport limit.
			var maxCount = (long)App.ProxyMgr.CityProxy.GetResource((CityProxy.ResType)i + 1);
			if (maxLoadCount < maxCount) maxCount = maxLoadCount;
			
			// A stored amount above the current cap is reduced to it, for example after the city's
			// stock has dropped.
			View.mResource[i] = View.mResource[i] > maxCount ? maxCount : View.mResource[i];
			View.lblLoadCount[i].text = View.mResource[i].ToString();
			View.lblAfterTaxLoadCount[i].text = ((int)(View.mResource[i] * (1 - tax / 10000f))).ToString();
			
			totalLoadCount += View.mResource[i];
			
			// A zero cap sets the slider to 0 directly instead of dividing by zero.
			if (maxCount == 0) View.sldResource[i].value = 0;
			else View.sldResource[i].value = (float)View.mResource[i] / (float)maxCount;
		}
		
		View.lblLoadTotalCount.text = string.Format("[fff8ca]{0} [f0c067]/ {1}", 
			UILabel.FormateNumberText(totalLoadCount.ToString(), UILabel.NumShowType.Full),
			UILabel.FormateNumberText(maxLoadCount.ToString(), UILabel.NumShowType.Full));
		
		// Transport is possible only when something is loaded.
		View.btnTransport.isEnabled = totalLoadCount != 0;
		if (totalLoadCount != 0) View.lblTransportBtnText.color = Utils.getBtnColor();
	}
	
	private void changeLoadCount(int index)
	{
		var tax = App.ProxyMgr.CityProxy.getMarketGDSInfo(0).tax_rate;
		var maxLoadCount = (long)App.ProxyMgr.CityProxy.getMarketGDSInfo(0).max_resource_transportation;
		long maxCount = (long)App.ProxyMgr.CityProxy.GetResource((CityProxy.ResType)index + 1);
		if (maxLoadCount < maxCount) maxCount = maxLoadCount;
		
		// The slider fraction is scaled to the cap, so 0.5 against a cap of 8000 gives 4000.
		View.mResource[index] = (long)(View.sldResource[index].value * maxCount);
		
		long totalLoadCount = 0;	// 现在总共载重量
		for (var i = 0; i < 3; ++i) totalLoadCount += View.mResource[i];

        // The cap applies to the sum of all three resources, so moving one slider can push the
        // total over it.
        long extraCount = totalLoadCount - maxLoadCount;
		if (extraCount > 0) {
			int otherIndex1 = -1;
			int otherIndex2 = -1;
			long totalResource = 0;
			for (var i = 0; i < 3; ++i) {
				if (i != index) {
					if (otherIndex1 < 0) otherIndex1 = i;
					else otherIndex2 = i;
					
					totalResource += View.mResource[i];
				}
			}
			
			// The excess is split between the two other resources in proportion to their amounts.
			// With a limit of 10000, a moved amount of 6000 and others at 3000 and 3000, the
			// excess is 2000, each share is 1000, and both drop to 2000. Since the moved amount
			// never exceeds the limit, an excess means the others hold more than zero, so
			// totalResource is not zero here.
			long delta1 = (long)((float)View.mResource[otherIndex1] * extraCount / totalResource);
			long delta2 = (long)((float)View.mResource[otherIndex2] * extraCount / totalResource);
			
			if (delta1 > View.mResource[otherIndex1]) {
				extraCount -= View.mResource[otherIndex1];
				View.mResource[otherIndex1] = 0;
			} else {
				extraCount -= delta1;
				View.mResource[otherIndex1] -= delta1;
			}
			
			if (delta2 > View.mResource[otherIndex2]) {
				extraCount -= View.mResource[otherIndex2];
				View.mResource[otherIndex2] = 0;
			} else {
				extraCount -= delta2;
				View.mResource[otherIndex2] -= delta2;
			}
			
			// Truncating the shares can leave a little excess, which is taken whole from the first
			// other resource that can absorb it.
			if (extraCount > 0) {
				for (var i = 0; i < 3; ++i) {
					if (i == index) continue;
					if (View.mResource[i] >= extraCount) {
						View.mResource[i] -= extraCount;
						extraCount = 0;
						break;
					}
				}
			}
			
			// As a last resort, any resource that can absorb what is left may be reduced,
			// including the one just moved.
			if (extraCount > 0) {
				for (var i = 0; i < 3; ++i) {
					if (View.mResource[i] >= extraCount) {
						View.mResource[i] -= extraCount;
						break;
					}
				}
			}
		}
		
		// Redrawing also moves the other sliders to match their reduced amounts.
		updateLoadCountInfo();
	}
	
	private void onSilverChange()
	{
		changeLoadCount(0);
	}
	
	private void onFoodChange()
	{
		changeLoadCount(1);
	}
	
	private void onWoodChange()
	{
		changeLoadCount(2);
	}
	
	private void onClickTransport(GameObject obj)
	{
		var jobs = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.Transport);
		var squardCount = App.ProxyMgr.CityProxy.getMarketGDSInfo(0).squad_count;
		// When the number of running transport jobs equals squad_count, no squad is free: the
		// dialog closes first, and the overflow notice opens only after it has closed.
		if (jobs.Count == squardCount)
		{
			var closeAction = new GUIMgr.GUIDialogCloseRequest();
			closeAction.dialogId = GUIDialogId.AllianceTransport;
			closeAction.afterClosed = () =>
			{
				App.GUIMgr.OpenConfirmation(DI18n.T("errors.transport.team_overflow"));
			};
			App.GUIMgr.CloseDialog(closeAction);
			return;
		}
        var sourceCoord = App.ProxyMgr.CityProxy.city.Coord();
        var targetCoord = new Coord((int)mPlayerInfo.cityX, (int)mPlayerInfo.cityY);

        // The request is sent with the three amounts and an empty success callback, and the dialog
        // closes at once without waiting for a reply.
        App.ProxyMgr.AllianceProxy.RequestTransport(sourceCoord, targetCoord, (ulong)View.mResource[0], (ulong)View.mResource[1], (ulong)View.mResource[2], () =>
        {
			// success
        });
		View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
	}

    private void onTransportTimeCalcEnd(object obj)
    {
        // The event payload is expected to be the formatted time string. Any other payload leaves
        // the label null.
        string transportTime = obj as string;
        View.lblTransportTime.text = transportTime;
    }
}
