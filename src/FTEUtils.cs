/*
 * Holds static tutorial state: realm, camp as enum and as int, and a squad-center flag. Triggers
 * read campInt to pick the portrait key. FTEStart switches the client into offline tutorial mode,
 * and TriggerFTEStart starts one in-game trigger task by name.
 */
using System;
using proto_structs;

public class FTEUtils 
{
	public static UInt32 realmId = 0;
	public static CampType campType = CampType.CAMP_TYPE_N;
	public static int campInt = 0;
	public static bool	hasSquadCenterFinish = false;

	public static void FTEStart( CampType ct , UInt32 ri)
	{
		App.ProxyMgr.LoadingLogProxy.PostLoginLog( LoadingLogProxy.LoginLogStep.FteStart , string.Empty );
		AppEnv.ChoosingRealm = false;
		AppEnv.IsFTE = true;
		campType = ct;
		campInt = (int)campType;
		realmId = ri;
		// The socket is closed before login-dependent proxies are reset and the tutorial modules
		// are created. The disconnect is logged right after the close.
		App.SocketMgr.Close();
		App.ProxyMgr.LoadingLogProxy.PostLoginLog( LoadingLogProxy.LoginLogStep.FteDisconnect , string.Empty );
		App.GUIMgr.CloseAllDialogs();
		App.ProxyMgr.InitLoginDependentProxys();
		
		App.Game.CreateModule<FTEModule>("FTEModule");
		App.Game.CreateModule<JobWatchModule>("JobWatchModule");
	}

	public static void TriggerFTEStart(TriggerFTE name)
	{
		// The camp is refreshed from the live player each time, so trigger portraits match the
		// current camp and not the one set in FTEStart.
		campType = App.ProxyMgr.PlayerProxy.player.campType;
		campInt = (int)campType;

		switch ( name )
		{
		case TriggerFTE.GeneralManagement:
			App.TaskMgr.Exec (new FTETriggerGeneralManagement ().Exec ());
			break;
		case TriggerFTE.GeneralEnhancement:
			App.TaskMgr.Exec (new FTETriggerGeneralEnhancement ().Exec ());
			break;
		case TriggerFTE.GeneralSkill:
			App.TaskMgr.Exec (new FTETriggerGeneralSkill ().Exec ());
			break;
		case TriggerFTE.MiddleArea:
			App.TaskMgr.Exec (new FTETriggerMiddleArea ().Exec ());
			break;
		case TriggerFTE.KingdomQuest:
			App.TaskMgr.Exec (new FTETriggerKingdomQuest ().Exec ());
			break;
		case TriggerFTE.Inventory:
			App.TaskMgr.Exec (new FTETriggerInventory ().Exec ());
			break;
		case TriggerFTE.OuterCityCreate:
			App.TaskMgr.Exec (new FTETriggerOuterCity ().Exec ());
			break;
		case TriggerFTE.Nobility:
			App.TaskMgr.Exec (new FTETriggerNobility ().Exec ());
			break;
		// Any TriggerFTE value without a case throws ArgumentOutOfRangeException, and no task is
		// started.
		default:
			throw new System.ArgumentOutOfRangeException ("name");
		}
	}

}
