/*
 * Opens the battle result dialog from a battle record. It works out the experience and which side
 * the player was on, then calls View.Init. Once the dialog has opened it starts the open
 * animation, and it makes the detail button jump to the report menu.
 */
using UnityEngine;

public class BattleResultMediator : Mediator<BattleResultDialog>
{

	private BattleView.WatchType wt;
	private BattleView.RunEngineType rt;

	public override void OnRegister()
	{
		base.OnRegister();
	}
	
	public override void OnRemove()
	{
		base.OnRemove();
	}

	public override void OnOpen (object param)
	{
		// The open parameter must be a Tupple whose first item is the battle and whose second says
		// whether the local player won.
		var data = (Tupple<proto_structs.Battle, bool>)param;
		ShowBattleResultDialog(data.Item1, data.Item2);
		View.hdlDetailClicked = GuideToReportUI;
	}


    public override void OnOpened()
    {
        View.ShowOpenAnimation();
    }

	void ShowBattleResultDialog(proto_structs.Battle data, bool isWinToMe)
	{
		// Only PVE tiles give experience, read from the PVE config named by level: pveLevel 3
		// reads "pvetile3". Other tiles give 0.
		var tile = App.ProxyMgr.MapProxy.GetTile ((int)data.x, (int)data.y);
		var exp = 0;
		if (tile.type == MapTileType.PVE)
		{
			var cfg = App.GDSMgr.Getpve_configuration("pvetile" + tile.pveLevel);
			exp = cfg.exp_bonus;
		}

		var info = new BattleResultDialog.ResultDialogInfo();
		info.isWin = isWinToMe;
		info.featsAttacker = data.attackerGetFeats;
		info.featsDefender = data.defenderGetFeats;
		info.hijack = data.hijackInfo;
        
        // 拿 exp
		info.exp = exp;

		info.showDetail = true;
		info.isPVE = tile.type == MapTileType.PVE;
		var playerId = App.ProxyMgr.PlayerProxy.playerId;
		// The local player counts as the attacker when their id matches the battle's attacker.
		info.isAttacker = playerId == data.attacker.player_id;

		View.Init(info);
	}
	
	void GuideToReportUI()
	{
        Utils.Assert(rt == BattleView.RunEngineType.REALTIME, string.Empty);
		// Closes this dialog before posting PopupReportMenu, so the report menu opens in its
		// place.
		View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
		App.EventMgr.Post(EventId.PopupReportMenu, null);
	}
}
