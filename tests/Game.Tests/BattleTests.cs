using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles: a monster point's battle watched on the game's engine (BattleSpectatorModule, ScenePvE, BattleView) against
/// the server stand-in, to its result dialog; then the rules the engine rests on: skills, the troops' counters and the
/// targets a squad picks.
/// </summary>
public class BattleTests
{
	[Fact]
	public void MonsterPointBattleIsWatchedOnTheEngineToItsResult()
	{
		using (var w = new EcoWorld())
		{
			// The cloud that covers a scene switch, made after the download in the game.
			App.CreateCloudMask();
			App.ProxyMgr.MapProxy.Init();
			w.Built("hallofwar", 1);
			w.Lord.Units["infantry|1"] = 400;
			General g = w.Lord.Generals[0];
			MarchTeam team;
			lock (w.State.Lock)
				team = w.State.CreateTeam(w.Lord, 0, new List<GeneralInMarchTeam>
				{
					new GeneralInMarchTeam { generalId = g.id, unitType = "infantry", unitLevel = 1, unitQty = Math.Min(400ul, w.State.Leadership(g)), teamPosition = 2 },
				});
			w.Connect();
			Coord city = new Coord((int)w.Lord.City.X, (int)w.Lord.City.Y);
			MapTileVO tile = App.ProxyMgr.MapProxy.SearchTileVO(city, 30, t => t.type == MapTileType.PVE && t.pveLevel == 1,
				(a, b) => Math.Abs(a.coord.x - city.x) + Math.Abs(a.coord.y - city.y) - Math.Abs(b.coord.x - city.x) - Math.Abs(b.coord.y - city.y));
			Assert.True(w.Send(() => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId)), w.LastError);

			// The march arrives and the server fights; the battle is watched when its last seconds are playing.
			Battle fought;
			lock (w.State.Lock)
			{
				March m = w.State.Marches.Values.First();
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				fought = m.Battle;
				fought.startedAt = (ulong)(GameState.Now - (fought.result.total_turns + 120) / V2.Engine.FRAME_RATE);
			}
			RpBattleInfo info = null;
			App.ProxyMgr.BattleProxy.GetBattleInfoByMarchTeamId(team.marchTeamId, () => { }, bi => info = bi);
			Assert.True(w.Until(() => info != null));
			GameUtils.SwitchToRealtimeBattleScene(info.info);
			Assert.True(TestEnv.FramesUntil(() => BattleView.Current != null && BattleView.Current.IsBattlePlaying, 300, 5), "the battle did not start");
			Assert.Equal(SceneId.scn_pve_wild, App.SceneMgr.CurrentSceneId);
			Assert.Equal(BattleView.WatchType.PVE_WILD, BattleView.Current.CurWatchType);
			// The battle screen names the sides and shows their strength.
			BattleStatusUI status = App.GUIMgr.uiContainer.GetComponentInChildren<BattleUIView>().status;
			Assert.Equal(w.Lord.Name, status.lblAttackerName.text);
			Assert.Equal(DI18n.T("pvetile.pvetile1.name"), status.lblDefenderName.text);
			Assert.InRange(status.pbAttackerTotalHp.value, 0.01f, 1f);

			// The engine plays the fight to the end the server found; the result is shown.
			Func<BattleResultDialog> shown = () =>
			{
				GUIMgr.GUIDialogItem item = App.GUIMgr.GetDialog(GUIDialogId.BattleResult);
				return item != null ? ((BattleResultMediator)item.mediator).View : null;
			};
			Assert.True(TestEnv.FramesUntil(() => shown() != null, 2000, 5), "no result shown");
			V2.Engine engine = App.ProxyMgr.BattleProxy.GetCachedEngine(fought);
			Assert.Equal(fought.result.total_turns, engine.BattleTickCount);
			bool won = fought.result.winner_faction_id == 0;
			Assert.Equal(won ? engine.ctx.cfg.attackerFactionId : engine.ctx.cfg.defenderFactionId, engine.WinnerFactionId);
			BattleResultDialog dialog = shown();
			Assert.Equal(won ? DI18n.T("common.win") : DI18n.T("common.lose"), won ? dialog.resultTitleWin.text : dialog.resultTitleLose.text);
		}
	}
}
